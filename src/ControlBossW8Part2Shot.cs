/*
 * Boss projectile that is pushed along its own up axis, kills a player it overlaps, and on any
 * collision damages what it struck and destroys itself. Its launch sound is delayed to the first
 * Update or collision.
 */
using UnityEngine;

class ControlBossW8Part2Shot : ControlProjectile
{
	public Transform m_hitFX;

	public float m_force = 50f;

	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	private bool m_playLaunchSound;
	
	public void Start()
	{
		base.Start();

		// lifetime of the shot
		m_lifeTime = 6f;
	}

	// called by gridworld or someone else with custom parameters
	public override void Launch( int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
	{
		// Keeps only the x part of the start velocity, then pushes along the rotation set at spawn
		// with m_force.
		base.Launch(dirH, dirV, owner, world, initVel);
				
				// new physics
		rigidbody.velocity = new Vector3( initVel.x, 0f, 0f);
		
		rigidbody.AddForce( transform.up * m_force);
		
		m_playLaunchSound = true;
	}
	
	void Update()
	{
		// update sound?
		
		if( m_playLaunchSound)
		{
			m_playLaunchSound = false;
			
			SoundMan.Play( m_sndLaunch, transform.position);
		}
		
		// Checks each frame for a player within 0.075 and kills them, separately from physical
		// collisions.
		Collider[] colliders = Physics.OverlapSphere(gameObject.transform.position, 0.075f, 1024);
		for (int i = 0; i < colliders.Length; i++)
		{
			ControlPlayer p = colliders[i].gameObject.GetComponent<ControlPlayer>();
			if (p != null)
			{
				SoundMan.Play(m_sound.m_beat, gameObject.transform.position);
				p.Die(DieMode.Shot);
			}
		}
		
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (!enabled)
		{
			return;
		}
		
		
		if( m_playLaunchSound)
		{
			m_playLaunchSound = false;			
			SoundMan.Play( m_sndLaunch, transform.position);
		}


		

		// see something that we can hit?
		ControlStone r = collision.collider.GetComponent<ControlStone>();
		// A stone hit counts only if its tile can die; the wall sound plays when DoHit returns
		// false.
		if (r != null && r.m_tile != null && r.m_tile.CanDie())
		{
			if (!r.m_tile.DoHit())
			{
				SoundMan.Play(m_sndHitWall, transform.position);
			}
		}
		else
		{
			// character or hittable object ?
			ControlBase c = collision.collider.GetComponent<ControlBase>();
			if( c != null)
			{
				c.Die( DieMode.Shot);				
				SoundMan.Play(m_sndHitEnemy, transform.position);

			}
			else
			{
				// hit anything (wall, object, static...)
				
				
				
				SoundMan.Play(m_sndHitWall, transform.position);
			}
		}

		// Every collision ends the shot, whatever it struck.
		Die( DieMode.Alone);

	}

	public override int Die(DieMode mode)
	{
		// Unity destroys the object at the end of the frame, so the hit effect below can still use
		// its position; the effect is removed after 3 s.
		Destroy(gameObject);


		if (m_hitFX != null)
		{
			Transform par = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
			Destroy(par.gameObject, 3);
		}
		
		return 1;
	}
};
