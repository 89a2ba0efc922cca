/*
 * Posts the lottery request to a remote server with Unity's WWW and turns the JSON reply into a
 * result callback. SetSkyMobiUrl can replace both URLs with a base supplied by ExternalSDKTools.
 * The instance persists across scenes and is set in Start. Lottery is a coroutine: it posts form
 * fields taken from an underscore-joined device string and waits for the response. On errorCode
 * 500 or 200 it calls ScreenChallengeMap.instance.LotterySuccessCallBack; a network error switches
 * to the CheckNet state.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Text;
using System.Collections.Generic;


public class ClientAndSerManager : MonoBehaviour {
	public static ClientAndSerManager instance;

	string announceLoadurl = "http://lottery.example:40000/christmas_2015/index.html";
	public bool announceLoadSuccess = true;

	string lotteryLoadurl = "http://lottery.example:40000/christmas_2015/home.html";
	
	void Start () {
		DontDestroyOnLoad(gameObject);
		instance = this;
		announceLoadSuccess = true;
	}

	private void SetSkyMobiUrl()
	{
		string skyMobiUrl = ExternalSDKTools.getInstance().GetSkyMobiUrl().Trim();

		Debug.Log("draberioSetSkyMobiUrl: " + skyMobiUrl);
		
		// The URLs are replaced only when the trimmed base is non-empty, with the same page names
		// appended.
		if(skyMobiUrl != string.Empty)
		{
			announceLoadurl = skyMobiUrl + "/index.html";
			lotteryLoadurl = skyMobiUrl + "/home.html";
		}
	}

	/// <summary>
	/// announceLoadSuccess is set only on errorCode 200; a request error or any other code leaves
	/// it as it was.
	/// </summary>
	IEnumerator GetAnnounce() {		
		WWWForm form = new WWWForm ();			
		form.AddField ("code", "abc123");		
		WWW getdate = new WWW(announceLoadurl, form);		
		yield return getdate;
		
		if (getdate.error != null) {
			Debug.LogError("getData.error = " + getdate.error);
		} else {
			string Message = Encoding.GetEncoding("UTF-8").GetString(getdate.bytes);
			Debug.Log("announceMessage" + Message);
			JsonData jd1 = JsonMapper.ToObject(Message);
			int errorCode = int.Parse(jd1["errorCode"].ToString());
			if(errorCode == 200)
			{
				announceLoadSuccess = true;

			}			
		}
	}

	public IEnumerator Lottery(string str) {
		WWWForm form = new WWWForm ();
		// Expects at least four '_'-separated parts. With fewer, the exception is swallowed and
		// the request is sent with only the fields added so far; with two parts, code, imsi and
		// imei go out, but hsman and hstype do not.
		try {
			string[] strs = str.Split('_');
			Debug.Log("Lottery: " + strs[0]);
			form.AddField ("code", "abc123");
			form.AddField ("imsi", strs[0]);
			form.AddField ("imei", strs[1]);
			form.AddField ("hsman", strs[2]);
			form.AddField ("hstype", strs[3]);
		} catch (System.Exception e)
		{

		}
		
		WWW getdate = new WWW(lotteryLoadurl, form);		
		yield return getdate;

		
		if (getdate.error != null) {
			Debug.LogError("shajungetData.error = " + getdate.error);
            UIManager.instance.EnterGameState(GameState.CheckNet);
		} else {
			string Message = Encoding.GetEncoding("UTF-8").GetString(getdate.bytes);
			Debug.Log("lotteryMessage" + Message);
			JsonData jd1 = JsonMapper.ToObject(Message);
			int errorCode = int.Parse(jd1["errorCode"].ToString());
		
			JsonData jd2 = jd1["card"];
			
			//获奖!
			if(errorCode == 500)
			{
				try
				{
					//不中奖只有卡密没有价格，不是获奖作为不中奖的标志
					if(!JsonDataContainsKey(jd2,"code"))
					{
						Debug.Log("lottery1");
						ScreenChallengeMap.instance.LotterySuccessCallBack();
					}
					else
					{
						Debug.Log("lottery2");
						string code = jd2["code"].ToString();
						string pwd =  jd2["pwd"].ToString();
						ScreenChallengeMap.instance.LotterySuccessCallBack(code, pwd);
					}
				}
				catch(System.Exception e)
				{
					Debug.Log("lottery3");
					ScreenChallengeMap.instance.LotterySuccessCallBack();
				}


			}
			else if(errorCode == 200)
			{
				Debug.Log("lottery4");
				string code = jd2["code"].ToString();
				string pwd =  jd2["pwd"].ToString();
				ScreenChallengeMap.instance.LotterySuccessCallBack(code, pwd);
			}
			
		}		
	}

	//判断jsondata是否存在此key
	private bool JsonDataContainsKey(JsonData data,string key)
	{
		bool result = false;
		if(data == null)
		{
			return result;
		}
		if (!data.IsObject)
		{
			return result;
		}
		
		IDictionary dictionary = data as IDictionary;
		if(dictionary == null)
		{
			return result;
		}
		if(dictionary.Contains(key))
		{
			result = true;
		}
		return result;
		
		
	}
}
