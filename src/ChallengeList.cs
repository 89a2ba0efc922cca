/*
 * Rebuilds the challenge selection list each time the panel is enabled, using the data
 * ChallengeManager has already loaded. In Christmas mode it shows only the Christmas panel.
 * Otherwise it creates one ChallengeTab per non-Christmas entry and stacks them downward. It also
 * records two lookups between a tab's row position and its index in m_ChallengeDatas. ChallengeTab
 * reads those lookups through the static instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeList : MonoBehaviour {
    //单例！
    public static ChallengeList instance;

    public GameObject prefab;
	public GameObject panelChristmas;
	public Transform parent;
	public List<GameObject> challengeTabs = new List<GameObject>();

	public Hashtable mapIndexDataIndex = new Hashtable();  //第几个challengemap对应到第几个挑战数据
	public Hashtable dataIndexMapIndex = new Hashtable();  //第几个挑战数据对应到第几个challengemap
	

    void Awake() {
        instance = this;
    }

    void OnEnable() {
		panelChristmas.SetActive (false);

        // Old tabs are destroyed and the lookups cleared first, so re-enabling never leaves stale
        // rows or duplicate keys for the Add calls below.
        for (int i = 0; i < challengeTabs.Count; i++) {
			Destroy (challengeTabs[i]);
		}
		challengeTabs.Clear ();
        
        mapIndexDataIndex.Clear();
        dataIndexMapIndex.Clear();

		// 圣诞挑战
		if (ChallengeManager.challengeType == ChallengeType.Christmas) {
			panelChristmas.SetActive (true);
		} else {
			int wu = 0;
			for (int index = 0; index < ChallengeManager._instance.m_ChallengeDatas.Count; index++) {
				if (ChallengeManager._instance.m_ChallengeDatas [index].type == ChallengeType.Christmas) {
					continue;
				}
				
				GameObject cBall = Instantiate (prefab) as GameObject;
				cBall.transform.parent = parent;

				// Rows are 480 units apart, counted only over shown entries: the third shown tab
				// (wu = 2) sits at y = -960, even if Christmas entries came between.
				cBall.transform.localPosition = new Vector3 (0f, -480 * wu, 0f);
				cBall.transform.localScale = new Vector3 (1f, 1f, 1f);
				cBall.GetComponent<ChallengeTab> ().refresh (index, ChallengeManager._instance.m_ChallengeDatas [index]);
				challengeTabs.Add (cBall);
                
                mapIndexDataIndex.Add(wu, index);
                dataIndexMapIndex.Add(index, wu);
				wu++;
			}
		}
    }
}
