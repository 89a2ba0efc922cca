/*
 * Mucus projectile that acts on the first thing it hits and then destroys itself, spawning its hit
 * effect for 3 seconds. Launch keeps only the horizontal part of the initial velocity and pushes
 * along the local up axis by 500, or 250 when in water. The launch sound is deferred to the next
 * Update or the collision, whichever comes first, and plays once.
 */
using UnityEngine;

public class ControlMucus : ControlProjectile
{
	public Transform m_hitFX;
	
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	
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
		
		rigidbody.velocity = new Vector3(initVel.x, 0, 0);
		rigidbody.AddForce(transform.up * (500 * (inWater ? 0.5f : 1.0f)));
		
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
		if (ctrlStone != null && ctrlStone.m_tile != null && ctrlStone.m_tile.CanDie())
		{
			// Breakable ice tiles are not hit and make no sound. For other breakable stones, the
			// wall sound plays only when DoHit returns false.
			if (!(ctrlStone.m_tile is GridTileIce) && !ctrlStone.m_tile.DoHit())
				SoundMan.Play(m_sndHitWall, transform.position);			
		}
		else
		{
			ControlBase ctrlBase = collision.collider.GetComponent<ControlBase>();
			// Any other body, frozen or not, is killed with DieMode.Shot.
			if (ctrlBase)
			{
				ctrlBase.Die(DieMode.Shot);
				SoundMan.Play(m_sndHitEnemy, transform.position);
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
		Destroy(gameObject);
		
		if (m_hitFX != null)
		{
			Transform trans = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
			Destroy(trans.gameObject, 3);
		}
		
		return 1;
	}
}
