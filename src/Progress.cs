/*
 * Shows the player's challenge star total as a horizontal bar, passes the same total to three
 * child Reward objects, and maps gadget names to the icon textures those rewards display. Start
 * finds the children, reads the star count once and then calls init, which sizes the bar and
 * updates each Reward.
 */
using UnityEngine;

public class Progress : MonoBehaviour {
	public Texture[] IconGadgets;
	public string[] IconGadgetIndex;
	private GameObject g1;
	private GameObject g2;
	private GameObject g3;
	private Reward r1;
	private Reward r2;
	private Reward r3;
	/// <summary>
	/// This count fills the bar completely; for example, 12 stars gives an amount of 0.5.
	/// </summary>
	private int TotalStars=24;
	private int CurrentStarNum;
	private Transform trans_p;
	// Use this for initialization
	void Start () {
		g1 = transform.FindChild("Reward1").gameObject;
		g2 = transform.FindChild("Reward2").gameObject;
		g3 = transform.FindChild("Reward3").gameObject;
		r1 = g1.GetComponent<Reward>();
		r2 = g2.GetComponent<Reward>();
		r3 = g3.GetComponent<Reward>();
		trans_p = transform.FindChild("ProgressBar");
		CurrentStarNum = ChallengeManager._instance.GetTotalStarsTakenCount(4);
		init ();
	}
	public Texture GetIconGadget(string name)
	{
		int i = 0;
		for(i=0;i<IconGadgetIndex.Length;i++)
		{
			if(IconGadgetIndex[i]==name)break;
		}
		// Checking both arrays lets IconGadgetIndex and IconGadgets differ in length. A name that
		// is not found, or one whose index lies past the end of IconGadgets, returns null.
		if(i<IconGadgetIndex.Length && i < IconGadgets.Length)
			return IconGadgets[i];
		else
			return null;
	}
	void init()
	{
		SetFillAmount((float)CurrentStarNum/(float)TotalStars);
		r1.setCurrStarNum(CurrentStarNum);
		r2.setCurrStarNum(CurrentStarNum);
		r3.setCurrStarNum(CurrentStarNum);
	}
	void Test()
	{
	}
	private void SetFillAmount(float amount){

		// An amount outside 0 to 1, such as one computed from more than 24 stars, leaves the bar
		// as it was.
		if(amount<0f||amount>1f)return;
		float singleLength = 946.8f;
		UITexture tex  = trans_p.GetComponent<UITexture>();
		tex.uvRect = new Rect(0,0,amount,1);
		Vector3 vPos = trans_p.localPosition;
		// The bar shrinks toward its left edge. With width 946.8 and amount 0.5, scale x becomes
		// 473.4 and x moves to -236.7, which keeps the left edge at -473.4, while uvRect crops the
		// texture to the same half.
		vPos.x = (singleLength/2)*(amount-1);
		trans_p.localPosition = vPos;
		Vector3 vScale = trans_p.localScale;
		vScale.x = singleLength*amount;
		trans_p.localScale = vScale;
	}

}
