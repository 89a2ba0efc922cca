/*
 * Keeps a persistent ad-setup component: the first instance becomes Instance, and every instance
 * survives scene loads. Init must be called from outside, and it only logs and sets IsInited the
 * first time it runs.
 */
using UnityEngine;

public class ADInit : MonoBehaviour
{
	public static ADInit Instance = null;

	public bool IsInited = false;

	private string VungleId = string.Empty;
	private string DomobId = string.Empty;
	private string YoumiId = string.Empty;
	private string YoumiScret = string.Empty;
	private string MOGOId = string.Empty;

	void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
		}

		DontDestroyOnLoad (this);
	}

	// Use this for initialization
	void Start () 
	{

	}

	/// <summary>
	/// 广告系统初始化，需要在外面调用
	/// </summary>
	public void Init()
	{
		if (!IsInited) 
		{
			Debug.Log ("广告SDK初始化");
			IsInited = true;
		}
	}

	/// <summary>
	/// 根据渠道设置广告渠道ID
	/// </summary>
	private void setID() 
	{

	}
}
