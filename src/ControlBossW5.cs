/*
 * Runs a boss fight as a state machine stepped in FixedUpdate. After an intro cutscene, the boss
 * cycles between three states: Searching, where a telescoping turret moves through a list of
 * height stops; Shoot, where a stop can fire a volley; and ShowHead, where the head rises and can
 * be struck. A hit goes through Die, which costs one energy and enters GotHit, or ends the fight
 * at zero energy. The amount of energy lost selects the stop list, the shown turret visual and the
 * volley pattern. After the state step, every fixed step places the turret, telescope and head and
 * checks for player contact with the head.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControlBossW5 : ControlBoss {
	
	
	public Transform m_telescopeBase;
	public Transform m_turretBase;
	public Transform[] m_turretVisuals;
	public Transform m_headBase;
	public AnimLookAtPlayer m_eyeControl;
	public float m_telescopeMinY = -1;
	public float m_telescopeMaxY = 10;
	public Transform m_shotPrefab;
	/// <summary>
	/// One row per amount of energy lost; each row lists turret heights as fractions from 0
	/// (m_telescopeMinY) to 1 (m_telescopeMaxY), visited in order.
	/// </summary>
	List<float[]> m_telescopeStopsList = new List<float[]>();
	/// <summary>
	/// Position within the current row; it is reset to 0 once the row is finished.
	/// </summary>
	int m_telescopeStopIndex = 0;
	/// <summary>
	/// Current turret height fraction, driven toward the current stop and used to place the turret
	/// and stretch the telescope each fixed step.
	/// </summary>
	public float m_telescopeFX = 0;
	
	public float m_headMinY = -2;
	public float m_headMaxY = 0;
	/// <summary>
	/// Head height fraction, moved toward m_headTgtFX each fixed step; 1 puts the head at
	/// m_headMaxY.
	/// </summary>
	float m_headCurFX;
	float m_headTgtFX;
	
	/// <summary>
	/// Makes the cutscene sound play only once.
	/// </summary>
	bool m_playCutsceneSound = true;
	
	public AudioClip m_sndTeleUp;
	public AudioClip m_sndTeleDown;
	public AudioClip m_sndDoorClose;
	public AudioClip m_sndDoorOpen;
	public AudioClip m_sndShoot;
	public AudioClip m_sndLaugh;
	
	// boss states
	enum BossState {
		Null,
		Cutscene,
		Searching,
		Shoot,
		ShowHead,
		GotHit
	}
	
	BossState m_bossState;
	float m_stateTimer;
	/// <summary>
	/// One-shot flag for the current state: Shoot uses it for the volley and ShowHead for the
	/// laugh.
	/// </summary>
	bool m_stateFlag;
	/// <summary>
	/// Seconds during which hits are ignored and renderers flicker; set to 2 by a successful Die
	/// and counted down every fixed step, so it goes negative while idle.
	/// </summary>
	float m_bossInvulnerableTime;
	
	public override void Start () {
		base.Start ();
		
		// init telescope points
		m_telescopeStopsList.Clear();
		
		m_telescopeStopsList.Add(new float[]{0, 0.4f, 0.70f, 0});
		m_telescopeStopsList.Add(new float[]{0, 0.7f, 0.4f, 0.15f , 0});
		m_telescopeStopsList.Add(new float[]{0, 0.4f, 0.7f, 0.15f , 0});
		m_telescopeStopsList.Add(new float[]{0, 0.7f, 0.4f, 0.15f , 0});
		m_telescopeStopsList.Add(new float[]{0, 0.4f, 0.7f, 0.15f , 0});
		m_telescopeStopsList.Add(new float[]{0, 0.7f, 0.4f, 0});
		m_telescopeStopIndex = 0;
		m_telescopeFX = 0;
		
		m_playCutsceneSound = true;
		
		// init state machine
		m_bossState = BossState.Null;
		// m_bossState is Null first, so LeaveBossState does nothing on this first transition.
		EnterBossState(BossState.Cutscene);
	}
	
	/// <summary>
	/// Exit actions of the old state run first and may depend on the new state; then the entry
	/// actions of the new state run.
	/// </summary>
	void EnterBossState(BossState newState) {
		LeaveBossState(newState);
		m_bossState = newState;
		
		switch(m_bossState) {
			case BossState.Cutscene:
				m_headTgtFX = 1;
				m_visual.animation.Play("Intro");
				break;
			case BossState.Searching:
				m_headTgtFX = 0;
			
				// Energy lost is clamped to the last row and the stop index to that row's last
				// entry, so reads stay in range; for example, 7 energy lost still uses row 5.
				int energy = Mathf.Min(m_maxEnergy - m_curEnergy, m_telescopeStopsList.Count - 1);
				int stopI = Mathf.Min(m_telescopeStopIndex, m_telescopeStopsList[energy].Length - 1);
				// Plays the up or down sound for the coming move, or no sound if the turret
				// already sits at the stop.
				if(m_telescopeFX < m_telescopeStopsList[energy][stopI]) {
					SoundMan.Play(m_sndTeleUp, m_turretBase.position);		
				} else if(m_telescopeFX > m_telescopeStopsList[energy][stopI]) {
					SoundMan.Play(m_sndTeleDown, m_turretBase.position);		
				} 
				break;
			case BossState.Shoot:
				// The volley fires once the timer drops to 1 s, and Searching resumes at 0, so
				// each stop takes 2 s.
				m_stateTimer = 2;
				m_stateFlag = true;
				break;
			case BossState.ShowHead:
				m_visual.animation.Play("Popup");
				m_visual.animation.PlayQueued("Idle");
				SoundMan.Play(m_sndDoorOpen, transform.position);
				m_stateTimer = 5;
				m_stateFlag = true;
				m_headTgtFX = 1;
				SetVunerableFX(true);
				break;
			case BossState.GotHit:
				m_visual.animation.Play("Hit");
				m_visual.animation.PlayQueued("PopAway");
				m_stateTimer = 1.5f;
				break;
		}
	}
	
	void LeaveBossState(BossState newState) {
		switch(m_bossState) {
			case BossState.Cutscene:
				break;
			case BossState.Searching:
				// Shows only the turret visual whose index equals energy lost; once energy lost
				// reaches the array length, all of them are hidden.
				int energy = Mathf.Min(m_maxEnergy - m_curEnergy, m_turretVisuals.Length);
				for(int i = 0; i < m_turretVisuals.Length; i++) {
					NGUITools.SetActive(m_turretVisuals[i].gameObject, i == energy);
				}
				break;
			case BossState.Shoot:
				break;
			case BossState.ShowHead:
				m_visual.animation.Play("PopAway");
				// When leaving for GotHit, the door-close sound is left to GotHit's own exit, so
				// it plays once.
				if(newState != BossState.GotHit) {
					SoundMan.Play(m_sndDoorClose, transform.position);
				}
				SetVunerableFX(false);
				break;
			case BossState.GotHit:
				SoundMan.Play(m_sndDoorClose, transform.position);
				break;
		}
	}
	
	void FixedUpdate () {
		float dt = Time.fixedDeltaTime;
		
		switch(m_bossState) {
			case BossState.Cutscene:
				if(m_world.m_cutsceneState == CutsceneState.C4_FocusBoss && m_world.m_cutsceneCurTime > 0.25f && m_playCutsceneSound) {
					m_playCutsceneSound = false;
					SoundMan.Play(m_sndCutscene, transform.position);		
				}
				
				// The fight starts when the world's cutscene moves its focus to the player.
				if(m_world.m_cutsceneState == CutsceneState.C4_FocusPlayer) {
					EnterBossState(BossState.Searching);
				}
				break;
			case BossState.Searching:
				int currEnergy = Mathf.Min(m_maxEnergy - m_curEnergy, m_telescopeStopsList.Count - 1);
				int currStopIndex = Mathf.Min(m_telescopeStopIndex, m_telescopeStopsList[currEnergy].Length - 1);
				m_telescopeFX = g_Misc.InterpolReal(m_telescopeFX, m_telescopeStopsList[currEnergy][currStopIndex], 8, dt, 0.01f);
				
				// Trace of row 0 {0, 0.4, 0.7, 0} from rest: stop 0 is reached at once and index 1
				// enters Shoot. A volley fires at 0.4 and at 0.7. Reaching the final 0 makes the
				// index 4, equal to the row length, so the row restarts and the head shows with
				// the turret lowered.
				if(Mathf.Abs(m_telescopeFX - m_telescopeStopsList[currEnergy][currStopIndex]) <= 0.01f) {
					m_telescopeStopIndex++;
					
					if(m_telescopeStopIndex < m_telescopeStopsList[currEnergy].Length) {
						EnterBossState(BossState.Shoot);
					} else {
						m_telescopeStopIndex = 0;
						EnterBossState(BossState.ShowHead);
					}
				}
				break;
			case BossState.Shoot:
				// Because m_telescopeFX must be above 0, a Shoot that follows a stop at 0 only
				// waits out its timer without firing.
				if(m_telescopeFX > 0 && m_stateFlag && m_stateTimer <= 1.0f) {
					m_stateFlag = false;
					
					float angleDeg = 225;
					ArrayList shotsFired = new ArrayList();
					float[] shotY = new float[7];
					
					// Rows are indexed by energy lost, clamped to m_maxEnergy, and each lists the
					// direction indices j to fire; -1 entries never match. Direction j points at
					// 225 + 45*j degrees about Z, so row 0's {1, 5} fires at 270 and 450 (that is,
					// 90) degrees.
					int[,] lut = new int[,] {
						{1, 5, -1, -1, -1, -1, -1},
						{1, 5,  3, -1, -1, -1, -1},
						{0, 2,  4,  6, -1, -1, -1},
						{1, 5,  3, -1, -1, -1, -1},
						{0, 2,  4,  6, -1, -1, -1},
						{0, 1,  2,  3, 4, 5, 6},
					};
					
					for(int j = 0; j < 7; j++) {
					
						bool validShot = false;
						for(int i = 0; i <7; i++) {
							if(j == lut[Mathf.Min(m_maxEnergy - m_curEnergy, m_maxEnergy), i]) {
								validShot = true;
								break;
							}
						}
						
						if(validShot) {
							Quaternion rot = Quaternion.Euler(0,0, angleDeg);
							Transform shot = (Transform) Instantiate(m_shotPrefab, m_turretBase.position + new Vector3(0, shotY[j],0), rot);
							shot.GetComponent<ControlProjectile>().Launch(0, 0, this, m_world, Vector3.zero);
							shot.parent = m_world.m_entitiesRoot.transform;
							
							// Shots of one volley ignore collisions with each other, so they
							// cannot hit one another.
							foreach(Collider otherShot in shotsFired) {
								Physics.IgnoreCollision(otherShot, shot.collider, true);
							}
							shotsFired.Add(shot.collider);
						}
						
						angleDeg+= 45;
					}
					
					SoundMan.Play(m_sndShoot, m_turretBase.position);		
				}
				
				m_stateTimer-= dt;
				if(m_stateTimer <= 0) {
					EnterBossState(BossState.Searching);
				}
				break;
			case BossState.ShowHead:
				m_stateTimer-= dt;
				
				if(m_stateTimer < 3.5f && m_stateFlag) {
					m_stateFlag = false;
					SoundMan.Play(m_sndLaugh, transform.position);	
				}
				
				if(m_stateTimer <= 0) {
					EnterBossState(BossState.Searching);
				}
				break;
			case BossState.GotHit:
				m_stateTimer-= dt;
				
				if(m_stateTimer <= 0) {
					EnterBossState(BossState.Searching);
				}
				break;
		}

		// With the defaults -1 and 10, an m_telescopeFX of 0.4 gives turret Y 3.4 and telescope Y
		// scale 1 + 11 * 0.4 = 5.4, so the shaft stretches with the turret.
		float telescopeY = Mathf.Lerp(m_telescopeMinY, m_telescopeMaxY, m_telescopeFX);
		m_turretBase.localPosition = new Vector3(m_turretBase.localPosition.x, telescopeY, m_turretBase.localPosition.z);
		
		m_telescopeBase.localPosition = m_turretBase.localPosition;
		m_telescopeBase.localScale = new Vector3(m_telescopeBase.localScale.x, 1 + Mathf.Abs(m_telescopeMaxY - m_telescopeMinY) * m_telescopeFX, m_telescopeBase.localScale.z);
		
		// do head
		m_headCurFX = g_Misc.InterpolReal(m_headCurFX, m_headTgtFX, 8, dt);
		float headY = Mathf.Lerp(m_headMinY, m_headMaxY, m_headCurFX);
		m_headBase.localPosition = new Vector3(m_headBase.transform.localPosition.x, headY, m_headBase.transform.localPosition.z);

		// The head contact check is skipped while invulnerable.
		if(m_bossInvulnerableTime <= 0) {
			// check if player hit our head
			Collider[] nearObjects = Physics.OverlapSphere(m_headBase.position, m_damageHitRadius, 1024);
			for(int i = 0; i < nearObjects.Length; i++) {
				ControlPlayer otherCtrlPlayer = nearObjects[i].gameObject.GetComponent<ControlPlayer>();
				
				if(otherCtrlPlayer != null) {		
					// An airborne player above the head centre is pushed upward and Die is tried,
					// which only counts in ShowHead; any other touch of the head kills the player.
					if(!otherCtrlPlayer.m_onGround && otherCtrlPlayer.transform.position.y > m_headBase.position.y) {
						SoundMan.Play(m_sound.m_beat, transform.position);	
						otherCtrlPlayer.rigidbody.AddRelativeForce(new Vector3(0, 1200, 0));
						Die(DieMode.SmashCharacter);
					} else {
						SoundMan.Play(m_sound.m_beat, transform.position);	
						otherCtrlPlayer.Die(DieMode.SmashCharacter);
					}
				}
			}
		}
		
		m_bossInvulnerableTime-= dt;
	}
	
	void Update () {
		for(int type = 0; type <= 2; type++) {
			
			Transform visual;
			
			if(type == 0) {
				visual = m_visual;
			} else if(type == 1) {
				visual = m_telescopeBase;
			} else {
				visual = m_turretBase;
			}
			
			Renderer[] renderers = visual.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer renderer_ in renderers) {
				if(renderer_ != null) {
					// Renderers stay visible when the boss is not invulnerable or has no energy
					// left.
					if(m_bossInvulnerableTime <= 0 || m_curEnergy == 0) {
						renderer_.enabled = true;
					} else {
						// Visibility toggles every 1/16 s; for example, 1.97 s left gives 31,
						// which is odd, so the renderers are hidden that frame.
						renderer_.enabled = ((int)(m_bossInvulnerableTime * 16) & 1) == 0;
					}
				}
			}
		}
		
		// Eye tracking runs only while the Idle animation plays, which ShowHead queues after
		// Popup.
		m_eyeControl.enabled = m_visual.animation.IsPlaying("Idle");
	}
	
	void PlayerHit(ControlPlayer ctrlPlayer) {
		// Touching the boss body kills the player, except during the invulnerable window.
		if(m_bossInvulnerableTime <= 0) {
			ctrlPlayer.Die(DieMode.SmashCharacter);
		}
	}
	
	
	void OnTriggerEnter(Collider other) {
		ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer>();
		if(ctrlPlayer) {
			PlayerHit(ctrlPlayer);
			return;
		}
	}
	
	void OnTriggerEnter_PlayerHit(Collider other) {
		ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer>();
		if(ctrlPlayer) {
			PlayerHit(ctrlPlayer);
			return;
		}
	}

		
	void LateUpdate () {
		float dt = Time.deltaTime;
	}

	
	void OnDestroy() {
		
		// Removes any remaining boss shots under the entities root.
		if(m_world) {
			m_world.RemoveAllEntities<ControlBossW5Shot>(false, m_world.m_entitiesRoot);
		}
	}
	
	public override void OnCheatCodeKB () {
		// enter the head
		EnterBossState(BossState.ShowHead);
		Die(DieMode.Bomb);
	}
	
	public override int Die (DieMode mode) {
		
		// Returns 0 and changes nothing unless the head is out, energy remains and the boss is not
		// invulnerable.
		if(m_bossInvulnerableTime > 0 || m_curEnergy == 0 || m_bossState != BossState.ShowHead) {
			return 0;
		}
		
		m_bossInvulnerableTime = 2;
		
		{
			if(m_curEnergy > 0) {
				m_curEnergy--;
			}
		}
		
		if(mode == DieMode.Shock)
		{
			SoundMan.Play(m_sound.m_shockHit, transform.position);
		}
		
		if(m_curEnergy == 0) {
			SoundMan.Play(m_sndDeath, transform.position);
			// The points reward is 1000 times the selected world number.
			m_world.GiveRewards (PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(), transform, 1, Localization.Localize("Plume_Victory"));
			
			m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
			if (m_visual.animation) {
				m_visual.animation.Play("Die");
			}
			AnimDeath animDeath = gameObject.GetComponent<AnimDeath>();
			// If an AnimDeath component exists, this script is disabled and AnimDeath is enabled;
			// otherwise the object is destroyed at once.
			if (animDeath != null) {
				enabled = false;
				animDeath.enabled = true;
			} else {
				Destroy(gameObject);
			}
		} else 
		{
			if (m_visual.animation) {
				m_visual.animation.Play("Hit");
			}
			SoundMan.Play(m_sndHit, transform.position);
			// GotHit plays Hit, then PopAway, and returns to Searching after 1.5 s, so the head
			// lowers and the turret cycle resumes.
			EnterBossState(BossState.GotHit);
		}
		
		
		return 1;
	}
}
