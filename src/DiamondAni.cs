/*
 * Loops an idle animation on a diamond while it is enabled. AniStart waits 3 s and then lifts it
 * 0.3 local units with iTween, Ani_Second spins it for 4 s, and Ani_End drops it back and calls
 * AniStart again when the tween completes. OnDisable cancels the pending invokes and tweens and
 * resets the pose.
 */
using PDOID;
using CYVERALoader;
using UnityEngine;

public class DiamondAni : MonoBehaviour
{
	private bool IsRotate;

	public float Speed = 300f;

	private void Start()
	{
	}

	public void Update()
	{
		if (IsRotate)
		{
			base.transform.localEulerAngles += new Vector3(0f, 10f, 0f);
		}
	}

	public void OnEnable()
	{
		AniStart();
	}

	public void AniStart()
	{
		iTween.Stop(base.gameObject);
		iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.localPosition + new Vector3(0f, 0.3f, 0f), "delay", 3, "time", 0.2f, "islocal", true, "easetype", "easeOutBack"));
		Invoke("Ani_Second", 3f);
	}

	public void Ani_Second()
	{
		IsRotate = true;
		Invoke("Ani_End", 4f);
	}

	public void Ani_End()
	{
		IsRotate = false;
		iTween.Stop(base.gameObject);
		iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.localPosition - new Vector3(0f, 0.3f, 0f), "time", 0.4f, "islocal", true, "easetype", "easeOutBounce", "oncomplete", "AniStart", "oncompletetarget", base.gameObject));
	}

	public void OnDisable()
	{
		CancelInvoke("Ani_Second");
		CancelInvoke("Ani_End");
		iTween.Stop(base.gameObject);
		// The lift and drop are relative to the current local position, so this fixed reset gives
		// the next OnEnable the same starting pose every time.
		base.transform.localPosition = new Vector3(0f, -0.4f, 0f);
		base.transform.localEulerAngles = new Vector3(270f, 0f, 0f);
	}
}
