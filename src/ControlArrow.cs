/*
 * Arrow projectile with two modes: a normal arrow uses physics collisions and dies on its first
 * contact, while a super arrow turns its collider off and does its own checks each physics step.
 * Launch sets a horizontal velocity and an upward push, and leaves the launch sound to the next
 * Update or the first collision. Die either hands the object to an AnimDeath component or destroys
 * it.
 */
using System;
using UnityEngine;

public class ControlArrow : ControlProjectile
{
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;

	public bool m_isSuper;

	public Transform m_arrowTip;

	private bool m_wrappedAround;

	private Vector3 m_lastPos;

	private bool m_playLaunchSound;

	public new void Start()
	{
		base.Start();
		if (m_isSuper)
		{
			// With the capsule off, super arrows find their hits through the overlap tests in
			// FixedUpdate instead of physics contacts.
			base.GetComponent<CapsuleCollider>().enabled = false;
		}
	}

	public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
	{
		base.Launch(dirH, dirV, owner, world, initVel);
		bool inWater = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(base.transform.position);
		base.rigidbody.velocity = new Vector3(initVel.x, 0.0f, 0.0f);
		// Example: the push is 750 in air and 375 when the launch point is in water.
		float force = (750.0f * ((!inWater) ? 1.0f : 0.5f));
		base.rigidbody.AddForce(base.transform.up * force);
		m_playLaunchSound = true;
	}

	private void Update()
	{
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, base.transform.position);
		}
	}

	private new void FixedUpdate()
	{
		if (m_isSuper)
		{
			bool wrapped = false;
			Vector3 position = base.transform.position;
			// Wrapping example: x = -4.2 becomes 3.8. m_lastPos moves by the same 8 so it stays
			// level with the new position.
			if (base.transform.position.x < -4f)
			{
				m_lastPos.x += 8f;
				base.transform.position = base.transform.position + new Vector3(8f, 0f, 0f);
				wrapped = true;
			}
			else if (base.transform.position.x > 4f)
			{
				m_lastPos.x -= 8f;
				base.transform.position = base.transform.position - new Vector3(8f, 0f, 0f);
				wrapped = true;
			}
			// Once set, this flag never resets. From then on the arrow may also hit its own owner.
			if (wrapped && !m_wrappedAround)
			{
				m_wrappedAround = true;
			}
			bool shouldDie = false;
			int layerMask = 15238913;
			Vector3 tipPos = base.transform.position;
			if (m_arrowTip != null)
			{
				tipPos = m_arrowTip.position;
			}
			Collider[] cols = Physics.OverlapSphere(tipPos, 0.25f, layerMask);
			for (int index = 0; index < cols.Length; index++)
			{
				ControlStone controlStone = cols[index].GetComponent<ControlStone>();
				if (controlStone != null && controlStone.m_tile != null && controlStone.m_tile.CanDie())
				{
					// DoHit is called until it returns false, so a destructible tile takes every
					// hit it can in one step.
					while (controlStone.m_tile.DoHit())
					{
					}
				}
				else
				{
					ControlBase controlBase = cols[index].gameObject.GetComponent<ControlBase>();
					if (controlBase != null && (m_wrappedAround || (!m_wrappedAround && controlBase != m_owner)) && controlBase != this)
					{
						// Bosses and players stop the arrow. Other actors are killed and the arrow
						// flies on.
						if (controlBase is ControlBoss || controlBase is ControlPlayer)
						{
							shouldDie = true;
						}
						if (controlBase.Die(DieMode.Arrow) > 0)
						{
							SoundMan.Play(m_sndHitEnemy, base.transform.position);
						}
					}
				}
			}
			// Samples the cell one unit ahead in m_dirH. Temp tiles are ignored, and crystal tiles
			// play the wall sound without stopping the arrow.
			GridTile tile = m_world.GetTile(new GridPos(base.transform.position + new Vector3(m_dirH, 0f, 0f)));
			if (tile != null && tile is GridTileTemp == false)
			{
				SoundMan.Play(m_sndHitWall, base.transform.position);
				if ((tile is GridTileCrystal) == false)
				{
					shouldDie = true;
				}
			}
			if (shouldDie)
			{
				Die (DieMode.Alone);
			}
		}
		else
		{
			base.FixedUpdate();
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		// A disabled arrow has already died, so further contacts are ignored.
		if (!base.enabled)
		{
			return;
		}
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, base.transform.position);
		}
		ControlStone cs = collision.collider.GetComponent<ControlStone>();
		if (cs != null && cs.m_tile != null && cs.m_tile.CanDie())
		{
			if (!cs.m_tile.DoHit())
			{
				SoundMan.Play(m_sndHitWall, base.transform.position);
			}
		}
		else
		{
			ControlBase cb = collision.collider.GetComponent<ControlBase>();
			if (cb != null)
			{
				cb.Die(DieMode.Arrow);
				SoundMan.Play(m_sndHitEnemy, base.transform.position);
			}
			else
			{
				SoundMan.Play(m_sndHitWall, base.transform.position);
			}
		}
		Die (DieMode.Alone);
	}

	public override int Die(DieMode mode)
	{
		if (m_isSuper)
		{
			// Max only ever raises the current rumble.
			m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
		}
		AnimDeath component = base.gameObject.GetComponent<AnimDeath>();
		if (component != null)
		{
			base.enabled = false;
			component.enabled = true;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		return 1;
	}
}
