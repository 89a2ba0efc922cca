/*
 * Lantern projectile that acts on the first thing it hits and then disappears with a hit effect.
 * Launch keeps only the horizontal part of the initial velocity and pushes along the local up axis
 * by 500. The launch sound is deferred to the next Update or the collision, whichever comes first,
 * and plays once.
 */
using UnityEngine;

public class ControlLantern : ControlProjectile
{
	public Transform m_hitFX;
	
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	public AudioClip m_sndCapture;
	
	bool m_playLaunchSound = false;
	
	//////////////////////////////////////////////////////////////////////////////
	
	public void Start()
	{
		base.Start();
	}

	//////////////////////////////////////////////////////////////////////////////

	public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
	{
		base.Launch(dirH, dirV, owner, world, initVel);
		
		bool inWater;
		if (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position))
			inWater = true;
		else
			inWater = false;
		
		GetComponent<Rigidbody>().velocity = new Vector3(initVel.x, 0, 0);
		GetComponent<Rigidbody>().AddForce(transform.up * 500);
		
		m_playLaunchSound = true;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	void Update()
	{
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	void OnCollisionEnter(Collision collision)
	{
		if (!enabled)
			return;
		
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
		
		ControlStone ctrlStone = collision.collider.GetComponent<ControlStone>();
		// A breakable stone takes a single hit; the wall sound plays only when DoHit returns
		// false.
		if (ctrlStone != null && ctrlStone.m_tile != null && ctrlStone.m_tile.CanDie())
		{
			if (!ctrlStone.m_tile.DoHit())
				SoundMan.Play(m_sndHitWall, transform.position);			
		}
		else
		{
			ControlBase ctrlBase = collision.collider.GetComponent<ControlBase>();
			if (ctrlBase != null)
			{
				// Frozen bodies are left alone and only make the hit sound. Other bodies get
				// DieMode.Latern, and one that is then in a bubble plays the capture sound
				// instead.
				if (!ctrlBase.IsFrozen())
				{	
					ctrlBase.Die(DieMode.Latern);
					
					if (ctrlBase.InBubble())
						SoundMan.Play(m_sndCapture, transform.position);
					else
						SoundMan.Play(m_sndHitEnemy, transform.position);
				}
				else
				{
					SoundMan.Play(m_sndHitEnemy, transform.position);
				}
			}
			else
			{
				SoundMan.Play(m_sndHitWall, transform.position);
			}
		}
		
		Die(DieMode.Alone);
	}

	//////////////////////////////////////////////////////////////////////////////

	public override int Die(DieMode mode)
	{
		// Destroy takes effect at the end of the frame, so transform.position is still valid for
		// the effect spawned below, which lasts 3 seconds.
		Destroy(gameObject);
		
		if (m_hitFX != null)
		{
			Transform trans = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
			Destroy(trans.gameObject, 3);
		}
		
		return 1;
	}
}
