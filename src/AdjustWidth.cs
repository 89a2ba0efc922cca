/*
 * Sets this object's x scale to a third of the screen width measured at a height of 2048, capped
 * when m_maxScreenWidth is positive.
 */
using UnityEngine;

public class AdjustWidth : MonoBehaviour
{
	public float m_maxScreenWidth;

	public void Do()
	{
		int screenWidth = (int)(2048f * Screen.width / Screen.height);
		if (m_maxScreenWidth > 0)
		{
			screenWidth = Mathf.Min(screenWidth, (int)m_maxScreenWidth);
		}
		Vector3 scale = transform.localScale;
		scale.x = (float)screenWidth / 3;
		transform.localScale = scale;
	}
}
