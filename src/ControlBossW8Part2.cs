/*
 * Runs the boss's second phase, in which the eye moves and shoots. StartFight enters Beginning,
 * which waits for the intro animation and then switches to Throw. Throw sweeps the eye sideways
 * and fires aimed volleys; after twelve shots it goes to Signal, where the guard stays open for
 * six seconds and a stomp from above calls Die. Die costs one energy point, gives a second of
 * blinking invincibility, adds a bullet to each volley and lengthens the interval between volleys,
 * then returns to Throw or ends the phase. EnterPartState always runs LeavePartState on the old
 * state first.
 */
using System.Collections.Generic;
using UnityEngine;

class ControlBossW8Part2 : ControlBase
{
	public ControlBossW8Main m_main;
	/// <summary>
	/// Grid cells holding 63 in the IA layer, in row-then-column order; the first one places this
	/// part.
	/// </summary>
	public List<GridPos> m_positions;
	public enum PartState
	{
		Null,
		Beginning,
		Signal,
		Throw,
		Die,
	}
	
	public PartState m_currentState;
	
	public int m_stateMaxEnergy;
	const float m_signalTime = 6.0f;
	const float m_invincibleTime = 1.0f;
	
	
	float m_signalTimer;
	float m_throwTimer;
	/// <summary>
	/// Seconds between volleys; grows by 0.6 with each hit.
	/// </summary>
	float m_throwTime = 1.2f;

	float m_invincibleTimer;
	

	/// <summary>
	/// Shots fired in Throw before Signal is entered.
	/// </summary>
	const int m_shootAmount = 12;
	
	/// <summary>
	/// Bullets per volley; one more after each hit.
	/// </summary>
	int m_bulletAmount = 1;
	
	int m_shootCount;
	
	public Transform m_shotPrefab;
	
	
	int m_currentPos; int m_lastPos; float m_currentPosFactor;
	/// <summary>
	/// Indices into m_positions plus the blend factor used by MoveEyeToPosition; the factor also
	/// counts seconds during Beginning.
	/// </summary>
	int m_eyeCurrentPos; int m_eyeLastPos; float   m_eyePosFactor;
	
	/// <summary>
	/// Running phase of the size pulse in Signal.
	/// </summary>
	float m_sizeAmount;


	/// <summary>
	/// Patrol direction of the eye: 1 moves right, -1 moves left.
	/// </summary>
	int m_dir;


	bool m_sndEyeDownPlayed;
	bool m_sndCutscenePlayed;
	public AudioClip m_sndShoot;
	
	public override void Start()
	{

		base.Start();
		

		findPartPositions();

		m_currentPos = 0; m_lastPos = 0;
		m_eyeCurrentPos = 0; m_eyeLastPos = 0;



		m_main.m_isVulnerable = true;

		m_dir = 1;
		m_main.m_eye.gameObject.layer = LayerMask.NameToLayer("Boss");


	}
	
	/// <summary>
	/// Scans every column of each row except the first and last; StartFight needs at least one
	/// match.
	/// </summary>
	void findPartPositions()
	{
		LevelData l = g_AllLevels.GetSelLevel();
		
		
		LevelLayer layerIA = l.GetIALayer();
		LevelLayer layerScenery = l.GetSceneryLayer();
		
		m_positions = new List<GridPos>();
		
		for(int y = 1;y < m_world.m_gridH - 1; y++)
		{
			for(int x = 0; x < m_world.m_gridW; x++)
			{
				if( layerIA.m_tiles[y, x] == 63)
				{
					m_positions.Add( new GridPos(x, y));					
				}
			}
		}		
	}

	void MoveEyeToPosition( float dt)
	{
		GridPos pA = m_positions[m_eyeLastPos];
		GridPos     pB = m_positions[m_eyeCurrentPos];
		
		
		Vector3 vB = pB.GridToVector3();
		Vector3 vA = pA.GridToVector3();
		Vector3 v = Vector3.zero;
		
		
		// Eased blend: each step adds dt*(0.4+0.6*cos(2f)), which is dt at f=0 and about 0.15*dt
		// at f=1, where the factor is clamped.
		m_eyePosFactor += dt * 0.4f + dt * Mathf.Cos(  m_eyePosFactor * 2) * 0.6f;
		
		if(  m_eyePosFactor >= 1)
			m_eyePosFactor = 1;
		
		v.x = Mathf.Lerp( vA.x, vB.x, m_eyePosFactor );
		v.y = Mathf.Lerp( vA.y, vB.y, m_eyePosFactor );
		v.z = 0;
		
		m_main.m_eye.transform.position = v;
		
	}
	

	// when signalled that it will start fight
	public void StartFight()
	{


		// Places this object on the first found position, at main's depth.
		EnterPartState(PartState.Beginning);

		Vector3 v = Vector3.zero;
		v.x = m_positions[0].GridToVector3().x;
		v.y = m_positions[0].GridToVector3().y;
		v.z = m_main.transform.position.z;
		transform.position = v;
	}

	void EnterPartState( PartState newState)
	{
		Console.Log("EnterPartState: " + newState);
			
		LeavePartState(m_currentState);
			
		m_currentState = newState;
		switch (m_currentState)
		{
		
			case PartState.Beginning:

		

			break;

			case PartState.Signal:


				m_main.m_visual.animation.Play("Phase02_OpenGuard");

				SoundMan.Play( m_main.m_sndTired, transform.position);
				
				m_main.m_visual.animation.PlayQueued("Phase02_GuardOpenCycle");


				m_main.m_isVulnerable = true;
				
				
				m_main.m_eye.SetFire(false);
				
				m_main.m_eye.SetVunerableFX(true);
				
				
				m_signalTimer = 0;
				
				// Snaps the eye to whole units; the cast truncates toward zero, so 3.7 becomes 3
				// and -0.4 becomes 0.
				int cPosX = (int)m_main.m_eye.transform.position.x;
				int cPosY = (int)m_main.m_eye.transform.position.y;
				
				m_main.m_eye.transform.position = new Vector3( cPosX, cPosY, m_main.m_eye.transform.position.z);
				
				
			break;
		
			case PartState.Throw:




				m_main.m_visual.animation.PlayQueued("Phase02_Attack");


				m_main.m_isVulnerable = false;
				
				m_main.m_eye.SetFire(true);
				

				
				m_throwTimer = 0;
				
				m_shootCount = 0;

				break;
		
			case PartState.Die:

				
				m_main.m_visual.animation.Play("Phase02_Hit");
				
				// Each successful hit gives one second of invincibility, one more bullet per
				// volley and 0.6 s more between volleys.
				m_invincibleTimer = m_invincibleTime;
				m_main.m_isVulnerable = false;

				m_main.m_curEnergy--;

				m_bulletAmount++;
				m_throwTime +=0.6f;
			break;
		}
	}
			
	
	void LeavePartState( PartState newState)
	{

		
		PartState oldState = m_currentState;
		
		switch (oldState)
		{

			
			case PartState.Signal:
			

					// Restores the base size that Signal's pulse changed.
					m_main.m_eye.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f);
					
					
				m_main.m_eye.SetVunerableFX(false);
			

			break;

			
		}
	}

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		
		// Invincibility counts down to zero and stops there.
		m_invincibleTimer -= dt;
		
		
		
		if (m_invincibleTimer <= 0)
		{
			m_invincibleTimer = 0;
		}
		

		// While invincible, eye and body blink every 1/16 s.
		if (m_invincibleTimer != 0)
		{
			m_main.m_eye.SetVisible( (int)(m_invincibleTimer * 16) % 2 == 0 );
			m_main.SetVisible((int)(m_invincibleTimer * 16) % 2 == 0);
		}
		


		switch( m_currentState)
		{

		case PartState.Beginning:

			// In Beginning the factor counts seconds; each sound plays once, at 2.5 s and 3.5 s,
			// if the intro is still running then.
			m_eyePosFactor += dt;
			m_main.UpdateEye();

			if (m_eyePosFactor >= 2.5f && !m_sndCutscenePlayed)
			{
				SoundMan.Play(m_main.m_sndCutscene, transform.position);
				m_sndCutscenePlayed = true;
			}
			if (m_eyePosFactor >= 3.5f && !m_sndEyeDownPlayed)
			{
				SoundMan.Play(m_main.m_sndEyeDown, transform.position);
				m_sndEyeDownPlayed = true;
			}

			// the "wave-like move" takes a while to decelerate
			if ( m_eyePosFactor >= 1 && !m_main.m_visual.animation.IsPlaying("Phase02_Intro"))
			{
			
				// With the factor forced to 1, MoveEyeToPosition puts the eye exactly on the
				// current position before Throw starts.
				m_eyePosFactor = 1;
				MoveEyeToPosition( dt );

			 	EnterPartState( PartState.Throw);
			}


		break;


			
			case PartState.Signal:


			m_signalTimer+=dt;
			m_sizeAmount += dt;
			
			// Scale pulses between 1.25 and 1.75.
			float s = 1.5f + Mathf.Sin( m_sizeAmount * 3.3f)*0.25f;			
			m_main.m_eye.transform.localScale = new Vector3( s, s, s);
			
				// The guard starts closing half a second before Signal ends.
				if ( m_signalTimer >= m_signalTime - 0.5f && !  m_main.m_visual.animation.IsPlaying("Phase02_CloseGuard"))
				{
					m_main.m_visual.animation.Play("Phase02_CloseGuard");
				}

			if (m_signalTimer >= m_signalTime)
			{
				EnterPartState(PartState.Throw);
			}


			Collider[] colliders = Physics.OverlapSphere(m_main.m_eye.transform.position, 0.85f, 1280);
			for (int i = 0; i < colliders.Length; i++)
			{
				
				ControlPlayer p = colliders[i].gameObject.GetComponent<ControlPlayer>();
				// Here a stomp needs only an airborne player more than 0.5 above the eye, and the
				// bounce is three times phase one's force.
				if (p != null && !p.m_onGround)
				{
					if( p.transform.position.y > m_main.m_eye.transform.position.y + 0.5f)
					{						
						p.rigidbody.AddRelativeForce( new Vector3( 0f, 7500f, 0f));

						Die( DieMode.SmashCharacter);
					}
					
				}
			}

			break;


			case PartState.Throw:


			// Patrol bounds are the centres of grid columns 1 and 7 on row 1.
			Vector3 leftPlace = (new GridPos(1,1)).GridToVector3();
			Vector3 rightPlace = (new GridPos(7,1)).GridToVector3();


			// Direction flips only once the eye is past a bound, so it may overshoot by one step.
			float posG = m_dir * dt * 1.5f;
			if( m_dir == 1)
			{
				if( m_main.m_eye.transform.position.x >= rightPlace.x)
				{
					m_dir = -1;
				}
			}
			else if( m_dir == -1)
			{
				if( m_main.m_eye.transform.position.x <= leftPlace.x)
				{
					m_dir = 1;
				}
			}

			m_main.m_eye.transform.position = new Vector3( m_main.m_eye.transform.position.x + posG,  m_main.m_eye.transform.position.y, m_main.m_eye.transform.position.z);


			m_throwTimer += dt;
			// At game over the timer is held at zero, which stops volleys and growth.
			if( m_main.m_world.m_gameOver)
			{
				m_throwTimer = 0;
			}

			// The eye grows by 0.8 per second from 1.2 as the next volley nears.
			m_main.m_eye.transform.localScale = new Vector3( 1.2f + m_throwTimer*0.8f, 1.2f + m_throwTimer*0.8f, 1.2f + m_throwTimer*0.8f);

			if (m_throwTimer >= m_throwTime)
			{

				// After twelve shots the guard opens.
				if (m_shootCount >= m_shootAmount)
				{
					EnterPartState(PartState.Signal);
				}
				for (int i = 0; i < m_bulletAmount; i++)
				{
					if (m_world.m_playerInstance != null)
					{
						float deltaTime = 0.1f;
						
						// Leads the target by 0.1 s per unit of distance: at distance 8 it aims at
						// position plus velocity*0.8.
						float timeFactor = deltaTime * Vector3.Distance( m_main.m_world.m_playerInstance.transform.position , m_main.m_eye.transform.position);
						
						Vector3 target = m_main.m_world.m_playerInstance.transform.position + m_main.m_world.m_playerInstance.rigidbody.velocity * timeFactor;						
						
						
						target -= m_main.m_eye.transform.position;
						
						
						// atan2(-x, y) is the z rotation that turns the shot's up axis toward the
						// target; negatives get a full turn added before conversion to degrees. A
						// target straight right gives -π/2, then 270°.
						float zRot = Mathf.Atan2( target.x *-1, target.y );						
						
						float angle = (zRot > 0 ? zRot : (2 * Mathf.PI) + zRot) * 360 / (2 * Mathf.PI);

						// The first bullet flies straight; odd-numbered extras turn -30° and
						// even-numbered extras +30°.
						float oAngle = 30;
						if( i > 0)
						{
							if (i % 2 != 0)
							{
								oAngle = -30;
							}
						}

						if (i > 0)
						{
							angle += oAngle;
						}


						Vector3 eulerRotation = new Vector3(0, 0, angle);
						
						// Spawned at z 0 and launched with zero velocity, so it flies only by its
						// own push along its up axis; it is parented under the world's entity
						// root.
						Transform b = (Transform) Instantiate(m_shotPrefab, new Vector3(m_main.m_eye.transform.position.x, m_main.m_eye.transform.position.y, 0), Quaternion.Euler(eulerRotation));
						b.GetComponent<ControlProjectile>().Launch(0, 0, this, m_world, Vector3.zero);
						b.parent = m_world.m_entitiesRoot.transform;
						
						m_shootCount++;

						m_throwTimer = 0;

						SoundMan.Play( m_sndShoot, m_main.m_eye.transform.position);
					}
				}

			}
			break;
			
			
			case PartState.Die:			

			// Waits for the hit animation to finish, then ends the phase at 2 or less energy or
			// goes back to Throw.
			if (!m_main.m_visual.animation.IsPlaying("Phase02_Hit"))
			{
				
				if( m_main.m_curEnergy <= 2)
				{
					m_main.PartEnd();					
					EnterPartState(PartState.Null);

					m_main.m_eye.SetVisible(true);
					m_main.m_eye.SetFire(false);
					break;
				}				
				
				EnterPartState(PartState.Throw);
			}
			break;
		}
	}


	/// <summary>
	/// Turns the eye's fire off before destroying it, and clears main's reference.
	/// </summary>
	void OnDestroy()
	{

		if( m_main.m_eye != null)
		{
			m_main.m_eye.SetFire(false);
			Destroy(m_main.m_eye.gameObject);
			m_main.m_eye = null;
			
		}
		
	}

	/// <summary>
	/// Clears all shots under the entity root on every call. A hit counts only when not invincible
	/// or when it comes from a bomb; it returns 1 on a hit and 0 otherwise.
	/// </summary>
	public override int Die( DieMode mode)
	{
		Console.Log("Part2 DIE");

		m_main.m_world.RemoveAllEntities<ControlBossW8Part2Shot>( true, m_main.m_world.m_entitiesRoot);

		if (m_invincibleTimer <= 0 || mode == DieMode.Bomb)
		{

			m_main.m_particleHit.Play();


			SoundMan.Play(m_main.m_sndHit, transform.position);
			
			EnterPartState( PartState.Die);

			return 1;
		}

		return 0;
	}
	
}
