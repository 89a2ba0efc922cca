/*
 * Runs a memory-sequence boss fight as a state machine that FixedUpdate drives. The boss flashes a
 * random run of colours, then waits while the player presses coloured buttons
 * (ControlBossW6WeakPoint), which call Activate. A correct press briefly opens only the matching
 * doors (DoSwitch); a wrong press or a timeout closes every door (Attack). After the whole run is
 * answered, the head rises and can be hit through Die. EnterBossState always runs LeaveBossState
 * first, so per-state setup and teardown, such as turning buttons and teleports off and back on,
 * stay paired. Each hit that does not end the fight makes the next run one colour longer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#pragma warning disable CS0618 // Type or member is obsolete

public class ControlBossW6 : ControlBoss 
{
	public Transform m_head;
  	/// <summary>
  	/// Offset added to m_headInitPos while m_headDeltaActive is set. FixedUpdate eases the head
  	/// toward that target every step.
  	/// </summary>
  	public Vector3 m_headOpenDeltaPos;
	bool m_headDeltaActive;	
	Vector3 m_headInitPos;

	public Renderer m_eyeColors;
	/// <summary>
	/// Start expects one material per colour, Red to Yellow, which is four, the int value of
	/// HitPointType.Head.
	/// </summary>
	public Material[] m_eyeMaterials;
	/// <summary>
	/// Indexed by colour value. While a colour is shown, only its signal is active, so at least
	/// four are needed.
	/// </summary>
	public Transform[] m_signals;
	/// <summary>
	/// Indexed by colour for each flash. The last element is spawned once the whole run has been
	/// shown.
	/// </summary>
	public Transform[] m_particles;
	public Transform m_particlePosition;
	public Transform m_sand;
	public Material m_sandMaterial;
	/// <summary>
	/// Start expects five doors. DoSwitch compares each door's m_type with m_lastType, and
	/// EmitWallParticles pairs door i with m_attackDoorsParticles[i].
	/// </summary>
	public ControlBossW6Attack[] m_attackDoors;
	public ControlBossW6WeakPoint[] m_buttons;
	public Transform[] m_attackDoorsParticles;
	
	public AudioClip m_sndShowColor;
	public AudioClip m_sndCloseDoors;
	public AudioClip m_sndDoSwitch;
	public AudioClip m_sndOpenHead;
	public AudioClip m_sndLaugh;
	public AudioClip m_sndHourglass;

	Material m_eyeOriginalMaterial;
	
	[HideInInspector] public BossState m_bossState;
	/// <summary>
	/// Countdown in seconds for the current state. It is set on entry and decreased in FixedUpdate.
	/// </summary>
	[HideInInspector] public float m_stateTimer;
	bool m_stateFlag;
	/// <summary>
	/// Set to 2 by a hit. While it is positive, Die ignores hits and Update blinks the body.
	/// </summary>
	[HideInInspector] public float m_bossInvulnerableTime;
	bool m_bossAttackSoundPlayed;
	float m_bossAttackSoundTimer;
	/// <summary>
	/// Colours the player must repeat. m_hitPointIndex walks through it, first while the colours
	/// are shown and then while the player answers.
	/// </summary>
	List<HitPointType> m_hitPointSeq = new List<HitPointType>();
	/// <summary>
	/// Last correctly pressed colour. DoSwitch opens only the doors of this type.
	/// </summary>
	HitPointType m_lastType = HitPointType.Head;
	int m_hitPointIndex;
	/// <summary>
	/// Hits taken so far in this fight. A run has 2 + this many colours: 2, then 3, then 4.
	/// </summary>
	int m_sequenceNum;
	public enum BossState
	{
		Null,
	  	Cutscene,
		PrepareForSequence,
		ShowSequence,
		WaitForPlayer,
	  	ShowHead,
		Attack,
		DoSwitch,
		GotHit,
	}
	/// <summary>
	/// The int values of the first four members index m_signals, m_particles and the eye materials.
	/// The value of Head doubles as the colour count. Head and HeadHit mark weak points that pass
	/// damage on to Die.
	/// </summary>
	public enum HitPointType
	{
		Red,
		Green,
		Blue,
		Yellow,
		Head,
		HeadHit
	}
	public Transform m_sandVisual;
	/// <summary>
	/// Seconds spent waiting for the player. It moves the hourglass texture offset from 0 to 0.5
	/// over ten seconds.
	/// </summary>
	public float m_sandtimer = 0.0f;
	public bool m_sandSoundPlayed = false;
	public Transform m_bodyVisual;

	public override void Start()
	{
		if (m_eyeMaterials.Length != (int)HitPointType.Head)
		{
			Console.LogError("Boss06 eye materials misconfigured. Must be "+(int)HitPointType.Head+" of them.");
		}

		if (m_attackDoors.Length != (int)HitPointType.Head+1)
		{
			Console.LogError("Boss06 attack doors misconfigured. Must be "+((int)HitPointType.Head+1)+" of them.");
		}

		base.Start();
		// Rest position of the head, used as the base of the head interpolation in FixedUpdate.
		m_headInitPos = m_head.position;

		m_eyeOriginalMaterial = m_eyeColors.material;

		m_bossState = BossState.Null;
		m_sequenceNum = 0;
		if (m_visual != null)
		{
			m_visual.animation.Play("Sleep");
		}
	}

	public override void InitBoss()
	{
		base.InitBoss();
		// A new fight starts again with two-colour runs.
		m_sequenceNum = 0;
		// A fight that ended with the player's death in DoSwitch left its doors closed; the new one opens them.
		foreach (ControlBossW6Attack attackPoint in m_attackDoors)
		{
			attackPoint.m_opened = true;
		}
		EnterBossState(BossState.Cutscene);
	}
	public override void FinishBoss()
	{
		base.FinishBoss();
		EnterBossState(BossState.Null);
	}
	
		
	void EnterBossState(BossState newState)
	{
		LeaveBossState(m_bossState);
		m_bossState = newState;

		switch(m_bossState)
		{
		case BossState.Cutscene:
			// Resets the hourglass to an offset of 0.5, the same value it reaches after ten
			// seconds of waiting.
			m_sandVisual.renderer.material.SetTextureOffset("_MainTex",new Vector2(0.0f, 0.5f));
			if (m_visual != null)
			{
				m_visual.animation.Play("Intro");
			}
			SoundMan.Play(m_sndLaugh, m_head.position);
			break;
		case BossState.PrepareForSequence:
			// If the timer-reroll animation from waiting is still playing, Idle is queued after it
			// rather than cutting it off.
			if (m_visual != null && m_visual.animation.IsPlaying("RerollTimer"))
			{
				m_visual.animation.PlayQueued("Idle");
			}
			SoundMan.Play(m_sndLaugh, m_head.position);
			m_stateTimer = 1.0f;
			break;
		case BossState.ShowSequence:
			// Buttons and teleports stay off while colours are shown. LeaveBossState turns them
			// back on.
			toggleButtonsAndTeleports(false);

			m_hitPointSeq.Clear();
			int numHits = 2 + m_sequenceNum;

			for (int i = 0; i != numHits;++i)
			{		
				HitPointType hitPoint;
				//random sequence without 2 equal colors adjacently
				do
				{
					// The integer Random.Range excludes its upper bound, so this picks 0 to 3 (Red
					// to Yellow). The loop rerolls while the pick equals the previous colour, so
					// Red, Blue, Red can occur but Red, Red cannot.
					hitPoint = (HitPointType)Random.Range(0, (int)HitPointType.Yellow +1); //from Red to Yellow
				} 
				while(i>0 && m_hitPointSeq[i-1] == hitPoint);

				m_hitPointSeq.Add(hitPoint);
			}

			m_hitPointIndex = 0;
			// Each colour is shown for 1.25 s. The first is shown here and FixedUpdate advances
			// through the rest.
			m_stateTimer = 1.25f;
			
			for (int i = 0; i < (int)HitPointType.Head; ++i)
			{
				NGUITools.SetActive(m_signals[i].gameObject, i == (int)m_hitPointSeq[m_hitPointIndex]);
			}

			if (m_particles != null && m_particles[(int)m_hitPointSeq[m_hitPointIndex]] != null)
			{
				Transform lastParticles = (Transform)Instantiate(m_particles[(int)m_hitPointSeq[m_hitPointIndex]], m_particlePosition.position, Quaternion.identity );
				// The spawned effect is removed after five seconds.
				Destroy(lastParticles.gameObject, 5);
			}
			if (m_visual != null)
			{
				switch(m_hitPointSeq[m_hitPointIndex])
				{
				case HitPointType.Red:
					m_visual.animation.Play("SmackRed");
					break;
				case HitPointType.Green:
					m_visual.animation.Play("SmackGreen");
					break;
				case HitPointType.Blue:
					m_visual.animation.Play("SmackBlue");
					break;
				case HitPointType.Yellow:
					m_visual.animation.Play("SmackYellow");
					break;
				}
			}
			SoundMan.Play(m_sndShowColor, m_eyeColors.transform.position);
		break;
		case BossState.WaitForPlayer:
			if (m_visual != null)
			{
				m_visual.animation.PlayQueued("RerollTimer");
				m_visual.animation.PlayQueued("Idle");
			}
			m_sandSoundPlayed = false;
			// The player has ten seconds per colour. This state is entered again after each
			// correct press, which restarts the timer and the hourglass.
			m_stateTimer = 10.0f;
			m_sandtimer = 0;
			break;
		case BossState.ShowHead:
			// The head is open for ten seconds. FixedUpdate raises it from 8.5 s left to 2 s left,
			// then drops it.
			m_stateTimer = 10.0f;
			SoundMan.Play(m_sndOpenHead, transform.position);
			SetVunerableFX(true);
		break;
		case BossState.Attack:
			SoundMan.Play(m_sndLaugh, m_head.position);
			m_bossAttackSoundTimer = 0;
			if(m_visual != null)
			{
				m_visual.animation.Play("Attack");
			}
			// Every door closes for four seconds. Afterwards PrepareForSequence deals a new run of
			// the same length, because only a hit increases m_sequenceNum.
			foreach(ControlBossW6Attack attackPoint in m_attackDoors)
            {
				attackPoint.m_opened = false;
			}
			m_stateTimer = 4.0f;
			EmitWallParticles();
			toggleButtonsAndTeleports(false);
		break;
		case BossState.DoSwitch:
			m_bossAttackSoundTimer = 0;
			m_stateTimer = 1.0f;

			foreach(ControlBossW6Attack attackPoint in m_attackDoors)
            {
				// Opens only the doors of the pressed colour and closes all others.
				attackPoint.m_opened = (attackPoint.m_type == m_lastType);
			}
			EmitWallParticles();
			toggleButtonsAndTeleports(false);
		break;
		case BossState.GotHit:
			 m_world.m_camRumbleAmountHF = Mathf.Max (m_world.m_camRumbleAmountHF, 1f);
			// Lengthens the next run by one colour.
			m_sequenceNum++;
			SoundMan.Play(m_sndHit, m_head.position);
			m_stateTimer = 1.0f;
		break;
		}
	}

	/// <summary>
	/// Plays the particle system at the same index as each closed door.
	/// </summary>
	void EmitWallParticles()
	{
		for(int i = 0; i < m_attackDoors.Length; ++i)
		{
            ControlBossW6Attack attackPoint = m_attackDoors[i];
			if(attackPoint.m_opened == false && m_attackDoorsParticles != null && m_attackDoorsParticles.Length > 0)
			{
				m_attackDoorsParticles[i].particleSystem.Play();
			}
		}
	}


	void LeaveBossState(BossState newState)
	{
		// Switches on m_bossState, the state being left, so each case undoes what EnterBossState
		// set up for it.
		switch (m_bossState)
		{
			case BossState.PrepareForSequence:
			break;
			case BossState.ShowSequence:
				m_hitPointIndex = 0;
				toggleButtonsAndTeleports(true);
			break;
			case BossState.WaitForPlayer:
			break;
			case BossState.ShowHead:
				SetVunerableFX(false);
			break;
			case BossState.Attack:
				// Cleared so that the door-closing sound plays once in each Attack or DoSwitch.
				m_bossAttackSoundPlayed = false;

				foreach(ControlBossW6Attack attackPoint in m_attackDoors)
			    {
					attackPoint.m_opened = true;
				}
				toggleButtonsAndTeleports(true);
				break;
			case BossState.DoSwitch:
				m_bossAttackSoundPlayed = false;
				toggleButtonsAndTeleports(true);
				break;
			case BossState.GotHit:
			break;
		}
	}
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;

		// Outside a boss fight, the boss is forced to Null and put back to sleep on every step.
		if (m_world.m_inBossFight == false)
		{
			if(m_visual!=null)
			{
				m_visual.animation.Play("Sleep");
			}

			EnterBossState(BossState.Null);
		}

		// After leaving the waiting state, an hourglass already past 1 s keeps filling until it
		// clamps at 0.5. One that has not passed 1 s stays where it is.
		if(m_bossState != BossState.WaitForPlayer && m_sandVisual != null && m_sandtimer > 1)
		{
			m_sandtimer += dt;
			if(m_sandtimer >= 10.0f)
			{
				m_sandVisual.renderer.material.SetTextureOffset("_MainTex",new Vector2(0.0f, 0.5f));
			}
			else
			{
				m_sandVisual.renderer.material.SetTextureOffset("_MainTex",new Vector2(0.0f, (m_sandtimer/10.0f)*0.5f));
			}
		}

		switch (m_bossState)
		{
		case BossState.Cutscene:
			// The first run starts only after the cutscene focuses the boss and the intro
			// animation has finished.
			if (m_world.m_cutsceneState == CutsceneState.C4_FocusBoss
				&& m_visual.animation.isPlaying == false)
			{
				EnterBossState(BossState.ShowSequence);
			}
		break;
		case BossState.PrepareForSequence:
			m_stateTimer -= dt;

			if (m_stateTimer <= 0.0f)
			{
				EnterBossState(BossState.ShowSequence);
			}
		break;
		case BossState.ShowSequence:
			m_stateTimer -= dt;

			if (m_stateTimer <= 0.0f)
			{
				// Advances to the next colour. Once the index passes the end, the final effect
				// plays, all signals go off and the player's turn begins.
				m_hitPointIndex++;
				if (m_hitPointIndex < m_hitPointSeq.Count)
				{
					//Play animation
					if(m_visual != null)
					{
						switch(m_hitPointSeq[m_hitPointIndex])
						{
						case HitPointType.Red:
							m_visual.animation.Play("SmackRed");
							break;
						case HitPointType.Green:
							m_visual.animation.Play("SmackGreen");
							break;
						case HitPointType.Blue:
							m_visual.animation.Play("SmackBlue");
							break;
						case HitPointType.Yellow:
							m_visual.animation.Play("SmackYellow");
						break;
						}
					}
		
					m_stateTimer = 1.25f;
					for (int i = 0; i < (int)HitPointType.Head; ++i)
					{
						NGUITools.SetActive(m_signals[i].gameObject, i == (int)m_hitPointSeq[m_hitPointIndex]);
					}

					if (m_particles != null && m_particles[(int)m_hitPointSeq[m_hitPointIndex]] != null)
					{
						Transform lastParticles = (Transform)Instantiate(m_particles[(int)m_hitPointSeq[m_hitPointIndex]], m_particlePosition.position, Quaternion.identity );
						Destroy(lastParticles.gameObject, 5);
					}

					SoundMan.Play(m_sndShowColor, m_eyeColors.transform.position);
				}
				else
				{
					if (m_particles != null && m_particles[m_particles.Length-1] != null)
					{
						Transform lastParticles = (Transform)Instantiate(m_particles[m_particles.Length-1], m_particlePosition.position, Quaternion.identity );
						Destroy(lastParticles.gameObject, 5);
					}

					for (int i = 0; i < (int)HitPointType.Head; ++i)
					{
						NGUITools.SetActive(m_signals[i].gameObject, false);
					}
					// Leaving ShowSequence resets m_hitPointIndex to 0, so the player's answer
					// starts at the first colour.
					EnterBossState(BossState.WaitForPlayer);
				}
			}
		break;
		case BossState.WaitForPlayer:
			m_stateTimer -= dt;
			m_sandtimer+= dt;
			if(m_sandVisual != null && m_sandtimer > 1)
			{
				if(m_sandSoundPlayed == false)
				{
					m_sandSoundPlayed = true;
					SoundMan.Play(m_sndHourglass, transform.position);
				}

				if(m_sandtimer >= 10.0f)
				{
					m_sandVisual.renderer.material.SetTextureOffset("_MainTex",new Vector2(0.0f, 0.5f));
				}
				else
				{
					m_sandVisual.renderer.material.SetTextureOffset("_MainTex",new Vector2(0.0f, (m_sandtimer/10.0f)*0.5f));
				}
			}
			if (m_stateTimer <= 0.0f)
			{
				EnterBossState(BossState.Attack);
			}
		break;
		case BossState.ShowHead:
			m_stateTimer -= dt;
			// Timeline of the ten-second window: from 10 s to 8.5 s the head is still, from 8.5 s
			// to 2 s it is raised, below 2 s it drops, and at 0 a new run starts.
			if(m_stateTimer < 2.0f)
			{
				m_visual.animation.Play("DropDown");
				m_headDeltaActive = false;
			}
			else
			if(m_stateTimer < 8.5f)
			{
				m_headDeltaActive = true;
			}
			if (m_stateTimer <= 0.0f)
			{			
				EnterBossState(BossState.PrepareForSequence);
			}
			break;  
		case BossState.Attack:
			m_world.m_camRumbleAmountLF = Mathf.Max (m_world.m_camRumbleAmountLF, 1f);
			m_stateTimer -= dt;
			m_bossAttackSoundTimer += dt;
			if (m_bossAttackSoundTimer > 2.5f && !m_bossAttackSoundPlayed)
			{
				m_bossAttackSoundPlayed = true;
				SoundMan.Play(m_sndCloseDoors, transform.position);
			}

			if (m_stateTimer <= 0.0f)
			{			
				EnterBossState(BossState.PrepareForSequence);
			}
		break;
		case BossState.DoSwitch:
			m_stateTimer -= dt;
			m_bossAttackSoundTimer += dt;
			// The camera rumbles from 0.5 s to 3 s into the switch, the door sound plays at 2.5 s,
			// and every door reopens after 3.2 s.
			if(m_bossAttackSoundTimer > 0.5f &&
				m_bossAttackSoundTimer < 3.0f )
			{
				m_world.m_camRumbleAmountLF = Mathf.Max (m_world.m_camRumbleAmountLF, 1f);
			}
			if (m_bossAttackSoundTimer > 2.5f && !m_bossAttackSoundPlayed)
			{
				m_bossAttackSoundPlayed = true;
				SoundMan.Play(m_sndCloseDoors, transform.position);
			}
			if(m_bossAttackSoundTimer > 3.2f)
			{
				foreach(ControlBossW6Attack attackPoint in m_attackDoors)
				{
					attackPoint.m_opened = true;
				}
			}
			// The state also waits for the Attack animation to end. With a three-colour run,
			// correct presses at indices 0 and 1 lead back to waiting; the third press makes the
			// index 3, equal to Count, so the head opens.
			if (m_stateTimer <= 0.0f && m_visual != null && m_visual.animation.IsPlaying("Attack") == false)
			{
				m_hitPointIndex ++;
				if (m_hitPointIndex == m_hitPointSeq.Count)
				{
					EnterBossState(BossState.ShowHead);
				}
				else
				{
					EnterBossState(BossState.WaitForPlayer);
				}
			}
		break;
		case BossState.GotHit:
			m_stateTimer -= dt;
			// After a hit, the next, longer run starts directly, without the PrepareForSequence
			// pause.
			if (m_stateTimer <= 0.0f && m_visual != null && m_visual.animation.IsPlaying("Hit") == false)
			{	
				EnterBossState(BossState.ShowSequence);
			}
		break;
		}

		float curHeadYPos = 9999999f;
		// g_Misc.InterpolVector3WithFixedTime also returns curHeadYPos. The camera rumbles while
		// that value is above 0.5.
		m_head.position =
			g_Misc.InterpolVector3WithFixedTime(m_head.position,
			                                    m_headInitPos + (m_headDeltaActive ? m_headOpenDeltaPos : Vector3.zero),
		                                        3.0f, out curHeadYPos);



		if(curHeadYPos > 0.5f)
		{	
			m_world.m_camRumbleAmountLF = Mathf.Max (m_world.m_camRumbleAmountLF, 1f);
		}

		// Counts down on every step and can go below zero. Die and Update only test whether it is
		// greater than zero.
		m_bossInvulnerableTime -= dt;
	}

	void Update()
	{
		Transform trans = transform;

		// The body blinks while the boss is invulnerable, but stays fully visible once energy
		// reaches 0.
		Renderer[] renderers = m_bodyVisual.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer rend in renderers) 
		{
			if (rend != null)
			{
				if (m_bossInvulnerableTime <= 0.0f || m_curEnergy == 0)
				{
					rend.enabled = true;
				}
				else
				{
					// The renderers toggle every 1/16 s. At 1.9 s left, (int)30.4 = 30 is even and
					// they are shown; at 1.97 s left, (int)31.52 = 31 is odd and they are hidden.
					rend.enabled = (((int)(m_bossInvulnerableTime*16)&1)==0) ? true : false;
				}
			} 
		}
	}
	void toggleButtonsAndTeleports(bool option)
	{
		m_world.m_teleportsEnabled = option;
		
		toggleButtons(option);
	}
	void toggleButtons(bool option)
	{
		foreach(ControlBossW6WeakPoint button in m_buttons)
		{
			button.Enabled(option);
		}
	}
	/// <summary>
	/// Returns 1 when a press is accepted during WaitForPlayer, whether right or wrong, and 0
	/// otherwise. The weak point plays its Activate animation only on 1. A press counts as correct
	/// when it matches the colour at m_hitPointIndex. On the last colour, Raise and Vulnerable are
	/// queued after Attack.
	/// </summary>
	public int Activate(HitPointType type)
	{
		Console.Log("BOSS ACTIVATE: " + type);
		if (m_bossState == BossState.WaitForPlayer)
		{
	
			if(m_world.m_playerInstance)
				SoundMan.Play(m_sndDoSwitch, m_world.m_playerInstance.transform.position);
			{
				if(m_hitPointIndex < m_hitPointSeq.Count &&  type == m_hitPointSeq[m_hitPointIndex])
				{
					m_lastType = type;
					if(m_visual != null)
					{
						m_visual.animation.Play("Attack");
						if(m_hitPointIndex == m_hitPointSeq.Count-1)
						{
							m_visual.animation.PlayQueued("Raise");
							m_visual.animation.PlayQueued("Vulnerable");
						}
					}
		
					EnterBossState(BossState.DoSwitch);
				}
				else
				{
					EnterBossState(BossState.Attack);
				}
			}

			return 1;
		}
		return 0;
	}

	public override void OnCheatCodeKB()
	{
		// Entering ShowHead first lets Die pass its state check.
		EnterBossState(BossState.ShowHead);
		Die (DieMode.Bomb);
	}

	public override int Die(DieMode mode)
	{
		Console.Log("BOSS DIE");
		// A hit counts only during ShowHead, outside the two-second invulnerability, and while
		// energy remains.
		if (m_bossInvulnerableTime > 0.0f || m_curEnergy == 0 || m_bossState != BossState.ShowHead)
		{
			return 0;
		}

		m_bossInvulnerableTime = 2;
		m_headDeltaActive = false;
		if (m_curEnergy > 0)
		{
			m_curEnergy--;
		}

		if (mode == DieMode.Shock)
		{
			SoundMan.Play(m_sound.m_shockHit, transform.position);
		}

		if (m_curEnergy == 0)
		{
			SoundMan.Play(m_sndDeath, transform.position);

			// The victory reward is 1000 points times the value of g_AllWorlds.GetSelWorldNum(); a
			// value of 3 gives 3000.
			m_world.GiveRewards(PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(), transform,
				1, Localization.Localize("Plume_Victory"));
			
			m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
			
			if (m_visual && m_visual.animation)
			{
				m_visual.animation.Play("Die");
			}

			// If the body has an AnimDeath, it takes over and this component stops updating.
			// Otherwise the boss object is destroyed.
			if (m_bodyVisual != null &&
				m_bodyVisual.GetComponent<AnimDeath>() != null)
			{
				enabled = false;
				m_bodyVisual.GetComponent<AnimDeath>().enabled = true;
			}
			else
			{
				Destroy(gameObject);
			}
		}
		else
		{
			if (m_visual && m_visual.animation)
			{
				m_visual.animation.Play("Hit");
			}
			SoundMan.Play(m_sndHit, transform.position);
			// Leaving ShowHead also turns off the vulnerable effect.
			EnterBossState(BossState.GotHit);
		}
		
		return 1;
	}
};
