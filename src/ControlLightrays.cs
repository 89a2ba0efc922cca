/*
 * Sways an object around its starting pose using three independent sine waves: z rotation, x/y
 * scale and x position. Each wave's phase is (Time.time + offset) * multiplier * π, so a
 * multiplier of 1 repeats every 2 seconds and 0.5 repeats every 4.
 */
using UnityEngine;

public class ControlLightrays : MonoBehaviour
{
	public float m_posAmount = 1.0f;
	public float m_posTimeMul = 1.0f;
	
	public float m_scaleAmount = 1.0f;
	public float m_scaleTimeMul = 1.0f;
	
	public float m_rotAngle = 1.0f;
	public float m_rotTimeMul = 1.0f;
	
	//////////////////////////////////////////////////////////////////////////////
	
	private Quaternion m_originalRot;
	private Vector3 m_originalScale;
	private Vector3 m_originalPos;
	
	public float m_posTimeAdd;
	public float m_scaleTimeAdd;
	public float m_rotTimeAdd;
	
	//////////////////////////////////////////////////////////////////////////////
	
	void Start()
	{
		// The pose captured here is the base that every Update offsets from, so other changes to
		// the local transform are overwritten each frame.
		m_originalRot = transform.localRotation;
		m_originalScale = transform.localScale;
		m_originalPos = transform.localPosition;
	}
	
	void Update()
	{
		// Rot
		float tmpAngle = (Time.time + m_rotTimeAdd) * m_rotTimeMul;
		transform.localRotation = m_originalRot * Quaternion.Euler(0, 0, m_rotAngle * Mathf.Sin(tmpAngle * Mathf.PI));
		
		// Scale
		float tmpScale = (Time.time + m_scaleTimeAdd) * m_scaleTimeMul;
		float tmpScaleOffset = m_scaleAmount * Mathf.Sin(tmpScale * Mathf.PI);
		// A scale offset of 0.2 swings x and y between 0.8 and 1.2 times the original; z is left
		// untouched.
		transform.localScale = new Vector3(m_originalScale.x * (1.0f + tmpScaleOffset), m_originalScale.y * (1.0f + tmpScaleOffset), m_originalScale.z);
		
		// Position
		float tmpPos = (Time.time + m_posTimeAdd) * m_posTimeMul;
		float tmpPosOffset = m_posAmount * Mathf.Sin(tmpPos * Mathf.PI);
		transform.localPosition = new Vector3(m_originalPos.x + tmpPosOffset, m_originalPos.y, m_originalPos.z);
	}
}
