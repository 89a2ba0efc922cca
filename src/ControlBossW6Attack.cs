/*
 * Slides a wall door between its start position and m_openDeltaPos, as m_opened says, and crushes
 * any player that touches its trigger during a boss fight. ControlBossW6 sets m_opened for each
 * state.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#pragma warning disable CS0618 // Type or member is obsolete

public class ControlBossW6Attack : ControlBase
{
	public GameObject m_visual;
	public bool m_opened;
	float m_openAmount;
	public ControlBossW6.HitPointType m_type; 
	public  Vector3 m_openDeltaPos = Vector3.zero;
	float m_timer;
	Vector3 m_initPos;
	void Start()
	{
		m_initPos = transform.position;
		// The door starts in the position m_opened gives it, so it does not animate on the first
		// frame.
		m_openAmount = m_opened ? 1.0f : 0.0f;
		m_timer = m_opened ? 2.0f : 0.0f;
	}

	void OnTriggerEnter(Collider other)
	{

		if (m_world.m_inBossFight)
		{
			Console.Log("ATTACK ON TRIGGER ENTER: " + gameObject.name);

			ControlPlayer control = other.GetComponent<ControlPlayer>();
			if (control)
			{
				control.Die(DieMode.SqueezeTile);
			}

		}
	}

	void FixedUpdate()
	{
	  	NGUITools.SetActive(m_visual, m_world.m_inBossFight);


		float dt = Time.fixedDeltaTime;
		if(m_opened)
		{
			// While the door is open, the close delay is held at 2 s. Once it is closed, the door
			// waits two seconds, then takes one second to reach m_initPos.
			m_timer = 2.0f;
			m_openAmount += dt;

			if(m_openAmount > 1.0f)
			{
				m_openAmount = 1.0f;
			}
		}
		else
		{
			m_timer -= dt;
			if(m_timer <= 0.0f)
			{
				m_timer = 0;
				m_openAmount -= dt;
				if(m_openAmount < 0.0f)
				{
					m_openAmount = 0.0f;
				}
			}
		}

		// The square root moves the door fast at first. An open amount of 0.25 is already halfway.
		transform.position = Vector3.Lerp(m_initPos, m_initPos + m_openDeltaPos, Mathf.Pow(m_openAmount, 0.5f));
	}
};
