/*
 * Grappling hook that the player fires and is then pulled along behind. Launch pushes it along its
 * local up axis, creates a pivot object at the start point and snaps the owner to it. While
 * shooting, FixedUpdate wraps it across the span from -4 to 4, hits what it touches and sums the
 * travelled rope length; a wall, a boss or a player stops it. Then the pivot slides toward the
 * hook at growing speed, carrying the player, until the whole length is covered and Die releases
 * the player and destroys the hook.
 */
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////

public class ControlHook : ControlProjectile
{
	public AudioClip m_sndLaunch;
	
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	
	public Transform m_visualTip;
	public Transform m_visualRope;
	public Transform m_visualRopeAux;
	
	public AudioClip m_sndHookLoop;
	private AudioSource m_srcHookLoop;
	
	public AudioClip m_sndPull;
	private AudioSource m_srcPull;
	
	public ParticleSystem m_trailFX;
	
	
	private Transform m_playerPivot;
	private Vector3 m_startPos;
	private Vector3 m_lastPos;
	private float m_hookTotalDist;
	private float m_hookMoveDist;
	private float m_hookAuxDist;
	private float m_attachSpeed;
	
	private float m_tipRot;
	
	private bool m_shooting = true;
	
	private GridTile m_moveTempTile;
	
	bool m_playLaunchSound = false;
	
	//////////////////////////////////////////////////////////////////////////////

	private bool m_wrappedAround = false;
	
	//////////////////////////////////////////////////////////////////////////////

	public void Start()
	{
		base.Start();
		
		// The loop sound starts at volume zero and keeps running; Update fades it in while
		// shooting and out afterwards. The pull sound is played once, when the hook stops.
		m_srcHookLoop = gameObject.AddComponent<AudioSource>();
		m_srcHookLoop.clip = m_sndHookLoop;
		m_srcHookLoop.loop = true;
		m_srcHookLoop.volume = 0;
		m_srcHookLoop.Play();

		m_srcPull = gameObject.AddComponent<AudioSource>();
		m_srcPull.clip = m_sndPull;
		m_srcPull.loop = false;
		m_srcPull.volume = 1;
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
		rigidbody.AddForce(transform.up * 750);
		
		m_playLaunchSound = true;
		
		
		m_startPos = transform.position;
		m_lastPos = transform.position;
		
		// The pivot is a separate object the player is snapped to; OnDestroy removes it together
		// with the hook.
		m_playerPivot = new GameObject("HookPlayerPivot").transform;
		m_playerPivot.transform.position = transform.position;
		
		m_owner.GetComponent<ControlPlayer>().SnapToObject(m_playerPivot, Vector3.zero, 10.0f);
				
		m_attachSpeed = 0;
		
		m_shooting = true;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	void Update()
	{
		float dt = Time.deltaTime;
		
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
		
		if (m_shooting)
		{
			if (m_visualTip)
				m_visualTip.transform.localRotation = Quaternion.Euler(m_tipRot, 0, 0);
			
			// The tip spins 720 degrees per second, its direction set by m_dirH.
			m_tipRot += dt * 720 * m_dirH;
		}
		
		// Eases the loop volume toward 1 while shooting and toward 0 after, at rate 16.
		m_srcHookLoop.volume = g_Misc.InterpolReal(m_srcHookLoop.volume, m_shooting ? 1 : 0, 16, dt);
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	private void OnDestroy()
	{
		if (m_playerPivot)
		{		
			Object.Destroy(m_playerPivot.gameObject);
			m_playerPivot = null;
		}
		
		// The aux rope is unparented on wrap, so without this it would outlive the hook.
		if (m_visualRopeAux)
		{
			Object.Destroy(m_visualRopeAux.gameObject);
			m_visualRopeAux = null;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	void FixedUpdate()
	{
		bool wrappedAround = false;
		Vector3 oldPos = transform.position;
		
		// Wraps across a span 8 wide. m_lastPos moves by the same 8 so the rope length summed
		// below does not count the jump.
		if (transform.position.x < -4)
		{
			m_lastPos.x += 8;
			transform.position = transform.position + new Vector3(8, 0, 0);
			
			wrappedAround = true;
		}
		else if (transform.position.x > 4)
		{
			m_lastPos.x -= 8;
			transform.position = transform.position - new Vector3(8, 0, 0);
			
			wrappedAround = true;			
		}
		
		// Only the first wrap freezes the aux rope. It takes the current rope length and scale and
		// stays at the pre-wrap position as the segment left on the far side.
		if (wrappedAround && !m_wrappedAround)
		{
			m_wrappedAround = true;
			
			if (m_visualRopeAux && m_visualRope)
			{
				m_hookAuxDist = m_hookTotalDist;
				m_visualRopeAux.transform.localScale = m_visualRope.transform.localScale;
				m_visualRopeAux.transform.parent = null;
				m_visualRopeAux.transform.position = oldPos;
				NGUITools.SetActive(m_visualRopeAux.gameObject, true);
			}
		}
				
		if (m_shooting)
		{
			bool destroyIt = false;
			
			int detectMask = 1 | (1 << 8) | (1 << 9) | (1 << 10) | (1 << 15) | (1 << 19) | (1 << 21) | (1 << 22) | (1 << 23);

			foreach (Collider collider in Physics.OverlapSphere(transform.position, 0.5f, detectMask))
			{
				ControlStone ctrlStone = collider.GetComponent<ControlStone>();
				// A breakable stone within 0.25 plus its hit radius is hit repeatedly until DoHit
				// returns false.
				if (ctrlStone != null && ctrlStone.m_tile != null && ctrlStone.m_tile.CanDie() &&
					Vector3.Distance(transform.position, ctrlStone.transform.position) <= 0.25f + ctrlStone.m_damageHitRadius)
				{
					while (ctrlStone.m_tile.DoHit())
					{}
				}
				else
				{
					ControlBase ctrlBase = collider.gameObject.GetComponent<ControlBase>();
					// The owner can be hit only after the hook has wrapped around and come back at
					// it from the other side.
					if (ctrlBase != null && (m_wrappedAround || (!m_wrappedAround && ctrlBase != m_owner)))
					{
						if (ctrlBase != this)
						{
							if (Vector3.Distance(transform.position, collider.bounds.center) <= 0.25f + ctrlBase.m_damageHitRadius)
							{
								// Bosses and players stop the hook as well as taking a Hook hit;
								// other bodies are struck and the hook flies on.
								if (ctrlBase is ControlBoss || ctrlBase is ControlPlayer)
								{
									destroyIt = true;
								}
								
								if (ctrlBase.Die(DieMode.Hook) > 0)
								{
									SoundMan.Play(m_sndHitEnemy, transform.position);							
								}
							}
						}
					}
				}				
			}
			
			GridTile gridTile = m_world.GetTile(new GridPos(transform.position));
			// Any real tile stops the hook; temporary tiles, such as the one this hook places, do
			// not.
			if (gridTile != null && !(gridTile is GridTileTemp))
			{
				SoundMan.Play(m_sndHitWall, transform.position);
				destroyIt = true;
			}
			
			if (destroyIt)
			{
				m_srcPull.Play();
				
				if (m_trailFX)
				{
					m_trailFX.loop = false;
					m_trailFX.Stop();
				}

				m_shooting = false;
				
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
		
				// A temporary tile is placed in the empty cell one step back from the hook,
				// opposite m_dirH; Die removes it.
				GridPos tempGridPos = new GridPos(transform.position - new Vector3(m_dirH, 0, 0));
				
				if (m_world.GetTile(tempGridPos) == null)
				{
					m_moveTempTile = new GridTileTemp(m_world, tempGridPos, false, this);
					m_world.SetTile(m_moveTempTile, tempGridPos, SetTileFX.None);
				}
			}
			else
			{
				// Rope length grows only while flying; the stopping step adds nothing.
				m_hookTotalDist += Vector3.Distance(m_lastPos, transform.position);
			}			
		}
		else if (m_owner)
		{
			// Pull phase: m_attachSpeed grows by 40 per second, so m_hookMoveDist accelerates.
			// Once it reaches the total length, Die ends the hook.
			if (m_hookMoveDist <= m_hookTotalDist)
			{
				m_hookMoveDist += m_attachSpeed * Time.deltaTime;
				if (m_hookMoveDist >= m_hookTotalDist)
				{
					Die(DieMode.Alone);
					return;
				}
			}
			
			ControlPlayer ctrlPlayer = m_owner.GetComponent<ControlPlayer>();
			// The pivot x is wrapped into [-4, 4). A pivot at 5.5 gives (9.5 % 8) - 4 = -2.5; one
			// at -5 gives -1 % 8 = -1, raised to 7, minus 4 = 3.
			Vector3 origPivot = m_startPos + new Vector3(ctrlPlayer.m_dir * m_hookMoveDist, 0, 0);
			origPivot.x += 4;
			origPivot.x %= 8;
			if (origPivot.x < 0)
				origPivot.x += 8;
			origPivot.x -= 4;

			m_playerPivot.position = origPivot;

			m_attachSpeed += Time.deltaTime * 40;
		}
		
		if (m_visualRope)
		{
			// The visible rope is the remaining length less 0.25, never below 0.1.
			m_visualRope.transform.localScale = new Vector3(Mathf.Max(m_hookTotalDist - m_hookMoveDist - 0.25f, 0.1f),
			                                                m_visualRope.transform.localScale.y,
			                                                m_visualRope.transform.localScale.z);
		}

		if (m_visualRopeAux && m_wrappedAround)
		{
			// The aux segment shrinks by the same pulled distance from the length it had at the
			// wrap.
			m_visualRopeAux.transform.localScale = new Vector3(Mathf.Max(m_hookAuxDist - m_hookMoveDist, 0.1f),
			                                                   m_visualRopeAux.transform.localScale.y,
			                                                   m_visualRopeAux.transform.localScale.z);			
		}
		
		m_lastPos = transform.position;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	private void PlayerReleased(ControlPlayer ctrlPlayer)
	{
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	public override int Die(DieMode mode)
	{
		// With no owner, Die has already run or the owner is gone, so it returns 0 and does
		// nothing.
		if (!m_owner)
			return 0;
		
		m_srcPull.Stop();
		
		ControlPlayer ctrlPlayer = m_owner.GetComponent<ControlPlayer>();
		m_owner = null; // Must set this NULL before calling Release() on player!
		ctrlPlayer.ReleaseFromObject(Vector3.zero);
		
		if (m_moveTempTile != null)
		{
			m_moveTempTile.Destroy();
			m_moveTempTile = null;
		}

		Destroy(gameObject);
		
		return 1;
	}
}

//////////////////////////////////////////////////////////////////////////////
