/*
 * Pans and zooms the main camera from touch input, with mouse handling written in the same style.
 * Update drives TouchMovement, which sets a pan vector and a field-of-view change; both are
 * applied every frame. FixedUpdate shrinks them by a quarter each physics step, so the motion
 * coasts to a stop after the fingers lift. The field of view is kept between 1 and 20.
 */
using UnityEngine;

public class ControlMap : MonoBehaviour
{
	private float m_defaultFOV;
	
	//////////////////////////////////////////////////////////////////////////////
	
	private bool m_isDragging = false;
	private bool m_isZoomming = false;
	private Vector2 m_lastMovePos;
	private float m_lastMoveDist = 0.0f;
	
	private float m_zoomAmount = 0.0f;
	
	public Vector2 m_panScale = new Vector2(0.125f, 0.125f);
	public float m_zoomScale = 0.0075f;
	
	private Vector3 m_panAmount = Vector3.zero;
	
	//////////////////////////////////////////////////////////////////////////////

	void Start()
	{
		m_defaultFOV = Camera.main.fieldOfView;
	}
	
	void Update()
	{
		TouchMovement();
	}
	
	void MouseMovement()
	{
		if (Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			Camera.main.fieldOfView -= 1;
			if (Camera.main.fieldOfView < 1)
				Camera.main.fieldOfView = 1;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			Camera.main.fieldOfView += 1;
			if (Camera.main.fieldOfView > 20)
				Camera.main.fieldOfView = 20;
		}
		
		if (Input.GetMouseButton(0))
		{
			// The first held frame only records the position, so pressing does not jump the
			// camera.
			if (m_isDragging)
			{
				float aspect = ((float)Screen.width) / Screen.height;
				Vector3 moveAmount = new Vector3((Input.mousePosition.x - m_lastMovePos.x) * m_panScale.x,
			        	    					 (Input.mousePosition.y - m_lastMovePos.y) * m_panScale.y,
			    	                             100);
				moveAmount.x *= Camera.main.fieldOfView;
				moveAmount.y *= Camera.main.fieldOfView;
				Vector3 dragMove = Camera.main.ScreenToViewportPoint(moveAmount);
				m_panAmount = new Vector3(-dragMove.x * aspect, -dragMove.y, 0) * 10.0f;
			}
			m_lastMovePos = Input.mousePosition;
			m_isDragging = true;
		}
		else
		{
			m_isDragging = false;
		}
		
		Camera.main.transform.Translate(m_panAmount, Space.Self);								
	}
	
	//////////////////////////////////////////////////////////////////////////////

	void FixedUpdate()
	{
		// Multiplying by 0.75 each step gives a decay: a pan of 1 falls to about 0.42 after three
		// steps.
		m_panAmount = 0.75f * m_panAmount;
		m_zoomAmount = 0.75f * m_zoomAmount;
	}
	
	//////////////////////////////////////////////////////////////////////////////

	void TouchMovement()
	{
		if (Input.touches.Length > 0)
		{
			bool atSameDir = true;
			// Neighbouring touches whose normalized deltas have a dot product below 0.5, more than
			// 60 degrees apart, count as a pinch. A touch that has not moved has a zero delta and
			// a dot of 0, so it also counts as a pinch. A single touch always pans.
			for (int i = 1; i < Input.touches.Length; i++)
			{
				if (Vector2.Dot(Input.touches[i - 1].deltaPosition.normalized, Input.touches[i].deltaPosition.normalized) < 0.5f)
				{
					atSameDir = false;
					break;
				}
			}
			
			if (atSameDir)
			{
				Vector2 refPos = Input.touches[0].position;
				for (int i = 1; i < Input.touches.Length; i++)
					refPos += Input.touches[i].position;
				refPos /= Input.touches.Length;
				
				if (m_isDragging)
				{
					float aspect = ((float)Screen.width) / Screen.height;
					// The centroid's movement is scaled by m_panScale and the field of view, so
					// panning slows when zoomed in. It is then turned into viewport units and
					// negated so the scene follows the fingers.
					Vector3 moveAmount = new Vector3((refPos.x - m_lastMovePos.x) * m_panScale.x,
													 (refPos.y - m_lastMovePos.y) * m_panScale.y,
				    	          					 100);
					moveAmount.x *= Camera.main.fieldOfView;
					moveAmount.y *= Camera.main.fieldOfView;
					Vector3 dragMove = Camera.main.ScreenToViewportPoint(moveAmount);
					m_panAmount = new Vector3(-dragMove.x * aspect, -dragMove.y, 0) * 10.0f;
				}
				m_lastMovePos = refPos;
				m_isDragging = true;
				m_isZoomming = false;
			}
			else
			{
				Vector2 midPoint = Input.touches[0].position;
				for (int i = 1; i < Input.touches.Length; i++)
					midPoint += Input.touches[i].position;
				midPoint /= Input.touches.Length;
				
				// The spread is the distance from the midpoint to the farthest touch.
				float maxDist = 0.0f;
				for (int i = 0; i < Input.touches.Length; i++)
					maxDist = Mathf.Max(maxDist, Vector2.Distance(midPoint, Input.touches[i].position));
				
				if (m_isZoomming)
				{
					// A growing spread shrinks the field of view: last spread 100, now 120, scale
					// 0.0075 and FOV 10 give (100 - 120) * 0.0075 * 10 = -1.5.
					m_zoomAmount = (m_lastMoveDist - maxDist) * m_zoomScale * Camera.main.fieldOfView;
				}
				
				m_lastMoveDist = maxDist;
				m_isDragging = false;
				m_isZoomming = true;
			}
		}
		else
		{
			m_isDragging = false;
			m_isZoomming = false;
		}
		
		Camera.main.transform.Translate(m_panAmount, Space.Self);
		Camera.main.fieldOfView += m_zoomAmount;
		
		if (Camera.main.fieldOfView < 1)
			Camera.main.fieldOfView = 1;
		else if (Camera.main.fieldOfView > 20)
			Camera.main.fieldOfView = 20;
	}
}
