using UnityEngine;

public class ScreenSuitsManager : MonoBehaviour
{
	
		    // 每个装备皮肤的预制
    public Transform[] m_suitPrefabs;
	
	    // 所有装备皮肤子面板的容器
	    public Transform	m_suitsList;

		// 免费赠送时候的 灰色 的背景
		public Transform 	m_suitsFreePassBG;

		// 免费赠送时候的 ￼￼新手教学文本框
		public Transform	m_suitsTutorialDialog;

	    // 新手教学 狂风的一次性关闭按钮  3个教学共用
	    public Transform    m_btCloseSuitsTutorialDialog;


	    public static ScreenSuitsManager	Instance = null;

	
	
	
	
    public void Awake()
    {
        // Only the first instance becomes Instance, and nothing here resets it.
        if (Instance == null)
        {
            Instance = this;
        }
    }
	
	
	
	
	
    // Use this for initialization
    void Start ()
    {
       
    }
	
	
	/**
	 * 析构掉相关引用
	 */
	public void Clear()
	{
		// Clear drops the scene references but leaves Instance pointing at this object.
		m_suitPrefabs = null;
		
		    // 所有装备皮肤子面板的容器
		m_suitsList = null;
	
			// 免费赠送时候的 灰色 的背景
		m_suitsFreePassBG = null;
	
			// 免费赠送时候的 ￼￼新手教学文本框
		m_suitsTutorialDialog = null;
	
			    // 新手教学 狂风的一次性关闭按钮  3个教学共用
		m_btCloseSuitsTutorialDialog = null;

	}
	
}
