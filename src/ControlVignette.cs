/*
 * Plays scale-and-alpha vignette animations picked by index, driving this object's renderer from
 * two curves each frame. PlayVignette selects an animation and resets its clock; LateUpdate
 * advances the clock, maps progress onto curve time and hides the renderer once no animation is
 * active. Playing index 0 also charges and reports one use of the current gadget shortly after.
 */
using UnityEngine;

[System.Serializable]
public class VignetteAnim
{
    public AnimationCurve m_scale;
    public AnimationCurve m_alpha;

    /// <summary>
    /// Returns the later final key time of the two curves, so normalized progress spans both; each
    /// curve needs at least one key.
    /// </summary>
    public float GetMaxTime()
    {
        return Mathf.Max(m_scale[m_scale.length - 1].time, m_alpha[m_alpha.length - 1].time);
    }
}

public class ControlVignette : ControlBase
{
    public VignetteAnim[] m_animations;
    public GameObject m_vignetteFix;

    public float m_animDuration = 3.0f;
    /// <summary>
    /// -1 means no animation is playing.
    /// </summary>
    private int m_animIndex = -1;
    private float m_animTime;
    /// <summary>
    /// An ending vignette never times out and keeps running past m_animDuration.
    /// </summary>
    private bool m_ending;
    private void ShowCostTip() 
    {
        if (!g_AllLevels.GetSelLevel().IsExclusiveLevel())
        {
            UIStoreManager.instance.AddSuitCount(g_Globals.m_gadget, -1);
            ExternalSDKTools.getInstance().ZhiyishuRecord(
                "item",
                g_Globals.m_gadget + "Cost",
                (g_AllLevels.GetSelLevelIndex() + 1) + string.Empty,
                g_SaveData.m_curPlayer.GetSuitType((int)g_Globals.m_gadget) == SuitType.Super ? 1 : 0,
                1
                );
        }
        // The tip shows even on exclusive levels, where no count is deducted.
        TipsPanelUI.instance.ShowTip(TipType.tipCost, 0 );
    }

    public void PlayVignette(int index, bool ending)
    {
        m_animIndex = index;
        m_animTime = 0;
        if (index == 0)
        {
            // Invoke calls by method name after 0.3 seconds, so the string must match ShowCostTip
            // exactly.
            Invoke("ShowCostTip", 0.3f);
        }
        m_vignetteFix.renderer.enabled = false;
        m_ending = ending;
    }

	private void LateUpdate()
	{
        float d = Time.deltaTime;

        if (m_animIndex >= 0)
        {
            m_animTime += d;
            if (m_animTime > m_animDuration && !m_ending)
            {
                m_animIndex = -1;
            }
            else
            {
                // Curve time is progress times the longest key time: at 1.5 s of a 3 s duration
                // with a last key at 2, both curves are sampled at 1.0.
                this.renderer.enabled = true;
                if (m_ending)
                {
                    // Checks the scale left from the previous frame, since the new scale is set
                    // below; once both axes are at or under 1.6 the fix overlay is shown.
                    if (this.transform.localScale.x <= 1.6f)
                    {
                        if (this.transform.localScale.y <= 1.6f)
                        {
                            m_vignetteFix.renderer.enabled = true;
                        }
                    }
                }
                // set scale
                this.transform.localScale = Vector3.one * m_animations[m_animIndex].m_scale.Evaluate(
                    (m_animTime / m_animDuration) * m_animations[m_animIndex].GetMaxTime()
                    );

                // set alpha
                this.renderer.material.color = new Color(
                    1, 1, 1,
                    m_animations[m_animIndex].m_alpha.Evaluate(
                        (m_animTime / m_animDuration) * m_animations[m_animIndex].GetMaxTime()
                        )
                    );                
            }
        }
		// Also covers the frame on which a non-ending animation just timed out.
		if (m_animIndex < 0)
		{
            this.renderer.enabled = false;
		}
	}
}
