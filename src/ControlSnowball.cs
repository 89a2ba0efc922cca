using UnityEngine;

/// <summary>
/// Control class for the snowball projectile.
/// </summary>
public class ControlSnowball : ControlProjectile
{
	/// <summary>
	/// Gets or sets the transform of burst fx.
	/// </summary>
	/// <value>The burst fx.</value>
	public Transform m_hitFX;
	
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	public AudioClip m_sndFreeze;

    public ControlSnowball()
    {
    }
	
	/// <summary>
	/// Init this instance. Don't overwrite this method.
	/// </summary>
	public void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// The launch sound waits for the first Update or collision, whichever comes first, and plays
	/// once.
	/// </summary>
	bool m_playLaunchSound;
	
	/// <summary>
	/// Launch the specified dirH, dirV, owner and world.
	/// </summary>
	/// <param name="dirH">Dir h.</param>
	/// <param name="dirV">Dir v.</param>
	/// <param name="owner">Owner.</param>
	/// <param name="world">World.</param>
	/// Base values: dirH: direction, -1 left, 1 right. dirV: direction, -1 up, 1 down. owner: to avoid hit self. world: common.
	public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
	{
		base.Launch(dirH, dirV, owner, world, initVel);
		
		bool isUnderwater = m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position);
		
		// Only the horizontal part of initVel is kept. Lift comes from a force of 500 along
		// transform.up, halved to 250 under water.
		rigidbody.velocity = new Vector3(initVel.x, 0, 0);
		rigidbody.AddForce(transform.up * (500 * (isUnderwater ? 0.5f : 1.0f)));
		
		m_playLaunchSound = true;
	}
	
	void Update()
	{
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
	}
	
    void OnCollisionEnter(Collision collision)
    {
        if (!enabled) return;
		
		
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
		
        // get collided control
        ControlStone cs = collision.collider.GetComponent<ControlStone>();

        // A stone whose tile can die takes the hit through its tile, and the wall sound plays if
        // DoHit returns false. Any other stone falls through to the ControlBase branch, where its
        // Die ignores snowball modes.
        if (cs != null && cs.m_tile != null && cs.m_tile.CanDie()) 
		{
            if (!cs.m_tile.DoHit()) 
			{
				SoundMan.Play(m_sndHitWall, transform.position);
			}
        }
        else
        {
            ControlBase cb = collision.collider.GetComponent<ControlBase>();
            
            if (cb)
            {
                if (!cb.IsFrozen()) 
				{
                    // The mode records whether the player threw it. Checking IsFrozen afterwards
                    // picks the freeze sound or the plain hit sound.
                    cb.Die((this.m_owner is ControlPlayer) ? DieMode.FrozenPlayer : DieMode.Frozen);
				
					if (cb.IsFrozen())
						SoundMan.Play(m_sndFreeze, transform.position);
					else
						SoundMan.Play(m_sndHitEnemy, transform.position);
                }
				else
					SoundMan.Play(m_sndHitEnemy, transform.position);
            }
            else 
			{
				SoundMan.Play(m_sndHitWall, transform.position);
			}
        }
        
        // destroy self.
        Die(DieMode.Alone);
    }
	
	/// <summary>
	/// Dies specified by mode. Be sure to call this method when the entity will die.
	/// </summary>
	/// <param name="mode">Mode see see DieMode.</param>
	/// see DieMode
	/// return 1 if alive.
	public override int Die(DieMode mode)
	{
		// Destroy takes effect at the end of the frame, so transform.position still holds for the
		// hit effect. Always returns 1.
		Destroy(gameObject);
		
		if (m_hitFX != null) {
			Transform t = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
			Destroy(t.gameObject, 3.0f);
		}
		
		return 1;
	}
}
