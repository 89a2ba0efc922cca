/*
 * Bridges the game to the Android host activity. Purchases, ads, channel queries, network checks,
 * exit handling and analytics records all go through m_Activity, which Awake fetches from
 * UnityPlayer. Purchase sets a static busy flag, records the attempt and asks the activity to pay.
 * BuySuccess, BuyFailed and BuyCancel take the result back, clear the flag, grant the item by its
 * numeric id and record the outcome. purchaseId and purchaseidIndex tie these callbacks to
 * PlayerDiamondManager's price list. Sale items and events arriving as '@'-separated strings are
 * kept in the static thirdDownloadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PDOID;
using CYVERALoader;
using UnityEngine;

public class ExternalSDKTools : MonoBehaviour
{
	public delegate void Call();

	public delegate void LoginCallBack(string strProduct);

	public delegate void PaySuccessCallBack(string strProduct);

	/// <summary>
	/// Only the first Awake sets this; any later instance still calls DontDestroyOnLoad, but
	/// getInstance keeps returning the first one.
	/// </summary>
	private static ExternalSDKTools Instance;

	public static bool hasExternalPurchase = false;

	private static string channelNames = string.Empty;

	public static bool hasTimeLimitAward = false;

	/// <summary>
	/// Static busy flag shared with PurchaseExternal. Any result callback clears it, and so does
	/// EnablePurchase 5 s after Purchase starts.
	/// </summary>
	private static bool isPurchaseRunning;

	private static string thirdName = string.Empty;

	private AndroidJavaClass m_UnityPlayer;

	private AndroidJavaObject m_Activity;

	/// <summary>
	/// Keyed by event name. Each entry can hold nBeginTime, nEndTime and strEventDesc strings, plus
	/// an "iap" map from item id to its "cost" and "dn" strings.
	/// </summary>
	public static Dictionary<string, Dictionary<string, object>> thirdDownloadData = new Dictionary<string, Dictionary<string, object>>();

	public Call objCall;

	public LoginCallBack loginCallBack;

	public PaySuccessCallBack PaySuccessCallBackEvent;

	/// <summary>
	/// Id of the latest purchase; BuySuccess, BuyFailed, BuyCancel and StatisticBuySuccess all read
	/// it to find the price entry.
	/// </summary>
	private string purchaseId = string.Empty;

	/// <summary>
	/// Maps product id strings to positions in PlayerDiamondManager.DiamondPriceList; for example
	/// "6" maps to 16 and "allSuit" maps to 11.
	/// </summary>
	private Hashtable purchaseidIndex = new Hashtable();

	public void registerObjCall(Call method)
	{
		// Delegate.Combine appends to the multicast list, so registering the same method twice
		// makes it run twice per purchase; Remove takes off one occurrence.
		objCall = (Call)Delegate.Combine(objCall, method);
	}

	public void deRegisterObjCall(Call method)
	{
		objCall = (Call)Delegate.Remove(objCall, method);
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		purchaseidIndex.Add("1", 0);
		purchaseidIndex.Add("2", 1);
		purchaseidIndex.Add("3", 2);
		purchaseidIndex.Add("4", 3);
		purchaseidIndex.Add("5", 4);
		purchaseidIndex.Add("7", 5);
		purchaseidIndex.Add("8", 6);
		purchaseidIndex.Add("9", 7);
		purchaseidIndex.Add("10", 8);
		purchaseidIndex.Add("11", 9);
		purchaseidIndex.Add("12", 10);
		purchaseidIndex.Add("allSuit", 11);
		purchaseidIndex.Add("StickerPack_4", 12);
		purchaseidIndex.Add("StickerPack_10", 13);
		purchaseidIndex.Add("StickerPack_20", 14);
		purchaseidIndex.Add("StickerPack_50", 15);
		purchaseidIndex.Add("6", 16);
		purchaseidIndex.Add("13", 17);
		purchaseidIndex.Add("14", 18);
		purchaseidIndex.Add("15", 19);
		purchaseidIndex.Add("16", 20);
		purchaseidIndex.Add("17", 21);
		purchaseidIndex.Add("18", 22);
		purchaseidIndex.Add("19", 23);
		purchaseidIndex.Add("20", 24);
		purchaseidIndex.Add("21", 25);
		purchaseidIndex.Add("22", 26);
		purchaseidIndex.Add("23", 27);
		purchaseidIndex.Add("24", 28);
		isPurchaseRunning = false;
		hasExternalPurchase = false;
		m_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// Every later m_Activity call relies on this lookup of the running activity.
		m_Activity = m_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public static ExternalSDKTools getInstance()
	{
		return Instance;
	}

	public string getVersion()
	{
		return m_Activity.Call<string>("getVersion");
	}

	public bool hasLogin()
	{
		return false;
	}

	public bool isDebugSign()
	{
		try
		{
			// Any UnityException from the Java call gives false.
			return m_Activity.Call<bool>("isDebugSign");
		}
		catch (UnityException)
		{
			return false;
		}
	}

	public void ShowAD(string type, bool isShow)
	{
		string channelId = getUmengChannelId();
		// Only these two channel ids show ads; a banner is hidden again 5 s later by
		// CancelBannerAD.
		if (channelId == "jinli" || channelId == "wali")
		{
			m_Activity.Call("ShowAD", type, isShow);
			if (type == "banner")
			{
				Invoke("CancelBannerAD", 5f);
			}
		}
	}

	private void CancelBannerAD()
	{
		m_Activity.Call("ShowAD", "banner", false);
	}

	public void LoginGame()
	{
	}

	public void LoginOver(string state)
	{
		if (loginCallBack != null)
		{
			loginCallBack(state);
		}
	}

	private void EnablePurchase()
	{
		if (isPurchaseRunning)
		{
			isPurchaseRunning = false;
		}
	}

	public void Purchase(string itemId, int price, int number)
	{
		// A call made while the flag is set is dropped. The 5 s EnablePurchase timer lets a new
		// purchase start even if no result callback has arrived.
		if (!isPurchaseRunning)
		{
			isPurchaseRunning = true;
			Invoke("EnablePurchase", 5f);
			// The attempt is recorded with status "1" and the total diamonds, base plus present;
			// BuySuccess, BuyFailed and BuyCancel record "0", "2" and "3" in the same way.
			DiamondCommodityMessage diamondCommodityMessage = PlayerDiamondManager.Instance.DiamondPriceList[(int)purchaseidIndex[itemId]];
			Debug.LogError("QueryPay:  " + diamondCommodityMessage.Name);
			getInstance().ZhiyishuRecord("pay", diamondCommodityMessage.Name, "1", diamondCommodityMessage.DiamondNumber + diamondCommodityMessage.Present, diamondCommodityMessage.Price);
			purchaseId = itemId;
			// In the Windows editor the purchase succeeds at once, with purchaseId already set for
			// BuySuccess.
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				BuySuccess();
				return;
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				Debug.Log("Pay: " + itemId);
				m_Activity.Call("pay", itemId);
			}
		}
	}

	public static void PurchaseExternal(string itemId, int price, int number)
	{
		// When the third-party name is "uc" the busy flag is ignored; diamonds are granted here
		// only on the editor platforms.
		if (!isPurchaseRunning || thirdName.Equals("uc"))
		{
			isPurchaseRunning = true;
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				PlayerDiamondManager.Instance.BuyDiamond(itemId);
			}
		}
	}

	public void GetRegisterInfo(string param)
	{
		channelNames = param;
	}

	public void RegisterInfo(string channel, string id, string name, string fee, string desc, string payCode)
	{
	}

	public void BuySuccess(string str = "")
	{
		isPurchaseRunning = false;
		int productNumber;
		// Non-numeric ids such as "allSuit" or "StickerPack_4" skip all granting and statistics
		// but still fire objCall and PaySuccessCallBackEvent.
		if (int.TryParse(purchaseId, out productNumber))
		{
			// Ids below 6 are diamond packs; for example "3" is passed straight to
			// BuyDiamond("3").
			if (productNumber < 6)
			{
				PlayerDiamondManager.Instance.BuyDiamond(purchaseId);
			}
			else if (productNumber == 6)
			{
				ChallengeManager._instance.ChallengeBuyed = true;
			}
			else if (productNumber >= 7 && productNumber <= 12)
			{
				// Ids 7 to 12 unlock suits 3 to 8 (suit = id - 4), the same suit indices
				// CDKeyManager uses for its keys.
				switch (productNumber)
				{
				case 7:
					g_SaveData.m_curPlayer.SuitUnlock(3);
					break;
				case 8:
					g_SaveData.m_curPlayer.SuitUnlock(4);
					break;
				case 9:
					g_SaveData.m_curPlayer.SuitUnlock(5);
					break;
				case 10:
					g_SaveData.m_curPlayer.SuitUnlock(6);
					break;
				case 11:
					g_SaveData.m_curPlayer.SuitUnlock(7);
					break;
				case 12:
					g_SaveData.m_curPlayer.SuitUnlock(8);
					break;
				}
				UIManagerMain.buySuitSuccess = true;
			}
			else if (productNumber == 13)
			{
				// Id 13 upgrades suit 4, refreshes the challenge map's gift button and then enters
				// that map.
				g_SaveData.m_curPlayer.SuitUpgrade(4, "fromChristmasGift");
				ScreenChallengeMap.instance.RefreshChristmasGiftBtn();
				UIManager.instance.EnterGameState(GameState.ChallengeMap);
			}
			else if (productNumber == 14)
			{
				// Ids 14 to 23 each add 10 of one gadget, buy sticker pack 5 and show that suit's
				// tip, where the tip index is the suit number; for example Snowball is 4 and Wings
				// is 3.
				UIStoreManager.instance.AddSuitCount(Gadget.Snowball, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 4);
			}
			else if (productNumber == 15)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Wings, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 3);
			}
			else if (productNumber == 16)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Hook, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 6);
			}
			else if (productNumber == 17)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Diving, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 5);
			}
			else if (productNumber == 18)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Fire, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 8);
			}
			else if (productNumber == 19)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Electric, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 7);
			}
			else if (productNumber == 20)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.None, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 0);
			}
			else if (productNumber == 21)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Arrow, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 1);
			}
			else if (productNumber == 22)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Bomb, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 2);
			}
			else if (productNumber == 23)
			{
				UIStoreManager.instance.AddSuitCount(Gadget.Dragon, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 9);
			}
			else if (productNumber == 24)
			{
				// Id 24 adds the suit 9 upgrade, the dragon gift flag and the return to the
				// challenge map on top of the id 23 bundle.
				g_SaveData.m_curPlayer.SuitUpgrade(9, "fromChristmasGift");
				UIStoreManager.instance.AddSuitCount(Gadget.Dragon, 10);
				g_SaveData.m_curPlayer.BuyStickerPack(5);
				TipsPanelUI.instance.ShowTip(TipType.tipSuit, 9);
				ChallengeManager._instance.HasBuyDragonGift = true;
				ScreenChallengeMap.instance.RefreshChristmasGiftBtn();
				UIManager.instance.EnterGameState(GameState.ChallengeMap);
			}
			// This is reached only for numeric ids, so the int.Parse in StatisticBuySuccess always
			// gets a number.
			StatisticBuySuccess();
		}
		// Both listeners fire on every BuySuccess, whether the id is numeric or not.
		if (objCall != null)
		{
			objCall();
		}
		if (PaySuccessCallBackEvent != null)
		{
			PaySuccessCallBackEvent(purchaseId);
		}
	}

	private void StatisticBuySuccess()
	{
		// AppStore is used when getShowName returns anything other than the four listed codes,
		// including the empty string it returns off Android.
		Umeng.GA.PaySource paySource = Umeng.GA.PaySource.AppStore;
		switch (getShowName())
		{
		case "cu":
			paySource = Umeng.GA.PaySource.联通;
			break;
		case "cm":
			paySource = Umeng.GA.PaySource.移动;
			break;
		case "ct":
			paySource = Umeng.GA.PaySource.电信;
			break;
		case "xiaomi":
			paySource = Umeng.GA.PaySource.xiaomi;
			break;
		}
		DiamondCommodityMessage diamondCommodityMessage = PlayerDiamondManager.Instance.DiamondPriceList[(int)purchaseidIndex[purchaseId]];
		getInstance().ZhiyishuRecord("pay", diamondCommodityMessage.Name, "0", diamondCommodityMessage.Present + diamondCommodityMessage.DiamondNumber, diamondCommodityMessage.Price);
		Debug.LogError("buySuccess: " + diamondCommodityMessage.Name);
		// Diamond packs report the diamond total, while other items report their name with a
		// quantity of 1.
		if (int.Parse(purchaseId) < 6)
		{
			Umeng.GA.Pay(diamondCommodityMessage.Price, paySource, diamondCommodityMessage.DiamondNumber + diamondCommodityMessage.Present);
		}
		else
		{
			Umeng.GA.Pay(diamondCommodityMessage.Price, paySource, diamondCommodityMessage.Name, 1, 0.0);
		}
	}

	public void BuyFailed(string strProduct)
	{
		// The last purchaseId is recorded with status "2"; BuyCancel does the same with "3".
		isPurchaseRunning = false;
		DiamondCommodityMessage diamondCommodityMessage = PlayerDiamondManager.Instance.DiamondPriceList[(int)purchaseidIndex[purchaseId]];
		getInstance().ZhiyishuRecord("pay", diamondCommodityMessage.Name, "2", diamondCommodityMessage.Present + diamondCommodityMessage.DiamondNumber, diamondCommodityMessage.Price);
	}

	public void BuyCancel(string strProduct)
	{
		isPurchaseRunning = false;
		DiamondCommodityMessage diamondCommodityMessage = PlayerDiamondManager.Instance.DiamondPriceList[(int)purchaseidIndex[purchaseId]];
		getInstance().ZhiyishuRecord("pay", diamondCommodityMessage.Name, "3", diamondCommodityMessage.Present + diamondCommodityMessage.DiamondNumber, diamondCommodityMessage.Price);
	}

	public void ExitGame()
	{
	}

	public void BaiduPause()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// Each getUmengChannelId call goes to Java and logs, so this condition can make up to four
		// calls.
		if (getUmengChannelId() == "baidu_shouzhu" || getUmengChannelId() == "baidu_duoku" || getUmengChannelId() == "baidu_91" || getUmengChannelId() == "baidu_tieba")
		{
			m_Activity.Call("baiduPause");
		}
	}

	public string getUmengChannelId()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			string channelId = m_Activity.Call<string>("getUMengChannelID");
			Debug.Log("getUMengChannelID= " + channelId);
			return channelId;
		}
		return string.Empty;
	}

	public bool CheckNetwork()
	{
		bool result = false;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			result = true;
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			// The activity returns an int and only 1 counts as connected; platforms other than the
			// Windows editor and Android give false.
			result = m_Activity.Call<int>("checkNetwork") == 1;
		}
		return result;
	}

	public string GetSkyMobiUrl()
	{
		string url = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			url = m_Activity.Call<string>("getUrl");
			return url;
		}
		return url;
	}

	public string GetLotteryInfo()
	{
		// Off Android this fixed default string is returned unchanged.
		string result = "460000000000001_350000000000001_vivo_v6";
		if (Application.platform == RuntimePlatform.Android)
		{
			result = m_Activity.Call<string>("getLotteryInfo");
			return result;
		}
		return result;
	}

	public string getShowName()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			string showName = m_Activity.Call<string>("getShowName");
			Debug.Log("getShowName= " + showName);
			return showName;
		}
		return string.Empty;
	}

	public int GetMusicStatus()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return m_Activity.Call<int>("getMusicStatus");
		}
		// Off Android the music status defaults to 1.
		return 1;
	}

	public void SdkExit()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android the activity decides whether its own back handling replaces the game's
			// Exit state.
			if (m_Activity.Call<bool>("useSdkBack"))
			{
				m_Activity.Call("sdkBack");
			}
			else
			{
				UIManager.instance.EnterGameState(GameState.Exit);
			}
		}
		else
		{
			UIManager.instance.EnterGameState(GameState.Exit);
		}
	}

	public bool IsJididanwang()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			try
			{
				// Any exception from the Java call gives false.
				return m_Activity.Call<bool>("isJididanwang");
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	public void ZhiyishuRecord(string recName, string recData1, string recData2, int recNum1, int recNum2)
	{
		// Records are skipped off Android and for the "huawei" channel; the five values are passed
		// on unchanged.
		if (Application.platform == RuntimePlatform.Android && getUmengChannelId() != "huawei")
		{
			m_Activity.Call("zhiyishuRecord", recName, recData1, recData2, recNum1, recNum2);
		}
	}

	public void showInterstitial()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			string channelId = getUmengChannelId();
			Debug.Log("showInterstitial() called! umengChannelId=" + channelId);
			if (channelId == "lenovo_leshangdian")
			{
				m_Activity.Call("showInterstitial");
			}
			if (channelId == "jinli")
			{
				ShowAD("interstitial", true);
			}
			if (channelId == "wali")
			{
				// Integer Random.Range excludes its upper bound, so it yields 1 to 9, of which
				// four are even; about 4 in 9 calls show an interstitial and the rest a game
				// video.
				bool showInterstitialAd = UnityEngine.Random.Range(1, 10) % 2 == 0;
				if (showInterstitialAd)
				{
					ShowAD("interstitial", true);
					Debug.Log("showInterstitial() called! interstitial");
				}
				else
				{
					ShowAD("gamevideo", true);
					Debug.Log("showInterstitial() called! gamevideo");
				}
			}
		}
	}

	public static string getThirdIapName()
	{
		return thirdName;
	}

	public static void setThirdIapName(string name)
	{
		thirdName = name;
	}

	public static string getChannels()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return channelNames;
		}
		return string.Empty;
	}

	public void registerSaleItems(string data)
	{
		// Needs at least one '@' to file anything under the event key parts[0]; the item itself is
		// written only when the whole string also holds at least two commas.
		string[] parts = data.Split('@');
		if (parts.Length >= 2)
		{
			if (!thirdDownloadData.ContainsKey(parts[0]))
			{
				thirdDownloadData.Add(parts[0], new Dictionary<string, object>());
			}
			if (!thirdDownloadData[parts[0]].ContainsKey("iap"))
			{
				thirdDownloadData[parts[0]].Add("iap", new Dictionary<string, Dictionary<string, string>>());
			}
			Dictionary<string, Dictionary<string, string>> dictionary = (Dictionary<string, Dictionary<string, string>>)thirdDownloadData[parts[0]]["iap"];
			string[] fields = data.Split(',');
			if (fields.Length >= 3)
			{
				if (!dictionary.ContainsKey(fields[0]))
				{
					dictionary.Add(fields[0], new Dictionary<string, string>());
				}
				// Existing values are overwritten, so a repeated registration keeps the latest
				// one.
				if (dictionary[fields[0]].ContainsKey("cost"))
				{
					dictionary[fields[0]]["cost"] = fields[1];
				}
				else
				{
					dictionary[fields[0]].Add("cost", fields[1]);
				}
				if (dictionary[fields[0]].ContainsKey("dn"))
				{
					dictionary[fields[0]]["dn"] = fields[1];
				}
				else
				{
					dictionary[fields[0]].Add("dn", fields[1]);
				}
			}
		}
	}

	public void registerSaleEvent(string data)
	{
		string[] parts = data.Split('@');
		// Fewer than four '@' fields leave the store untouched and any extra fields are ignored;
		// for example "ev@100@200@desc" stores "100", "200" and "desc" under "ev".
		if (parts.Length < 4)
		{
			return;
		}
		if (!thirdDownloadData.ContainsKey(parts[0]))
		{
			thirdDownloadData.Add(parts[0], new Dictionary<string, object>());
		}
		if (!thirdDownloadData[parts[0]].ContainsKey("nBeginTime"))
		{
			thirdDownloadData[parts[0]].Add("nBeginTime", parts[1]);
		}
		else
		{
			thirdDownloadData[parts[0]]["nBeginTime"] = parts[1];
		}
		if (!thirdDownloadData[parts[0]].ContainsKey("nEndTime"))
		{
			thirdDownloadData[parts[0]].Add("nEndTime", parts[2]);
		}
		else
		{
			thirdDownloadData[parts[0]]["nEndTime"] = parts[2];
		}
		if (!thirdDownloadData[parts[0]].ContainsKey("strEventDesc"))
		{
			thirdDownloadData[parts[0]].Add("strEventDesc", parts[3]);
		}
		else
		{
			thirdDownloadData[parts[0]]["strEventDesc"] = parts[3];
		}
	}

	public static string getDownloadIap(string eve, string id, string key)
	{
		if (thirdDownloadData.ContainsKey(eve))
		{
			Dictionary<string, Dictionary<string, string>> dictionary = (Dictionary<string, Dictionary<string, string>>)thirdDownloadData[eve]["iap"];
			if (dictionary.ContainsKey(id) && dictionary[id].ContainsKey(key))
			{
				// Returns null when the id or key is not found, and also when the event is not
				// known.
				return dictionary[id][key];
			}
		}
		return null;
	}
}
