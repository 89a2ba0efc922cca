/*
 * Animates a shine sprite around its starting local transform. Each instance picks a random time
 * offset and speed so copies drift out of step, then Update derives spin, pulsing scale, circular
 * drift and a fading tint alpha from that single time value.
 */
using UnityEngine;

/// <summary>
/// Control class for the Shine special effect.
/// </summary>
public class ControlShine : MonoBehaviour
{
    private Vector3 m_originalScale;
    private Vector3 m_originalPos;
    private float m_timeRandAdd;
    private float m_timeRandMul;
    public float m_fxRadius = 0.1f;
    public float m_fxSpeed = 1.0f;
    public float m_fxScaleAmplitude = 0.1f;

    void Start()
    {
        m_timeRandAdd = UnityEngine.Random.Range(0.0f, 10000.0f);
        m_timeRandMul = UnityEngine.Random.Range(0.8f, 1.2f);
        m_originalScale = transform.localScale;
        m_originalPos = transform.localPosition;
    }

    void Update()
    {
        float time = m_timeRandAdd + Time.time * m_timeRandMul * m_fxSpeed;
        transform.localRotation = Quaternion.AngleAxis(time * 360.0f * 0.05f, Vector3.forward);
        // With the default amplitude 0.1 the factor swings between 0.85 and 1.05 of the original
        // scale, four times per time unit.
        transform.localScale = m_originalScale * (1.0f - m_fxScaleAmplitude * 0.5f + m_fxScaleAmplitude * Mathf.Sin(time * Mathf.PI * 8.0f));
        transform.localPosition = m_originalPos + new Vector3(m_fxRadius * Mathf.Sin(time * Mathf.PI * 1.0f), m_fxRadius * Mathf.Cos(time * Mathf.PI * 1.0f), 0);
        renderer.material.SetColor("_TintColor", new Color(1f, 1f, 1f, Mathf.Max(0.0f, Mathf.Cos(time * Mathf.PI * 2.0f))));
    }
}
