/*
 * Drives one star-gate reward button. It parses its reward string of comma-separated 'name*count'
 * pairs, shows the first two pairs as icon and count, and chooses a locked, claimable or claimed
 * look from the star total and a PlayerPrefs flag. Progress pushes star totals in through
 * setCurrStarNum. Pressing the button while it is claimable grants diamonds through
 * PlayerDiamondManager or gadgets through UIStoreManager, flies copies of the two icons to target,
 * and saves the claimed flag under a key built from the object's name.
 */
using UnityEngine;
using System.Collections;

public class Reward : MonoBehaviour {
	public int status =0;//0→锁定, 1→解锁, 2→领取
	public int starNum;
	public string reward = string.Empty;
	public string graySprite = string.Empty;
	public string highlightSprite = string.Empty;
	private	UISprite sprite;
	private	UILabel label;
	private TweenPosition tp;
	private UIButton bt;
	private int totalStars;
	
	public GameObject particle; 
	public GameObject target;
	public UIPanel effectPanel;
	private string[] rewards_str;
	private int[] rewards_cnt;
	private int cnt;
	private string KEY = "StarReward_";
	private Hashtable table = new Hashtable();
	// Use this for initialization
    void Start()
    {
        sprite = transform.FindChild("StarGate/Sprite").GetComponent<UISprite>();
        tp = transform.FindChild("StarGate").GetComponent<TweenPosition>();
        bt = GetComponent<UIButton>();
        label = transform.FindChild("StarGate/Label").GetComponent<UILabel>();
        // The object's name keeps claim flags apart, so two Reward objects with the same name
        // share one saved flag.
        KEY = "StarReward_" + this.gameObject.name;
        totalStars = ChallengeManager._instance.GetTotalStarsTakenCount(4);
        label.text = string.Empty + starNum;
        initReward();
        initRewardIcon();
        Init();
    }
	private void initReward()
	{
		// A pair is skipped if it does not split into exactly two parts on '*' or if its count is
		// not an integer. cnt counts only the valid pairs, so the arrays can end with unused
		// slots; for example, 'Arrow*2,Bad,Diamond*5' fills two entries and leaves cnt at 2.
		string[] _arr = reward.Split(',');
		rewards_str = new string[_arr.Length];
		rewards_cnt = new int[_arr.Length];
		cnt = 0;
		foreach(string str in _arr)
		{
			string[] strs = str.Split('*');
			if(strs.Length==2)
			{
				int count =0;
				if(int.TryParse(strs[1],out count))
				{
					rewards_str[cnt] = strs[0];
					rewards_cnt[cnt] = count;
					cnt ++;
				}
			}
		}
	}
	private void initRewardIcon()
	{
		Progress p = transform.parent.GetComponent<Progress>();
		if(!p)
		{
			Debug.LogError("ERROR: Can't find Progress in parent gameobject");
			return;
		}
		// Only children r1 and r2 are filled, from the first two parsed entries.
		for(int i=1;i<=2;i++)
		{
			Transform trans = transform.FindChild("r" + i);
			UILabel label = trans.GetComponentInChildren<UILabel>();
			UITexture tex = trans.GetComponentInChildren<UITexture>();
			if(label!=null&&tex!=null)
			{
				label.text = "X" + rewards_cnt[i-1];
				tex.mainTexture = p.GetIconGadget(rewards_str[i-1]);
			}
		}
	}
	public void Init()
	{
		// A saved flag of 1 means the reward was claimed. With enough stars this gives status 2,
		// or 1 if there is no flag. Too few stars gives 0 whatever the flag says; for example,
		// starNum 8 and totalStars 10 with no flag gives 1.
		int status = PlayerPrefs.GetInt(KEY,0);
		setStatus((totalStars>=starNum)? ((status==1)? 2: 1):0);
	}
	public void setCurrStarNum(int num)
	{
		totalStars = num;
		Init();
	}
	public bool GetRewards()
	{
		// The string is split again here instead of using rewards_str, and the entries are granted
		// in string order. A count that is not an integer returns false at that point, after the
		// earlier entries have already been granted and before the claimed flag is written.
		string[] _arr = reward.Split(',');
		foreach(string str in _arr)
		{
			string[] strs = str.Split('*');
			if(strs.Length==2)
			{
				if(strs[0].Contains("Diamond"))
				{
					int count =0;
					if(int.TryParse(strs[1],out count))
					{
						PlayerDiamondManager.Instance.AddDiamond(count);
					}else return false;
				}else
				{
					// A non-diamond name maps to the Gadget whose name contains the reward name's
					// first three characters, for example 'Bomb' gives 'Bom' and Gadget.Bomb. If
					// no name matches, None is passed on.
					Gadget gtaget = Gadget.None;
					
					foreach(string name in System.Enum.GetNames(typeof(Gadget)))
					{
						if(name.Contains(strs[0].Substring(0,3)))
						{
							gtaget = (Gadget)System.Enum.Parse(typeof(Gadget),name);
						}
					}
					int count =0;
					if(int.TryParse(strs[1],out count))
					{
						UIStoreManager.instance.AddSuitCount(gtaget,count);
					}else return false;
				}
			}
		}
		GainTweenAni(transform.FindChild("r1").gameObject);
		GainTweenAni(transform.FindChild("r2").gameObject);
		PlayerPrefs.SetInt(KEY,1);
		return true;
	}
	
	public void GainTweenAni(GameObject origin)
	{
		if(origin!=null&&target!=null){
			GameObject tmp =(GameObject) Instantiate(origin);
			tmp.transform.parent = effectPanel.transform;
			// The target is converted into effectPanel's local space because the move below runs
			// with islocal set to true.
			Vector3 pos = effectPanel.transform.worldToLocalMatrix.MultiplyPoint(target.transform.position);
			pos.z = -15;
			tmp.transform.position=origin.transform.position;
			tmp.transform.localScale = origin.transform.localScale;

			GameObject copy = (GameObject) Instantiate(particle);
			copy.transform.parent = tmp.transform;
			copy.transform.localPosition = Vector3.zero;
			copy.transform.localScale = Vector3.one;
			// After one second, iTween calls a method named DestoryCopyMoveObj on this GameObject.
			// The scale to zero runs over the same second, so the copy shrinks as it flies.
			iTween.MoveTo(tmp,iTween.Hash("position",pos,"time",1,"islocal",true,"easetype","easeInBack",
			                              "oncomplete","DestoryCopyMoveObj","oncompletetarget",this.gameObject));
		    iTween.ScaleTo(tmp,iTween.Hash("scale",Vector3.zero,"time",1.0f,"easetype","easeInBack","islocal",true));
		}
	}
	public void setStatus(int status)
	{
		this.status = status;
		// setStatus can run before this object's Start, because Progress.init calls
		// setCurrStarNum. A missing sprite therefore makes it call Start to look up the child
		// components first.
		if(sprite==null)Start();
		switch(status)
		{
			case 0://锁定
				sprite.spriteName = graySprite;
				sprite.color = new Color(1,1,1);
				label.color = new Color(1,1,1);
				tp.enabled = true;
				tp.style = UITweener.Style.Once;
				bt.enabled = false;
				break;
			case 1://未领取
				sprite.spriteName = highlightSprite;
				sprite.color = new Color(1,1,1);
				label.color = new Color(1,1,1);
				tp.enabled = true;
				tp.style = UITweener.Style.Loop;
				bt.enabled = true;
				break;
			case 2://已领取
				sprite.spriteName = highlightSprite;
				sprite.color = new Color(.3f,.3f,.3f);
				label.color = new Color(.3f,.3f,.3f);
				tp.enabled = true;
				tp.style = UITweener.Style.Once;
				bt.enabled = false;
				break;
			default:
				break;
		}
	}
	
	public void ButtonPressed()
	{
		if(status==1)
		{
			// Status is set to 2 here whatever GetRewards returns. The saved flag that makes Init
			// choose 2 later is written only inside GetRewards.
			GetRewards();
			status = 2;
			setStatus(status);
		}
	}
}
