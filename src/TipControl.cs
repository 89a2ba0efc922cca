/*
 * Base behaviour for short-lived tips. Start resets the position tween and schedules destruction
 * after 2 seconds, while LateUpdate fades the panel out. Subclasses add their own content setters.
 */
using UnityEngine;

public class TipControl : MonoBehaviour
{
    public TweenPosition tp;
    public UIPanel uiPanel;
    public float speed = 0.01f;
    float tempAlpha = 1;

    public void Start()
    {
        tp.Reset();
        Invoke("Ruin", 2f);
    }

    void LateUpdate()
    {
        // The fade is per frame, not per second. At 0.01 the panel reaches zero alpha after 100
        // frames, and clamping keeps it from going negative.
        tempAlpha -= speed;
        if (tempAlpha < 0)
        {
            tempAlpha = 0;
        }

        uiPanel.alpha = tempAlpha;
    }

    void Ruin()
    {
        Destroy(gameObject);
    }
}
