/*
 * Rewrites the store header from save data on every LateUpdate: lives, tokens, next-life timer,
 * life bar fill and sticker packs to open.
 */
using UnityEngine;

public class StorePanel : MonoBehaviour
{
	/// <summary>
	/// Displayed token count, eased toward the real value so the label counts up or down instead of
	/// jumping; Start seeds it with the real count so the first frame doesn't animate from zero.
	/// </summary>
	private float m_tokensCounterValue;
	
	public Transform m_lifesCounter;
	public Transform m_tokensCounter;
	public Transform m_lifeTimer;
	public Transform m_lifeBarFull;
	public Transform m_lifeBarFill;

    public UILabel m_stickersCounter;
	
	
	void Start()
	{
		m_tokensCounterValue = g_SaveData.m_curPlayer.GetTokens();
	}
	
	
	void LateUpdate()
	{
		UpdateLifesPanel();
	}
	
	private void UpdateLifesPanel()
	{
		int tokens = g_SaveData.m_curPlayer.GetTokens();

		m_lifesCounter.GetComponent<UILabel>().text = g_SaveData.m_game.GetLives().ToString();
		
		// Easing runs only while the truncated display differs from the real count; once both
		// match as integers, no further interpolation happens.
		if ((int)m_tokensCounterValue != tokens)
		{
			m_tokensCounterValue = g_Misc.InterpolPoints(m_tokensCounterValue, tokens, 8.0f, SaveGame.m_realtimeDeltatime, 1.0f);
		}
		
		m_tokensCounter.GetComponent<UILabel>().text = ((int)m_tokensCounterValue).ToString();
		
		bool isFull = g_SaveData.m_game.GetLives() == g_Globals.MaxLives();
		
		NGUITools.SetActive(m_lifeTimer.gameObject, !isFull);
		NGUITools.SetActive(m_lifeBarFull.gameObject, isFull);
		
		int nextLifeMinutes, nextLifeSeconds;
		// The timer label is rewritten only when lives aren't full and GetNextLifeTime succeeds;
		// otherwise it keeps its last text while hidden or shown.
		if (!isFull && g_SaveData.m_game.GetNextLifeTime(out nextLifeMinutes, out nextLifeSeconds))
		{
			m_lifeTimer.GetComponent<UILabel>().text = string.Format("{0:D2}:{1:D2}", nextLifeMinutes, nextLifeSeconds);
		}
		
		// The bar covers a 15-minute (900 s) window: 300 s remaining gives fill 1 − 300/900 ≈
		// 0.67, and any wait over 900 s is clamped to an empty bar.
		const float NEXT_LIFE_SECONDS = 15 * 60;
		float nextLifeSecondsLimited = Mathf.Min(g_SaveData.m_game.GetNextLifeTotalSeconds(), NEXT_LIFE_SECONDS);
		
		m_lifeBarFill.GetComponent<UISprite>().fillAmount = 1.0f - nextLifeSecondsLimited / NEXT_LIFE_SECONDS;

        m_stickersCounter.text = g_SaveData.m_curPlayer.GetStickerPacksToOpen().ToString();
	}
}
