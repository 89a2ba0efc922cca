/*
 * Runs the boss's first phase as a state machine advanced in FixedUpdate. StartFight enters Start,
 * which after one second goes to Signal, then Throw, then WaitHit, and WaitHit loops back to
 * Signal unless the player stomps the exposed eye, which goes through Die into Hit. While
 * m_numberOfThrows is positive, Signal picks a left or right rock sweep; once it reaches zero,
 * Signal picks a front volley, and WaitHit after a front volley is where this code makes the boss
 * vulnerable. Every transition goes through EnterPartState, which first runs LeavePartState on the
 * old state to reset its timers and counters. Tuned values are read by an index equal to the
 * energy lost, capped at m_stateMaxEnergy - 1.
 */
using System.Collections.Generic;
using UnityEngine;

class ControlBossW8Part1 : ControlBase
{
	/// <summary>
	/// Shared boss object; every state reads and changes its energy, vulnerability, eye, animation
	/// and sounds.
	/// </summary>
	public ControlBossW8Main m_main;

	/// <summary>
	/// Used here only as the pause spent in Start before the first Signal.
	/// </summary>
	private const float m_invincibleTime = 1.0f;

	// states

	public enum PartState
	{
		Null,
		Start,			// before combat, try to reveal mouth
		Signal,			// visual signal of the next sequence
		Throw,			// throwing rocks
		WaitHit,		// waiting for the playeric hit the mouth
		Hit,			// mouth was hit
		Die
	}
	public enum SignalType
	{
		Null,
		Right,
		Left,
		Front
	}
	public PartState m_currentState;
	public SignalType m_currentSignal;

	// most variables are tuned per number of HP the boss has lost
	// the sequence here means the sequence of getting rid of the rocks by throwing them...
	public int m_stateMaxEnergy;

	public List<GridTileCrystal> m_rocks;			// keeps track of the rocks thrown - this is because they are supposed to be destroyed if they are not thrown before the new sequence starts

	// things that are tuned per boss damage
	public float[] m_throwSpeed;						// frequency of stone throw
	/// <summary>
	/// Countdown to the next rock in Throw, reloaded from m_throwSpeed after each throw and when
	/// Throw is left.
	/// </summary>
	float m_timeToThrow;

	public float[] m_waitTimers;						// how long the state lasts
	/// <summary>
	/// WaitHit countdown, set when WaitHit is entered.
	/// </summary>
	float m_waitTimer;

	int[] m_throwPositions;								// column of each rock to generate, -1 for none
	int m_throwPositionIndex;							// which rock are we at now?

	public int m_numberOfThrows;						// how many side sequences before the front one .. this is reset when leaving the Hit state and decreases at the end of each Throw state


	
	/// <summary>
	/// Signal countdown; Throw starts when it runs out.
	/// </summary>
	float m_testSignalTimer;
	/// <summary>
	/// Seconds since Hit was entered; drives the blinking and the 2.5 s exit.
	/// </summary>
	float m_hitTimer;

	[HideInInspector]
	public float m_eyeTimer;			// this one is used by the boss main script to "animate" the eye

	bool m_isEyeReturning;

	float m_invincibleTimer;


	public AudioClip m_sndSignal;


	/// <summary>
	/// Seconds spent in Start.
	/// </summary>
	float m_startTimer;

	/// <summary>
	/// When positive, the throw list is finished and this counts down to WaitHit; zero means rocks
	/// are still being thrown.
	/// </summary>
	float m_waitHitTimer;		// make it wait a little before strating the next

	/// <summary>
	/// Wraps a column into 0..gridW-1; C# % keeps the sign of x, so a negative remainder gets w
	/// added. For a width of 8, -2 becomes 6 and 9 becomes 1.
	/// </summary>
	public int WrapX(int x)
	{
		int w = m_world.m_gridW;
		x %= w;

		if (x < 0)
			x += w;

		return x;
	}



	/// <summary>
	/// Loads the first tuning entries and creates the rock list that Throw and OnDestroy use; the
	/// eye goes on the Default layer.
	/// </summary>
	public override void Start()
	{

		base.Start();


		m_main.m_visual.animation.PlayQueued("Phase01_Idle");


		m_timeToThrow = m_throwSpeed[0];

		m_waitTimer = m_waitTimers[0];

		m_rocks = new List<GridTileCrystal>();

		m_main.m_eye.gameObject.layer = LayerMask.NameToLayer("Default");

	}

	// the bosswhen received the signal that it will start fight with the player
	public void StartFight()
	{
		EnterPartState(PartState.Start);


		SoundMan.Play(m_main.m_sndCutscene, transform.position);
	}
		

	/// <summary>
	/// Leaves the old state before switching. Difficulty is the lost energy clamped to a valid
	/// index: with max 10, current 8 and m_stateMaxEnergy 2 it is min(2, 1) = 1.
	/// </summary>
	void EnterPartState( PartState newState)
	{
		Console.Log("EnterPartState: " + newState);
			
		LeavePartState(m_currentState);

		int difficult = Mathf.Min( Mathf.Abs(m_main.m_maxEnergy - m_main.m_curEnergy) , m_stateMaxEnergy - 1);		

		m_currentState = newState;
		switch (m_currentState)
		{
			case PartState.Signal:

				// Side sweeps while throws remain; the front volley comes once m_numberOfThrows is
				// zero or below.
				if( m_numberOfThrows <= 0)
				{
					m_currentSignal = SignalType.Front;
				}
				else
				{
					m_currentSignal = (SignalType) Random.Range( 1 , 3 );		// 1 or 2
				
				}

				SoundMan.Play( m_main.m_sndAngry , transform.position);

				switch(m_currentSignal)
				{
					case SignalType.Left:
						m_main.m_visual.animation.Play("Phase01_AttackRight");
						break;
					case SignalType.Right:
						m_main.m_visual.animation.Play("Phase01_AttackLeft");
						break;
					case SignalType.Front:
						m_main.m_visual.animation.Play("Phase01_AttackCenter_Start");
						m_main.m_visual.animation.PlayQueued("Phase01_AttackCenter");
						break;
				}


				m_testSignalTimer = 1.06f;						// the duration of the deformation animations for the eye


				Console.Log("CURRENT SIGNAL ENTER -> " + m_currentSignal);
				break;
			case PartState.Throw:

				Console.Log("difcult = " + difficult);


				// Rocks left from the previous sequence are destroyed before new ones are planned.
				foreach( GridTileCrystal t in m_rocks)
				{
					t.Destroy();
				}

				// Right sweep: difficult+1 rows of seven entries, walking columns 7 down to 1 and
				// writing -1 at two gap columns, a random start in 1..6 and a column three away
				// wrapped by WrapX, with 0 moved to 1. With dir -1 and start 5 the gap is at 2 and
				// the row reads 7,6,-1,4,3,-1,1.
				if (m_currentSignal == SignalType.Right)
				{
					int totalPos = 7 + 7 * difficult;
					m_throwPositions = new int[ totalPos ]; 
					int startingPosition = 0;
					int finalPosition = 0;
					int count = 0;

					for (int i = difficult; i >= 0; i--)
					{
						startingPosition = Random.Range(1, 7);
						int dir = Random.Range(-1, 0);
						if (dir == 0)
						{
							dir = 1;
						}
						finalPosition = WrapX(startingPosition + (3 * dir));
						if (finalPosition == 0)
						{
							finalPosition = 1;
						}

						int sPos = 0;
						int fPos = 7;

						for (int j = sPos; j < 7; j++)
						{
							int f = fPos;
							if (fPos == startingPosition || fPos == finalPosition)
							{
								f = -1;
							}

							m_throwPositions[count] = f;
							
							fPos--;
							count++;
						} 
					} 
				} 
				else if (m_currentSignal == SignalType.Left)
				{
					// Left sweep: same gaps, but columns run 1 up to 7, so the same draw gives
					// 1,-1,3,4,-1,6,7.
					int totalPos = 7 + 7 * difficult;
					m_throwPositions = new int[ totalPos ]; 

					int startingPosition = 0;
					int finalPosition = 0;
					int count = 0;
					
					for (int i = difficult; i >= 0; i--)
					{
						startingPosition = Random.Range(1, 7);
						int dir = Random.Range(-1, 0);
						if (dir == 0)
						{
							dir = 1;
						}
						finalPosition = WrapX(startingPosition + (3 * dir));
						if (finalPosition == 0)
						{
							finalPosition = 1;
						}
						
						int sPos = 0;
						int fPos = 1;
						
						for (int j = sPos; j < 7; j++)
						{
							int f = fPos;
							if (fPos == startingPosition || fPos == finalPosition)
							{
								f = -1;
							}
							
							m_throwPositions[count] = f;
							
							
							fPos++;
							count++;
						}
					}
				}
				else
				{
					// Front volley: 14 rocks at columns 1..7, since the upper bound of int
					// Random.Range is exclusive; a column is redrawn while it equals the one
					// before it.
					m_throwPositions = new int[ 14 ]; 

					
					int lastValue = -1;
					for (int i = 0; i < m_throwPositions.Length; i++)
					{
						int randomValue = Random.Range(1, 8);
						
						while (lastValue == randomValue)
						{
							randomValue = Random.Range(1, 8);
						}
						
						lastValue = randomValue;
						
						
						m_throwPositions[i] = randomValue;
					}
				}

				break;
			case PartState.WaitHit:


				int dif = difficult;


				// The guard opens only after a front volley, with vulnerability, FX, animations
				// and two extra seconds of waiting; side sequences just wait the tuned time.
				if (m_currentSignal == SignalType.Front )
				{
					m_eyeTimer = 0;
					m_waitTimer = m_waitTimers[dif] + 2;
					m_main.m_isVulnerable = true;

					
					m_main.m_eye.SetVunerableFX(true);
					m_main.m_visual.animation.Play("Phase01_OpenGuard");

					SoundMan.Play( m_main.m_sndTired, transform.position);

					SoundMan.Play(m_main.m_sndEyeDown, transform.position);


					m_main.m_visual.animation.PlayQueued("Phase01_GuardOpenCycle");
				}
				else
				{
					m_waitTimer = m_waitTimers[dif];
				}



					
				break;
			case PartState.Hit:


				m_hitTimer = 0;

				// The eye collider stays off through the whole Hit state and is turned back on
				// when Hit is left.
				m_main.m_eye.collider.enabled = false;
				
				m_main.m_visual.animation.Play("Phase01_Hit");


				SoundMan.Play(m_main.m_sndEyeUp, transform.position);


				break;
			case PartState.Die:
			
				break;
				
		}
			
	}


	/// <summary>
	/// Switches on m_currentState, which EnterPartState has not changed yet, so it resets the state
	/// being left; the argument is not read.
	/// </summary>
	void LeavePartState( PartState newState)
	{

		int difficult = Mathf.Min( Mathf.Abs(m_main.m_maxEnergy - m_main.m_curEnergy) , m_stateMaxEnergy - 1);


		switch (m_currentState)
		{
			case PartState.Start:
				m_startTimer = 0;
				break;

			case PartState.Signal:
				Console.Log("CURRENT SIGNAL ENDED -> " + m_currentSignal);

				break;
			case PartState.Throw:


				int dif = difficult;
				// Resets the Throw counters, so the next Throw starts at the first position with a
				// delay taken from the current difficulty.
				m_timeToThrow = m_throwSpeed[dif];


				m_throwPositionIndex = 0;

				m_waitHitTimer = 0f;

				break;
			case PartState.WaitHit:


				m_main.m_eye.SetVunerableFX(false);



				m_hitTimer = 0;
				// A front volley leaves m_numberOfThrows at -1, so it is refilled here. After the
				// last side sweep it is 0 and stays 0, so the next Signal is the front one.
				if (m_numberOfThrows < 0)
				{					
					m_numberOfThrows = 1 + difficult;
				}
				
				m_main.m_isVulnerable = false;

				break;
			case PartState.Hit:


				m_hitTimer = 0;

				// After a hit the count is refilled at the new difficulty, for example 2 side
				// sweeps at difficulty 1.
				m_numberOfThrows = 1 + difficult;
				
				if( m_main.m_eye)
					m_main.m_eye.collider.enabled = true;

				break;
			case PartState.Die:
			
				break;
		}
	}

	/// <summary>
	/// Advances the current state on the fixed step; the eye is updated on every step, in any
	/// state.
	/// </summary>
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;

		int difficult = Mathf.Min( Mathf.Abs(m_main.m_maxEnergy - m_main.m_curEnergy) , m_stateMaxEnergy - 1);


		m_main.UpdateEye();

		switch( m_currentState)
		{
			case PartState.Start:

				m_startTimer += dt;

				if(m_startTimer >= m_invincibleTime)
				{
					EnterPartState(PartState.Signal);
				}

				break;
			case PartState.Signal:

				m_testSignalTimer -= dt;

				// When the wind-up has played, idle is queued, the camera shakes at strength 1 or
				// more, and throwing begins.
				if( m_testSignalTimer <= 0 )
				{
					m_main.m_visual.animation.PlayQueued("Phase01_Idle");


					SoundMan.Play( m_sndSignal , transform.position);

					m_world.m_camRumbleAmountLF = Mathf.Max( m_world.m_camRumbleAmountLF, 1.0f);					
					m_world.m_camRumbleAmountHF = Mathf.Max( m_world.m_camRumbleAmountHF, 1.0f);					

					EnterPartState(PartState.Throw);
				}

				break;
			case PartState.Throw:

				// A positive pause means the list is done, so no more rocks are thrown and only
				// the countdown to WaitHit runs.
				if( m_waitHitTimer > 0)
				{
					m_waitHitTimer -= dt;

					if( m_waitHitTimer <= 0)
					{
						EnterPartState( PartState.WaitHit);
					}
				}
				else
				{
					m_timeToThrow -= dt;
					if (m_timeToThrow <= 0f)
					{
						int dif = difficult;

						// Difficulty is negative only when m_stateMaxEnergy is below 1; the step
						// is then skipped instead of indexing the array.
						if (dif < 0)
						{
							return;
						}

						if (m_currentSignal == SignalType.Front)
						{
							// At the same difficulty, front rocks come 0.2 s apart more than side
							// ones.
							m_timeToThrow = m_throwSpeed[dif] +0.2f;
						}
						else
						{
							m_timeToThrow = m_throwSpeed[dif];
						}

						// A -1 entry spawns no rock, but its slot still uses one throw interval,
						// which leaves a gap in the sweep.
						if( m_throwPositions[m_throwPositionIndex]!= -1)
						{
							// where will the throw comes from
							GridPos gridX = new GridPos(m_throwPositions[m_throwPositionIndex], 33);

							// create a new temp tile
							GridTileCrystal t = new GridTileCrystal(m_world, gridX);
							// Rocks give no bonus and no points; each is kept in m_rocks so that
							// the next Throw or OnDestroy can remove it.
							t.m_bonusPrefab = null;
							t.m_givePoints = 0;

							m_rocks.Add( t);

							// put in the world
							m_world.SetTile(t, gridX, SetTileFX.None);
						}
						
				    	if (m_throwPositionIndex < m_throwPositions.Length)
						{
							m_throwPositionIndex++;
						}
						// Reaching the end of the array ends the sequence: the throw count drops,
						// and a pause of 2 s after a front volley or 0.5 s after a sweep leads to
						// WaitHit.
						if( m_throwPositionIndex >= m_throwPositions.Length)
						{
							if( m_waitHitTimer <= 0)
							{
								m_numberOfThrows--;									// are we down to zero?


								// wait a little bit before ending this state
								if (m_currentSignal == SignalType.Front)
								{
									m_waitHitTimer = 2;
								}
								else
								{
									m_waitHitTimer = 0.5f;
								}
								break;
							}
						}
					}
					else
					{
						// Between front rocks the camera keeps shaking.
						if (m_currentSignal == SignalType.Front)
						{
							m_world.m_camRumbleAmountLF = Mathf.Max( m_world.m_camRumbleAmountLF, 1.0f);
							m_world.m_camRumbleAmountHF = Mathf.Max( m_world.m_camRumbleAmountHF, 1.0f);
						}
					}

				}

				break;
			case PartState.WaitHit:




				m_waitTimer -= dt;


				// a player landing on the eye hits the boss
				Collider[] colliders = Physics.OverlapSphere(m_main.m_eye.transform.position, 0.85f, 1280);
				for (int i = 0; i < colliders.Length; i++)
				{
					
					ControlPlayer p = colliders[i].gameObject.GetComponent<ControlPlayer>();
					// A stomp counts only while the boss is vulnerable, the player is airborne and
					// the player is more than 0.5 above the eye's centre. The player is bounced
					// up, and Die moves this part into Hit, so the loop stops.
					if (p != null && !p.m_onGround && m_main.m_isVulnerable)
					{
						if( p.transform.position.y > m_main.m_eye.transform.position.y + 0.5f)
						{							
							p.rigidbody.AddRelativeForce( new Vector3( 0f, 2500f, 0f));
							Die( DieMode.SmashCharacter);
							return;
						}
						
					}
				}



				// After a front volley the signal is set to Null, so the guard closes once and the
				// check below waits for CloseGuard to finish. Side sequences go straight back to
				// Signal.
				if(m_waitTimer <= 0 && m_currentSignal != SignalType.Null)
				{
					if (m_currentSignal == SignalType.Front)
					{
						m_currentSignal = SignalType.Null;
						m_main.m_visual.animation.Play("Phase01_CloseGuard");
						SoundMan.Play(m_main.m_sndEyeUp, transform.position);
					}
					else
					{
						EnterPartState(PartState.Signal);
					}
				}

				if ( m_currentSignal == SignalType.Null && !m_main.m_visual.animation.IsPlaying("Phase01_CloseGuard"))
				{
					EnterPartState(PartState.Signal);
				}


				break;
			case PartState.Hit:

				
				m_hitTimer += dt;
				
				
				// (int)(t*16) % 2 flips every 1/16 s, so the eye blinks through all of Hit and the
				// body only for its first half second.
				m_main.m_eye.SetVisible( (int)(m_hitTimer * 16) % 2 == 0 );

				if( m_hitTimer <= 0.5f)
					m_main.SetVisible( (int)(m_hitTimer * 16) % 2 == 0 );
				else
					m_main.SetVisible( true);
				
				if( m_hitTimer >= 2.5f)
				{
					// With 4 or less energy left, the phase hands over through PartEnd and stops
					// in Null; otherwise the fight loops back to Signal.
					if( m_main.m_curEnergy <= 4)
					{
						m_main.PartEnd();

						m_main.m_eye.SetVisible(true);

						EnterPartState(PartState.Null);
					}
					else{
						EnterPartState(PartState.Signal);
					}
					
				}

				break;
			case PartState.Die:
			
				break;
			
		}
	}

	/// <summary>
	/// Removes rocks still listed and the eye object, and clears main's reference to the eye.
	/// </summary>
	void OnDestroy()
	{
				
		// the rocks were never thrown... remove them
		if (m_rocks != null)
		{
			foreach (GridTileCrystal t in m_rocks)
			{
				t.Destroy();
			}
		}
		
		if( m_main.m_eye != null)
		{
			Destroy(m_main.m_eye.gameObject);
		}

		m_main.m_eye = null;

		
	}

	/// <summary>
	/// Each stomp costs one energy point and restarts Hit; it always returns 1.
	/// </summary>
	public override int Die(DieMode mode)
	{
		Console.Log("Part1 DIE");

		m_main.m_particleHit.Play();


		SoundMan.Play(m_main.m_sndHit, transform.position);


		m_main.m_isVulnerable = false;
		m_main.m_curEnergy--;

		m_hitTimer = 0;

		EnterPartState(PartState.Hit);

		return 1;
	}


};
