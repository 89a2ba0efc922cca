/*
 * Shows a level button as locked or unlocked from the selected world's challenge checkpoint, and
 * for levels already passed lights one star object per set bit of that level's star mask.
 */
using UnityEngine;

public class ChallengeButtonLevel : MonoBehaviour 
{
	public int index;
	public GameObject locked;
	public GameObject unLocked;
	public GameObject stars;
	public GameObject[] starsOn;
	
	public void Refresh() 
	{
		locked.SetActive(ChallengeManager._instance.GetCheckPoint(g_AllWorlds.GetSelWorldNum() - 1) < index);
		unLocked.SetActive(ChallengeManager._instance.GetCheckPoint(g_AllWorlds.GetSelWorldNum() - 1) >= index);
		
		GetComponent<BoxCollider>().enabled = ChallengeManager._instance.GetCheckPoint(g_AllWorlds.GetSelWorldNum() - 1) >= index;
		
		if(ChallengeManager._instance.GetCheckPoint(g_AllWorlds.GetSelWorldNum() - 1) > index) 
		{
			stars.SetActive(true);
			uint starCount = (uint)ChallengeManager._instance.GetChallengeStarsTaken(g_AllWorlds.GetSelWorldNum(), index + 1);
			
			for(int i=0; i<starsOn.Length;++i)
			{
				// Bit i of starCount drives starsOn[i]; for example a mask of 5 lights stars 0 and
				// 2.
				starsOn[i].SetActive((((long)(1L << i) & starCount) != 0L));
			}			
		}
		else
		{
			stars.SetActive(false);
		}
	}
}
