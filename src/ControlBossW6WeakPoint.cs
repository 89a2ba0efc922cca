/*
 * Handles one weak point of the boss. Colour buttons pass presses to Activate on the parent
 * ControlBossW6. A HeadHit piece, two levels below the boss, decides whether a touching player is
 * crushed or bounces off and damages the boss. While the boss turns a button off, it sinks by
 * m_openDeltaPos and stays down, and a press plays a down-and-up animation.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

#pragma warning disable CS0618 // Type or member is obsolete

public class ControlBossW6WeakPoint : ControlBase
{
	public Transform m_visual;

	public ControlBossW6.HitPointType m_type;

	public Vector3 m_openDeltaPos = Vector3.zero;
	float m_pressAmount;
	float m_dir = 1.0f;
	bool m_isEnabled = true;
	
	Vector3 m_initPos;
	bool m_pressAnim;
	bool m_hasInitPos;
	void Start()
	{
		// Records the rest position of the visual. Without a visual, FixedUpdate keeps trying to
		// record it.
		if (m_visual != null)
		{
    		m_initPos = m_visual.transform.position;
			m_hasInitPos = true;
		}
		else
		{
			m_hasInitPos = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
        if (!m_isEnabled)
            return;

		Console.Log("WEAK POINT ON TRIGGER ENTER: " + m_type);
		if (m_type == ControlBossW6.HitPointType.HeadHit)
		{
			ControlBossW6 bossControl = transform.parent.parent.GetComponent<ControlBossW6>();
			// Contact with the head is ignored unless the head is open and the boss is not
			// invulnerable.
			if (bossControl == null || bossControl.m_bossState != ControlBossW6.BossState.ShowHead
				|| bossControl.m_bossInvulnerableTime > 0.0f)
			{
				return;
			}
			
			ControlPlayer control = other.GetComponent<ControlPlayer>();
			if (control != null)
			{
				// Compares the player's height plus one second of vertical velocity with this
				// point. With the point at y 3, a player at y 4 falling at -2 gives 2, so it
				// bounces up and the boss takes a hit. A player standing at y 4 gives 4, so the
				// player dies.
				if (control.transform.position.y + control.rigidbody.velocity.y > transform.position.y)
				{
					control.Die(DieMode.SmashCharacter);
				}
				else
				{
					control.rigidbody.AddRelativeForce(new Vector3(0, 2400, 0));
					Die(DieMode.SmashCharacter);
				}
			}
			return;
		}

		// Each press reaches Activate, but the press animation runs even when the boss rejects it.
		if (transform.parent.GetComponent<ControlBossW6>().Activate(m_type) > 0)
		{
			//Play animation
			if (m_visual && m_visual.animation)
			{
				m_visual.animation.Play("Activate");
			}
		}
		m_pressAnim = true;
	}
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		if(!m_hasInitPos && m_visual != null)
		{
			m_initPos = m_visual.transform.position;
			m_hasInitPos = true;
		}


		if(m_pressAnim)
		{
			m_pressAmount += dt * m_dir;

			// At full depth the direction reverses, unless the button has been turned off. In that
			// case it stays down.
			if(m_pressAmount >= 1.0f)
			{
				m_dir = -1.0f;
				if(!m_isEnabled)
					m_pressAnim = false;
			}

			if(m_pressAmount <= 0.0f)
			{
				m_dir = 1.0f;
				m_pressAnim = false;
				m_pressAmount = 0.0f;
			}
			// The 0.25 power makes the button reach most of its depth early. A press amount of
			// 0.0625 is already halfway.
			m_visual.transform.position = Vector3.Lerp(m_initPos, m_initPos + m_openDeltaPos, Mathf.Pow(m_pressAmount, 0.25f));
		}
		else if(!m_isEnabled)
		{
			// A turned-off button sinks over one second and stays down.
			m_pressAmount += dt;
			if(m_pressAmount >= 1.0f)
			{
				m_pressAmount = 1.0f;
			}

			m_visual.transform.position = Vector3.Lerp(m_initPos, m_initPos + m_openDeltaPos, Mathf.Pow(m_pressAmount, 0.25f));
		}
	}

    public void Enabled(bool option)
    {
        m_isEnabled = option;

        // Turning a button on starts it fully down and animates it back up. Turning it off resets
        // the amount to 0, so it sinks from the top.
        if (option)
        {
            m_pressAmount = 1.0f;
            m_pressAnim = true;
        }
        else
        {
			m_pressAmount = 0.0f;
        }
    }     

	/// <summary>
	/// A Head piece passes the hit to the parent boss and a HeadHit piece to the grandparent.
	/// Colour buttons return 0.
	/// </summary>
	public override int Die (DieMode mode)
	{
		Console.Log("WEAK POINT DIE: " + m_type);
		if (m_type == ControlBossW6.HitPointType.Head)
		{
			return transform.parent.GetComponent<ControlBossW6>().Die(mode);
		}
		else if (m_type == ControlBossW6.HitPointType.HeadHit)
		{
			return transform.parent.parent.GetComponent<ControlBossW6>().Die(mode);
		}

		return 0;
	}

};
