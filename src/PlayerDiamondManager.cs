/*
 * Loads the diamond-shop catalogue from XML resources and holds prices, purchase rules and
 * purchase flags for the rest of the game. DiamondCommodityMessage is one catalogue entry.
 * PlayerDiamondManager keeps its first instance in Instance, persists flags in PlayerPrefs, and
 * spends or grants diamonds through g_SaveData. Startup runs on timers: Awake reads saved flags
 * and schedules InitCanOpenTimeLimit after 0.5 s; Start reads IsFirstPay and schedules Init after
 * 1 s. Init then fixes the day's discount and builds DiamondPriceList, so the list stays empty
 * until then.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>销售数据接口，需要注意
/// </summary>
public class DiamondCommodityMessage
{
    public string Key;                           //商品数据中的键值
    public string Name;                          //名字
    public string Description;                   //描述
    public int DiamondNumber;                    //钻石数量
    public int Price;                            //价格
    public int Present;                          //赠送数量
    public string PayCode;                       //支付充值的计费点f
    public string BusinessCode;                  //获取计费点的
    public int ThirdDiamondNumber;				 //第三方钻石数量
    public int ThirdPrice;						 //第三方价格
    public int ThirdPresent;					 //第三方赠送数量
    public string ThirdPayCode;					 //第三方支付计费点
    public string ThirdBusinessCode;			 //第三方获取计费点
}

/// <summary>玩家拥有资源管理类
/// 请所有使用者在Resources文件夹下建立文件夹DiamondCommodityXML
/// 在该文件夹下至少放入文件DiamondCommodityMessage.xml/DiamondCommodityMessage_&1.xml(&1为扩充的渠道字段)
/// 
/// </summary>
public class PlayerDiamondManager  : MonoBehaviour{	

    public static int FreeLiveNumber = 1;                                                               //免费赠送的生命数量

	public delegate void SetPlayerDiamondNumber(int number);							//钻石管理
	
		public static PlayerDiamondManager Instance;
	
		public DateTime TimeLimit_EndTime;													//限时奖励展开下次时间
	
		//Buy Commodity
		//装备购买价格表和折扣信息和充值金额配置表
		
		
		public int UpgradeSuitCost = 300;
	
		
		/// <summary>
		/// BuySuit uses the same suit index for this list, IsDiscountList and
		/// g_Globals.m_gadgetIAP, so those must stay aligned.
		/// </summary>
		public List<int> SuitPriceList            = new List<int>(){0,0,0,500,300,400,400,400,350};
		public List<bool> IsDiscountList          = new List<bool>(){false,false,false,false,false,false,false,false,false};					//折扣商品
		[HideInInspector]
		public List<int> PotionPriceList          = new List<int>(){10,20,30,40,50};
		/// <summary>
		/// SetDiamondCommityMessage fills this list in file order, and other scripts index it by
		/// position, so the order of the XML entries matters.
		/// </summary>
		public List<DiamondCommodityMessage> DiamondPriceList       = new List<DiamondCommodityMessage>();
	
		public SetPlayerDiamondNumber SetPlayerDiamondNumberEvent;
	
		/// <summary>
		/// Day of the week set by Init, from 0 for Sunday to 6 for Saturday.
		/// </summary>
		private int WhatDay;
		public int DiscountSuitIndex = 0;													//折扣商品index
	
		//Resurrection
		public List<int> ResurrectionCost = new List<int>(){5,10,20};
		public int ResetHeartsCost= 50;
		public int UnlockWorldLevelCost= 150;
		//Special IAP
		public bool IsFirstPay = false;														//是否是第一次付费
		public bool IsHaveTimeLimitAward = false;											//是否购买了限时奖励
		public int LevelDiamondValue = 3;
		public bool IsNoADS = false;                                                            //全局变量，用于判断玩家是否已经购买IAP项，如果购买了则不需要加载广告。
	
	
		//限时奖励购买成功的奖励
		public static int Award_Lives;				
		public static int Award_Hearts;
		//是否用钻石购买套装
		public bool IsDiamondBuySuit = true;

	
		// Achievement
		[SerializeField]
		public Dictionary<Achievement,int> AchievementAwardDic = new Dictionary<Achievement, int>();
		public List<int> AchievementAwardList = new List<int>{10,20,10,20,30,10,10,10,10,10,10,
																20,30,10,10,10,10,10,10,10,10,
																10,10,10,10,10,10,10,10,10,10,
																10,10,20,30,40,50,10,50,10,10,
																10,10,10,10,10,10,10,20,50};
    void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
		}
		// The IsFirstPay key marks a first run. On that run defaults are written; on later runs
		// the saved award counts and the time-limit flag are read back.
		if (!PlayerPrefs.HasKey ("IsFirstPay")) 
		{
			PlayerPrefs.SetString("IsFirstPay","True");
			PlayerPrefs.SetString("IsHaveTimeLimitAward","False");
		}
		else
		{
			Award_Lives = PlayerPrefs.GetInt ("Award_Lives");
			Award_Hearts = PlayerPrefs.GetInt ("Award_Hearts");
			IsHaveTimeLimitAward = PlayerPrefs.GetString("IsHaveTimeLimitAward") == "True";
		}
        // Read on every start, so a purchase recorded by SetIsNoADSTrue keeps ads off in later
        // sessions.
        IsNoADS = PlayerPrefs.GetString("ApplicationIsNoADS") == "True";

        Debug.Log("运行游戏读取是否无广告 ： " + IsNoADS);

		Invoke ("InitCanOpenTimeLimit", 0.5F);

		DontDestroyOnLoad (gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		this.IsFirstPay = PlayerPrefs.GetString ("IsFirstPay") == "True";

		Invoke ("Init", 1F);			
	}

	public void Init()
	{
		WhatDay = (int)SystemTimeManager.Instance.GetCurrentTime ().DayOfWeek;
		// Wednesday (3) gives 5. Sunday gives 2, but BuySuit never discounts on Sunday.
		DiscountSuitIndex = WhatDay + 2;						//得到当前应该折扣的装备index

        string channel = ExternalSDKTools.getChannels();
		SetDiamondCommityMessage (channel);

		// The install date and first suit-purchase date are recorded only once, on the first Init.
		if (!PlayerPrefs.HasKey ("InstallTime")) 
		{
			PlayerPrefs.SetString("InstallTime",SystemTimeManager.Instance.GetCurrentTime().ToString("yyyy-MM-dd"));						//初始化玩家第一次安装时间
			PlayerPrefs.SetString("BuySuitTime",SystemTimeManager.Instance.GetCurrentTime().ToString("yyyy-MM-dd"));						//初始化玩家第一次购买皮肤时间
		}
        
	}

	/// <summary>
	/// Adds the diamond.增加钻石数量
	/// </summary>
	/// <param name="number">Number.</param>
	public void AddDiamond(int number)
	{
		g_SaveData.m_curPlayer.AddTokens (number);
	}

	/// <param name="number">Number.</param>
	public void ReduceDiamond(int number)
	{
        g_SaveData.m_curPlayer.DecTokens(number);
	}

	/// <summary>
	/// 购买套装
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool BuySuit(int index)
	{
		// When suits are not bought with diamonds, nothing is charged and true is returned.
		if (IsDiamondBuySuit) 
		{
			//0日则没有任何折扣
			bool canDiscount = false;
			// A suit is discounted only on its own weekday (index minus 2), never on Sunday, and
			// only if IsDiscountList flags it. Index 5 on Wednesday with the flag set costs 400 /
			// 2 = 200. Integer division rounds down, so 350 becomes 175. The initializer sets
			// every flag false.
			if (WhatDay == index - 2 && WhatDay != 0 && IsDiscountList[index]) 
			{
				canDiscount = true;
			}
			int price = 0;
			//根据是否能折扣进行最终价格的设置计算
            if (canDiscount)
	    	    price = (PlayerDiamondManager.Instance.SuitPriceList[(int)index]) / 2;
		    else
	    	    price = PlayerDiamondManager.Instance.SuitPriceList[(int)index];

	    	int ownDiamond = g_SaveData.m_curPlayer.GetTokens ();

			//进行玩家钻石数量和商品价格的对比，成功则扣除钻石数量
            if (ownDiamond >= price)
			{
				this.ReduceDiamond(price);

				Umeng.GA.Buy(g_Globals.m_gadgetIAP[index], 1, price);

                Debug.LogError("Buy: _" + g_Globals.m_gadgetIAP[index] + "_" + price);
                ExternalSDKTools.getInstance().ZhiyishuRecord("buy", "Buy_" + g_Globals.m_gadgetIAP[index], "0", 1, price);

				g_SaveData.Save();
			    return true;
		    }

		    return false;
		}

		return true;
	}

	/// <summary>
	/// 设置钻石商城信息
    /// /// ！！！！！！注意关键渠道加载则要设置关键渠道，然后设置关键渠道支付方式的第三方渠道
	/// </summary>
	/// <param name="channel">渠道参数<渠道支付，三方支付，第三方支付>.</param>
	public void SetDiamondCommityMessage(string channel)
	{
		//防止空指针异常
        if (channel == null)
        {
            channel = string.Empty;
        }

        // channel has the form main|third. A null or empty channel still splits into one empty
        // part, and that part selects the default catalogue.
        string[] strings = channel.Split ('|');

        string key = string.Empty;
        string thirKey = string.Empty;

        #region 方法3
        UnityEngine.Object obj1 = null;
        UnityEngine.Object obj2 = null;

        //没有渠道参数则加载默认数据
        if (strings[0].Trim().Equals(string.Empty))
        {
            obj1 = Resources.Load("DiamondCommodityXML/DiamondCommodityMessage");
        }
        else
        {
            key = strings[0];

            //三平台
            if (ExternalSDKTools.hasExternalPurchase && strings.Length > 1)
            {
                thirKey = strings[1];

                ExternalSDKTools.setThirdIapName(thirKey);
                obj2 = Resources.Load("DiamondCommodityXML/DiamondCommodityMessage_" + thirKey);

                if (thirKey.Equals("wali"))
                {
                    key += "_wali";
                }
            }

            obj1 = Resources.Load("DiamondCommodityXML/DiamondCommodityMessage_" + key);
        }

        TextAsset textAsset1 = obj1 as TextAsset;
        TextAsset textAsset2 = null;
        Resources.UnloadAsset(obj1);
        if (obj2 != null)
        {
            textAsset2 = obj2 as TextAsset;
            Resources.UnloadAsset(obj2);
        }
        Resources.UnloadUnusedAssets();

        // The main file must exist and have a DiamondCommodity root whose children are all
        // elements with integer diamondNumber, price and present attributes; otherwise parsing
        // throws.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(textAsset1.text);
        XmlNode dcLitNode = xmlDoc.SelectSingleNode("DiamondCommodity");
        //编辑每一个数据
        foreach (XmlElement xe in dcLitNode.ChildNodes)
        {
            DiamondCommodityMessage dcm = new DiamondCommodityMessage();

            dcm.Key = xe.GetAttribute("key");
            dcm.Name = xe.GetAttribute("name");
            dcm.Description = xe.GetAttribute("description");
            dcm.DiamondNumber = int.Parse(xe.GetAttribute("diamondNumber"));
            dcm.Price = int.Parse(xe.GetAttribute("price"));
            dcm.Present = int.Parse(xe.GetAttribute("present"));
            dcm.PayCode = xe.GetAttribute("p_code");
            dcm.BusinessCode = xe.GetAttribute("b_code");

            // Entries are appended and the list is never cleared here, so each call adds another
            // copy of the catalogue.
            DiamondPriceList.Add(dcm);

            ExternalSDKTools.getInstance().RegisterInfo(key, dcm.Key, dcm.Name, dcm.Price + "",dcm.Description,dcm.PayCode);

            // When suits are bought with cash, catalogue keys 006 to 011 set the prices of suits 3
            // to 8.
            if (!IsDiamondBuySuit)									//如果是现金购买套装则需要取到XML里的价格
            {
                switch (dcm.Key)
                {
                    case "006":
                        this.SuitPriceList[3] = dcm.Price;
                        break;
                    case "007":
                        this.SuitPriceList[4] = dcm.Price;
                        break;
                    case "008":
                        this.SuitPriceList[5] = dcm.Price;
                        break;
                    case "009":
                        this.SuitPriceList[6] = dcm.Price;
                        break;
                    case "010":
                        this.SuitPriceList[7] = dcm.Price;
                        break;
                    case "011":
                        this.SuitPriceList[8] = dcm.Price;
                        break;
                }
            }
        }

        //如果对方没有数据则返回，防止空指针
        if (textAsset2 == null)
        {
            return;
        }

        xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(textAsset2.text);
        dcLitNode = xmlDoc.SelectSingleNode("DiamondCommodity");
        //编辑每一个数据
        foreach (XmlElement xe in dcLitNode.ChildNodes)
        {
            DiamondCommodityMessage dcm = new DiamondCommodityMessage();

            dcm.Key = xe.GetAttribute("key");
            dcm.Name = xe.GetAttribute("name");
            dcm.Description = xe.GetAttribute("description");
            dcm.DiamondNumber = int.Parse(xe.GetAttribute("diamondNumber"));
            dcm.Price = int.Parse(xe.GetAttribute("price"));
            dcm.Present = int.Parse(xe.GetAttribute("present"));
            dcm.PayCode = xe.GetAttribute("p_code");
            dcm.BusinessCode = xe.GetAttribute("b_code");

            ExternalSDKTools.getInstance().RegisterInfo(thirKey, dcm.Key, dcm.Name, dcm.Price + "", dcm.Description, dcm.PayCode);
        }
        #endregion
	}

	/// <summary>
	/// 买钻石
	/// </summary>
	/// <param name="key"></param>
	public void BuyDiamond(string key)
	{
		// key must be present in DiamondPriceList, because Find returns null for an unknown key.
		DiamondCommodityMessage dcm = PlayerDiamondManager.Instance.DiamondPriceList.Find (g => g.Key == key);

		int number = dcm.DiamondNumber + dcm.Present;

		// The grant is DiamondNumber plus Present. The tip index that follows is the numeric key
		// minus one, so "003" gives 2.
		this.AddDiamond (number);
		//提示获取钻石tips
		TipsPanelUI.instance.ShowTip(TipType.tipDiamond,int.Parse(key) - 1);

		// The first purchase ever clears and saves IsFirstPay, opens the first-pay reward UI if
		// the main menu is loaded, and grants the first-pay bonus.
		if (this.IsFirstPay) 
		{
			IsFirstPay = false;
			PlayerPrefs.SetString("IsFirstPay","False");

			if (UIManagerMain.Instance != null) 
			{
				UIManagerMain.Instance.OpenFirstPayAwardPanel ();
				UIManagerMain.Instance.SetFirstPayButton();
			}

			FirstPayAwardFunction();
		}
	}

	/// <summary>
	/// Buys the world level.
	/// </summary>
	/// <returns><c>true</c>, if world level was bought, <c>false</c> otherwise.</returns>
	public bool BuyWorldLevel()
	{
		int  ownDiamond = g_SaveData.m_curPlayer.GetTokens ();

        // Charges UnlockWorldLevelCost (150 by default) only when the player can afford it;
        // otherwise it returns false.
        if (ownDiamond >= UnlockWorldLevelCost)
		{
			this.ReduceDiamond(UnlockWorldLevelCost);
			Umeng.GA.Buy("WorldLevel",1,UnlockWorldLevelCost);
			
		    return true;
		}
		
		return false;
	}

	public void FirstPayAwardFunction()
	{
		int DiamondNumber = 150;
		int LivesNumber = 5;

		this.AddDiamond (DiamondNumber);			//送钻石
		Award_Lives = LivesNumber;
		// Current lives are clamped to the note cap before the 5 are added, so the total can
		// exceed that cap by up to 5.
		g_SaveData.m_game.SetLives (Mathf.Clamp (g_SaveData.m_game.GetLives (), 0, g_Globals.m_maxLives_Note)+LivesNumber);//送生命

		PlayerPrefs.SetInt ("Award_Lives",LivesNumber);
	}

	/// <summary>
	/// Times the limit award function.限时奖励购买成功奖励
	/// </summary>
	public void TimeLimitAwardFunction()
	{
		int DiamondNumber = 300;
		int HeartsNumber = 1;
		this.AddDiamond (DiamondNumber);			//送钻石
		Award_Hearts = HeartsNumber;

		PlayerPrefs.SetInt ("Award_Hearts",HeartsNumber);
		
		// Persisting this flag makes Awake, InitCanOpenTimeLimit and GameScreenLogic treat the
		// time-limit offer as bought.
		this.IsHaveTimeLimitAward = true;
		PlayerPrefs.SetString ("IsHaveTimeLimitAward","True");
	}


	
	/// <summary>
	/// Inits the can open time limit.
	/// </summary>
	public void InitCanOpenTimeLimit()
	{
		// Four cases. Saved time and bought: the saved time is deleted. Saved time and not bought:
		// it is restored. No saved time and not bought: it starts now and is saved. No saved time
		// and bought: nothing happens.
		if (PlayerPrefs.HasKey ("TimeLimitNextAward")) 
		{
			if(Instance.IsHaveTimeLimitAward)
			{
				PlayerPrefs.DeleteKey("TimeLimitNextAward");
			}
			else
			{
				TimeLimit_EndTime = SystemTimeManager.StringToDateTime (PlayerPrefs.GetString ("TimeLimitNextAward"));
			}
		}
		else
		{
			if(!Instance.IsHaveTimeLimitAward)
			{
				TimeLimit_EndTime = SystemTimeManager.Instance.GetCurrentTime ();
				PlayerPrefs.SetString ("TimeLimitNextAward", SystemTimeManager.DateTimeToString (TimeLimit_EndTime));
			}
		}
	}

	public void IOS_SetDiamondPrice(string message)
	{
		Debug.Log ("Unity3D 收到了一个价格 ： " + message);

		// message is "key,price"; "003,6" sets that entry's price to 6. The price must be integer
		// text, and unknown keys are ignored.
		if (!string.IsNullOrEmpty (message)) 
		{
			string[] moneyArray = message.Split (',');

			string key = moneyArray [0];
			string PriceInString = moneyArray [1];
		
			Debug.Log ("Unity3D 收到了一个价格 ： " + key + "   " + PriceInString);

			DiamondCommodityMessage dcm = DiamondPriceList.Find (g => g.Key == key);
			if (dcm != null) 
			{
				dcm.Price = int.Parse(PriceInString);
			}
		}
	}

    public void SetIsNoADSTrue()
    {
        // Writes the pref only on the first change; nothing here ever clears it.
        if (!IsNoADS)
        {
            IsNoADS = true;
            PlayerPrefs.SetString("ApplicationIsNoADS", "True");
        }
    }



    public void LoadLevel(string levelName)
    {
        Application.LoadLevel(levelName);

    }

    public void LoadLevel(int levelIndex)
    {
        Application.LoadLevel(levelIndex);

    }
    /// <summary>
    /// These coroutine versions load only when run through StartCoroutine, and they finish when the
    /// async load completes.
    /// </summary>
    public IEnumerator LoadLevel1(string levelName)
    {
        AsyncOperation async = Application.LoadLevelAsync(levelName);
        yield return async;

    }
    public IEnumerator LoadLevel1(int levelIndex)
    {
        AsyncOperation async = Application.LoadLevelAsync(levelIndex);
        yield return async;

    }
}
