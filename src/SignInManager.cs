/*
 * Runs a daily sign-in calendar whose rows come from the SignInList XML resource; the player
 * claims the row at the saved count once per calendar day. startCheckSignInShow decides from the
 * saved dates whether today is still unclaimed and resets the streak after a gap.
 * InitDraggableItems builds one grid item per row and records the rewards of the claimable row,
 * and getAward pays them out, animates the icons and advances and saves the count. The count and
 * today's flag are static and shared by these steps.
 */
using UnityEngine;
using System.Xml;
using System;

public class SignInManager : MonoBehaviour
{
	public UIDraggablePanel draggable;
    public UIGrid grid;
    public GameObject origilSignInItem;
    private static bool signInToday = false;
    private static int signInCount = 0;
    private int signInMax;
    private XmlDocument signInData;
  
    //数据
    private int awardDiamond;




    //login shows  
    public static bool hasShowSignIn = false;

    //tween ani
    public GameObject particle;
    public UIPanel effectPanel;
    public GameObject target;
	
	public Texture[] IconGadgets;
	public string[] IconGadgetIndex;
	
	
	/// <summary>
	/// Rewards of the row that can be claimed today: two gadget types with their amounts, and the
	/// diamond amount. They are filled while the items are built and paid out by getAward.
	/// </summary>
	private Gadget r1 = Gadget.None;
	private int d1 = 0;
	private Gadget r2 = Gadget.None;
	private int d2 = 0;
	private int d0 = 0;
    // Use this for initialization
    void Start()
    {   
		// The saved count is read before the date check, which may reset it to 0. Both run before
		// the items are built, because the build uses them to highlight the claimable row.
		signInCount = PlayerPrefs.GetInt("SignIn_count", 0);
        startCheckSignInShow();
        InitDraggableItems();
    }
	

	Texture GetIconGadget(string name){
		int i = 0;
		// Linear search of IconGadgetIndex, returning the icon at the same index. The result is
		// null if the name is absent or IconGadgets is shorter; for example, a match at index 2
		// with only two icons gives null.
		for(i =0;i<IconGadgetIndex.Length;i++){
			if(IconGadgetIndex[i] == name){
				break;
			}
		}
		if(i<IconGadgetIndex.Length && i<IconGadgets.Length)
			return IconGadgets[i];
		return null;
	}
	
    void InitDraggableItems()
    {
        //1.读取数据
        if (signInData == null)
        {		
			TextAsset textAsset = Resources.Load<TextAsset>("SignInList");
			signInData = new XmlDocument();
			signInData.LoadXml(textAsset.text);            
        }
        ///1.1 解析
        XmlNode root = signInData.SelectSingleNode("SignInList");
        // Each child of the root is one day, and signInMax is the number of days after which the
        // count wraps.
        signInMax = root.ChildNodes.Count;


        //2.创建节点
        if (origilSignInItem == null)
        {
            return;
        }
        else
        {

            if (grid == null)
            {
                Debug.LogError("SignIn DraggablePanel has No grid.");
                return;
            }
            
            for (int i = 0; i < signInMax; i++)
            {
				XmlElement data = root.ChildNodes.Item(i) as XmlElement;
				string signInName = data.GetAttribute("name");
				// GetAttribute returns an empty string for a missing attribute, so int.Parse
				// throws when diamondNumber is absent or not a number.
				int diamondNumber = int.Parse(data.GetAttribute("diamondNumber"));
				string suitType = data.GetAttribute("suiteType");
				string suitNumber = data.GetAttribute("suiteNumber");
				
				bool show2 = false;
				bool show3= false;
				
				string gadget1 = string.Empty;
				string gadget2 = string.Empty;
				
				int n1 = 0;
				int n2 = 0;
				

                if(suitType == null || suitType == string.Empty){
                    show2 = false;
                    show3 = false;
                }else{
                    // suiteType and suiteNumber are parallel comma lists. One entry in each shows
                    // the second reward slot, two in each also show the third, and any further
                    // entries are ignored.
                    string [] gadgetText1 = suitType.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
                    string [] gadgetText2 = suitNumber.Split(new string[]{","},StringSplitOptions.RemoveEmptyEntries);
                    if(gadgetText1.Length >=1 && gadgetText2.Length>=1){
                        show2 = int.TryParse(gadgetText2[0],out n1);
                        gadget1 = gadgetText1[0];
                        show2 = true;
                    }
                    
                    if(gadgetText1.Length >=2 && gadgetText2.Length>=2){
                        show3 = int.TryParse(gadgetText2[1],out n2);
                        gadget2 = gadgetText1[1];
                        show3 = true;
                    }
                }

                GameObject item = NGUITools.AddChild(grid.gameObject, origilSignInItem);
                // The "1" marks an ordinary item. The claimable item is renamed with "0" below,
                // and getAward switches it back to "1" after the claim.
                item.name = origilSignInItem.name + "1" + i;
                item.transform.localPosition = origilSignInItem.transform.localPosition;
                item.transform.localScale = origilSignInItem.transform.localScale;

                item.SetActive(true);
                
                foreach (UIWidget widget in item.GetComponentsInChildren<UIWidget>(false))
                {
                    if (widget.name.EndsWith("LabelData"))
                    {
                        widget.GetComponent<UILabel>().text = signInName;
                    }
					else if (widget.name.EndsWith("LabelAward1"))
                    {
                        widget.GetComponent<UILabel>().text = "" + diamondNumber;
                    }
					else if (widget.name.EndsWith("LabelAward2"))
                    {
						if(show2){
                        	widget.GetComponent<UILabel>().text = "" + n1;
						}
						
                        widget.gameObject.SetActive(show2);
                    }
					else if(widget.name.EndsWith("Potion2")) {
						if(show2){
							widget.GetComponent<UITexture>().mainTexture = GetIconGadget(gadget1);
						}
                        widget.gameObject.SetActive(show2);
					}
					else if (widget.name.EndsWith("LabelAward3"))
                    {
						if(show3){
                        	widget.GetComponent<UILabel>().text = "" + n2;
						}
                        widget.gameObject.SetActive(show3);
                    }
					else if(widget.name.EndsWith("Potion3")) {
						if(show3){
							widget.GetComponent<UITexture>().mainTexture = GetIconGadget(gadget2);
						}
                        widget.gameObject.SetActive(show3);
					}
					else if (widget.name.EndsWith("CarvingOrange"))
                    {
                        // The orange marker shows only on the row at the current count, and only
                        // while today is still unclaimed.
                        widget.gameObject.SetActive(i == signInCount && !signInToday);
                    }
                    else if (widget.name.EndsWith("Background"))
                    {
                        widget.GetComponent<UISprite>().spriteName = "ButtonOrange";
                        widget.GetComponent<UISprite>().alpha = 0.7f;
                        if (i == signInCount && !signInToday)
                        {
							
                            widget.GetComponent<UISprite>().alpha = 1;
							//set to front
							item.name = origilSignInItem.name + "0" + i;
							if(show2){
								r1 = (Gadget)Enum.Parse(typeof(Gadget),gadget1);
								d1 = n1;
							}
							
							if(show3){
								r2 = (Gadget)Enum.Parse(typeof(Gadget),gadget2);
								d2 = n2;
							}
							d0 = diamondNumber;
                        }
                    }
					// Every row except the one at the count is dimmed. After today's claim the
					// count already points at tomorrow's row, which stays bright but has no
					// marker.
					widget.color = (i != signInCount)? (Color.white * 0.825f):Color.white;					
                }
            }

			if(draggable!=null)
			{
				draggable.ResetPosition();
			}
            grid.Reposition();
        }
    }

    /// <summary>
    /// go is the claim button and is hidden here. The widgets of its parent item are relabelled,
    /// dimmed and animated before the rewards are paid.
    /// </summary>
    public void getAward(GameObject go)
    {
        go.SetActive(false);

        Transform parentItem = go.transform.parent;

        foreach (UIWidget widget in parentItem.GetComponentsInChildren<UIWidget>(false))
        {
            if (widget.name.EndsWith("LabelState"))
            {
				widget.GetComponent<UILabel>().text = Localization.Localize("SDKeyAward_YiLing");
            }
            else if (widget.name.StartsWith("Potion"))
            {
                //Source transform
				GainTweenAni(widget.gameObject);
            }
            else if (widget.name.StartsWith("Background"))
            {
                widget.GetComponent<UISprite>().alpha = 0.62f;
            }

            widget.color = Color.white * 0.825f;
        }
		
		// Gadget rewards are added only if the claimable row listed them. Diamonds are always
		// added, and the amount is 0 if no row was recorded.
		if(r1!=Gadget.None)
		{
			UIStoreManager.instance.AddSuitCount(r1,d1);
		}
		if(r2!=Gadget.None)
		{
			UIStoreManager.instance.AddSuitCount(r2,d2);
		}	
		PlayerDiamondManager.Instance.AddDiamond(d0);

        parentItem.name = parentItem.name.Replace(origilSignInItem.name + "0", origilSignInItem.name + "1");
        signInCount++;
        // The count wraps after the last day: with seven rows, claiming at count 6 gives 7, which
        // becomes 0.
        if (signInCount >= signInMax)
        {
            signInCount = 0;
        }
        saveSignInData();
    }

    public static bool startCheckSignInShow()
    {
        // In debug sign mode the local clock is used. Otherwise server time is required, and
        // without it the method returns false and leaves signInToday unchanged.
        DateTime systemTime = DateTime.Now;
		if(!ExternalSDKTools.getInstance().isDebugSign()){
	        if (!SystemTimeManager.Instance.hasServerDateTime())
	        {
	            return false;
	        }
			systemTime = SystemTimeManager.Instance.GetCurrentTime();
		}
        //读取上次签到时间
        int lastSaveYear = PlayerPrefs.GetInt("SignIn_year", 0);
        int lastSaveDayOfYear = PlayerPrefs.GetInt("SignIn_day", 0);

        DateTime lastSignIn;
        // A missing saved time defaults to ten years ago, and an unparsable one leaves
        // DateTime.MinValue, so both reset the streak. A sign-in 47 hours ago keeps the count,
        // while one 48 hours ago resets it.
        DateTime.TryParse(PlayerPrefs.GetString("SignIn_DateTime", DateTime.Now.AddYears(-10).ToString()), out lastSignIn);
        TimeSpan diference = systemTime.Subtract(lastSignIn);
        if (diference.TotalDays >= 2)
        {
            signInCount = 0;
        }


        // A later year, or a later day of the year than the saved one, means today has not been
        // claimed yet.
        if (systemTime.Year > lastSaveYear)
        {
            signInToday = false;
            return true;
        }
        if (systemTime.DayOfYear > lastSaveDayOfYear)
        {
            signInToday = false;
            return true;
        }
        signInToday = true;
        return false;
    }

    public void saveSignInData()
    {
		DateTime systemTime = DateTime.Now;
		if(!ExternalSDKTools.getInstance().isDebugSign()){	  
			systemTime = SystemTimeManager.Instance.GetCurrentTime();
        }
        int dayOfYear = systemTime.DayOfYear;
        int year = systemTime.Year;
        PlayerPrefs.SetInt("SignIn_year", year);
        PlayerPrefs.SetInt("SignIn_day", dayOfYear);
        // The time is written with the current culture's ToString and read back by TryParse in
        // startCheckSignInShow. Save then writes all of these keys to disk.
        PlayerPrefs.SetString("SignIn_DateTime", systemTime.ToString());
        PlayerPrefs.SetInt("SignIn_count", signInCount);
        PlayerPrefs.Save();
    }

    /*************************
     * tweenAni
     *************************/
    //获得的道具将飞向钻石
    public void GainTweenAni(GameObject origin)
    {
        if (origin != null && target != null)
        {
            //Source
            GameObject copyObject = Instantiate(origin) as GameObject;

            copyObject.transform.parent = effectPanel.transform;

            Vector3 targetPosition = effectPanel.transform.worldToLocalMatrix.MultiplyPoint(target.transform.position);
            targetPosition.z = -15;
            copyObject.transform.position = origin.transform.position;
            copyObject.transform.localScale = origin.transform.localScale;


            //粒子效果
            GameObject copy = Instantiate(particle) as GameObject;
            copy.transform.parent = copyObject.transform;
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localScale = Vector3.one;

            iTween.MoveTo(copyObject, iTween.Hash("position", targetPosition, "time", 1, "islocal", true, "easetype", "easeInBack", "oncomplete", "DestoryCopyMoveObj", "oncompletetarget", gameObject));
            iTween.ScaleTo(copyObject, iTween.Hash("scale", Vector3.zero, "time", 1f, "easetype", "easeInBack", "islocal", true));
        }
    }

    public void DestoryCopyMoveObj()
    {
        // Destroying the effect panel object also removes every copy and particle that is parented
        // under it.
        Destroy(effectPanel.gameObject);
    }
}
