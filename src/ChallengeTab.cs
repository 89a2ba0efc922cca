/*
 * One row of the challenge list. refresh fills the label, picture, state marker and checkpoint
 * markers from a ChallengeData and saved progress. The button handler opens that challenge's map
 * only when it is playable. index is the position in m_ChallengeDatas;
 * ChallengeList.dataIndexMapIndex turns it into the list row that ScreenChallengeMap receives.
 */
using UnityEngine;

public class ChallengeTab : MonoBehaviour {
	public int index = 0;
	public UILabel name;
	public UITexture uiTexture;
	public Texture[] textures;
	public GameObject[] states;
	public UILabel des1;
	public GameObject[] gridOns;
    public UILabel totalStarsTakeCountLabel;
	
	public void refresh(int num, ChallengeData challengeData) {
		index = num;
		
		challengeData.state = ChallengeManager._instance.GetState (index, challengeData.state);
		name.text = challengeData.name;
		if (challengeData.state < 2) { //若未解锁则改变字体颜色
			name.color = new Vector4(0.34888f,0.49392f,0.55272f,1);
		}
		uiTexture.mainTexture = textures[challengeData.textureIndex];
		int b;
		// Shows only the states entry at the position equal to the state; a state past the array's
		// end shows none.
		for (b = 0; b < states.Length; b++) {
			states[b].SetActive(b == challengeData.state);
		}
		if (challengeData.state == 1) {
			des1.text = challengeData.des1;
		}
		for (b = 0; b < gridOns.Length; b++) {
			// A saved checkpoint count n lights the first n markers, e.g. 2 lights markers 0 and
			// 1.
			if (b < ChallengeManager._instance.GetCheckPoint(index)) {
				gridOns[b].SetActive(true);
			} else {
				gridOns[b].SetActive(false);
			}
		}
        totalStarsTakeCountLabel.text = ChallengeManager._instance.GetTotalStarsTakenCount(index) + "/" + 24;
	}
	
	public void ButtonChallengeTab() {
		// The state is derived again on click, so an unlock that happened after the list was built
		// still counts.
		if (ChallengeManager._instance.GetState (index, ChallengeManager._instance.m_ChallengeDatas [index].state) < 2) {
			return;
		}
        ScreenChallengeMap.mapIndex = (int)ChallengeList.instance.dataIndexMapIndex[index];

        UIManager.instance.EnterGameState(GameState.ChallengeMap);
	}
	
}
