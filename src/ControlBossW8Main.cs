/*
 * Runs a three-phase boss fight as a state machine ticked from FixedUpdate. InitBoss enters the
 * intro cutscene, each fight state enables one behaviour from m_behaviors, and PartEnd moves to
 * the next state until the closing cutscene calls WinBossFight. EnterBossState calls
 * LeaveBossState before switching, and LeaveBossState disables the finished behaviour and
 * increments m_currentPart, so that counter indexes both m_behaviors and m_bossPartPosition.
 * m_animTimer, m_partBegan and m_destroyedGround are shared by all states and reset on
 * transitions, while DestroyGround hides one strip of floor rows per phase and RestoreGround shows
 * them all again.
 */
using System;
using UnityEngine;

internal class ControlBossW8Main : ControlBoss
{
	/// <summary>
	/// States are listed in the order the fight enters them. Null is set only by InitBoss so that
	/// the first transition has nothing to leave.
	/// </summary>
	public enum BossState
	{
		Null,
		CutsceneBegin,
		Part1,
		Part2,
		Part3,
		CutSceneEnd
	}

	public BossState m_bossState;

	public Transform m_eyePivot;

	public Transform m_eyePrefab;

	/// <summary>
	/// Created in Start from m_eyePrefab rather than placed as a child, so SetVisible on the boss
	/// does not reach it. It is destroyed and set to null by the final PartEnd.
	/// </summary>
	[HideInInspector]
	public ControlBossW8WeakPoint m_eye;

	public ParticleSystem m_particleHit;

	public Transform m_particlePrefab;

	public Behaviour[] m_behaviors;

	[HideInInspector]
	public bool m_isVulnerable;

	/// <summary>
	/// Holds 0, 1 and 2 during the three fight parts and reaches 3 in CutSceneEnd, where it still
	/// indexes m_bossPartPosition.
	/// </summary>
	public int m_currentPart;

	/// <summary>
	/// Guards the one-time start of each state inside FixedUpdate. Every EnterBossState case clears
	/// it.
	/// </summary>
	private bool m_partBegan;

	private bool m_destroyedGround;

	private bool m_isCloudInPosition;

	public Transform m_groundParticles;

	/// <summary>
	/// The player x the cloud platform was last moved to. A change triggers another move on the
	/// next tick.
	/// </summary>
	private float m_lastPlayerXPos;

	private float m_animTimer;

	private bool m_moveEye;

	public AudioClip m_sndSniff;

	private bool m_sndSniffPlayed;

	public AudioClip m_sndDestroyGround;

	public AudioClip m_sndEyeDown;

	public AudioClip m_sndEyeUp;

	public AudioClip m_sndTired;

	public AudioClip m_sndAngry;

	private bool m_part3SoundEyeUpPlayed;

	private bool m_part3SoundEyeDownPlayed;

	public override void Start()
	{
		base.Start();
		// The eye is spawned at the origin and hidden. The cutscene timings in FixedUpdate reveal
		// it and UpdateEye moves it onto the pivot.
		Transform obj = (Transform)UnityEngine.Object.Instantiate(m_eyePrefab, Vector3.zero, Quaternion.Euler(0f, 0f, 0f));
		m_eye = obj.GetComponent<ControlBossW8WeakPoint>();
		m_eye.SetVisible(false);
		m_eye.m_main = this;
		// Re-enables every interior Floor and Roof renderer, so the arena starts whole.
		RestoreGround();
	}

	public void UpdateEye()
	{
		m_eye.transform.position = m_eyePivot.position;
	}

	public void SetVisible(bool option)
	{
		// Toggles every renderer under the boss hierarchy.
		Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
		Renderer[] array = componentsInChildren;
		foreach (Renderer renderer in array)
		{
			renderer.enabled = option;
		}
	}

	public override void InitBoss()
	{
		Console.Log("INIT BOSS!");
		base.InitBoss();
		// With Null as the current state, the LeaveBossState call made inside EnterBossState
		// matches no case, so no behaviour is disabled and m_currentPart stays at 0.
		m_bossState = BossState.Null;
		EnterBossState(BossState.CutsceneBegin);
	}

	public override void FinishBoss()
	{
		base.FinishBoss();
	}

	public void PartEnd()
	{
		// Parts 0 and 1 play their leave animation and advance a state. Any other value ends the
		// fight with the death animation, a burst of 10 particles at the eye and removal of the
		// eye.
		if (m_currentPart == 0)
		{
			m_visual.animation.Play("Phase01_GoAway");
			SoundMan.Play(m_sndAngry, base.transform.position);
			EnterBossState(BossState.Part2);
		}
		else if (m_currentPart == 1)
		{
			m_visual.animation.Play("Phase02_GoAway");
			SoundMan.Play(m_sndAngry, base.transform.position);
			EnterBossState(BossState.Part3);
		}
		else
		{
			m_visual.animation.Play("Phase03_End");
			SoundMan.Play(m_sndDeath, base.transform.position);
			if (m_particlePrefab != null)
			{
				for (int i = 0; i < 10; i++)
				{
					UnityEngine.Object.Instantiate(m_particlePrefab.gameObject, m_eye.transform.position, Quaternion.Euler(Vector3.zero));
				}
			}
			if (m_eye != null)
			{
				UnityEngine.Object.Destroy(m_eye.gameObject);
				m_eye = null;
			}
			EnterBossState(BossState.CutSceneEnd);
		}
	}

	public void RestoreGround()
	{
		// Skips the first and last grid rows. Object names pad both indices to three digits, so
		// column 5 and row 12 give "Floor_005_012".
		for (int i = 1; i < m_world.m_gridH - 1; i++)
		{
			for (int j = 0; j < m_world.m_gridW; j++)
			{
				GameObject gameObject = GameObject.Find("Floor_" + j.ToString("D3") + "_" + i.ToString("D3"));
				GameObject gameObject2 = GameObject.Find("Roof_" + j.ToString("D3") + "_" + i.ToString("D3"));
				if ((bool)gameObject && (bool)gameObject.GetComponent<Renderer>())
				{
					gameObject.GetComponent<Renderer>().enabled = true;
				}
				if ((bool)gameObject2 && (bool)gameObject2.GetComponent<Renderer>())
				{
					gameObject2.GetComponent<Renderer>().enabled = true;
				}
			}
		}
	}

	public void DestroyGround()
	{
		LevelData selLevel = g_AllLevels.GetSelLevel();
		LevelLayer iALayer = selLevel.GetIALayer();
		LevelLayer sceneryLayer = selLevel.GetSceneryLayer();
		// Mathf.Max raises the camera rumble to at least 1 without lowering a stronger rumble
		// already running.
		m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1f);
		m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 1f);
		SoundMan.Play(m_sndDestroyGround, base.transform.position);
		int num = 0;
		bool flag = false;
		bool flag2 = false;
		// Scans column 0 of each interior row. A row whose IA tile is 80 and whose scenery tile is
		// 1, 6 or 12 is a marker. Markers pair up to bound strips, and strip number
		// m_currentPart-1 is removed, including both of its markers. For example, with markers on
		// rows 3, 6, 10 and 14 and m_currentPart 2, rows 3 to 6 are skipped and num becomes 1,
		// then rows 10 to 14 are destroyed.
		for (int i = 1; i < m_world.m_gridH - 1; i++)
		{
			if (iALayer.m_tiles[i, 0] == 80 && (sceneryLayer.m_tiles[i, 0] == 1 || sceneryLayer.m_tiles[i, 0] == 6 || sceneryLayer.m_tiles[i, 0] == 12))
			{
				if (flag)
				{
					flag = false;
					if (flag2)
					{
						DestroyGroundStrip(i);
						break;
					}
					num++;
					continue;
				}
				flag = true;
			}
			// An opening marker falls through to here as well, so the marker row itself is
			// destroyed with the rows that follow it.
			if (flag && num == m_currentPart - 1)
			{
				DestroyGroundStrip(i);
				flag2 = true;
			}
		}
	}

	public void DestroyGroundStrip(int tile_y)
	{
		Vector3 zero = Vector3.zero;
		// Column 4 sets where the dust effect spawns. Vector3.zero stands for no cell, and in that
		// case the effect is skipped.
		if (m_world.m_grid[tile_y, 4] != null)
		{
			zero = m_world.m_grid[tile_y, 4].m_gridPos.GridToVector3();
		}
		if (m_groundParticles != null && zero != Vector3.zero)
		{
			UnityEngine.Object.Instantiate(m_groundParticles.gameObject, zero, Quaternion.Euler(Vector3.zero));
		}
		// Only non-null cells are destroyed, and their Floor and Roof renderers are hidden. Rows
		// without cells keep their visuals.
		for (int i = 0; i < m_world.m_gridW; i++)
		{
			if (m_world.m_grid[tile_y, i] != null)
			{
				m_world.m_grid[tile_y, i].Destroy();
				GameObject gameObject = GameObject.Find("Floor_" + i.ToString("D3") + "_" + tile_y.ToString("D3"));
				GameObject gameObject2 = GameObject.Find("Roof_" + i.ToString("D3") + "_" + tile_y.ToString("D3"));
				if ((bool)gameObject && (bool)gameObject.GetComponent<Renderer>())
				{
					gameObject.GetComponent<Renderer>().enabled = false;
				}
				if ((bool)gameObject2 && (bool)gameObject2.GetComponent<Renderer>())
				{
					gameObject2.GetComponent<Renderer>().enabled = false;
				}
			}
		}
	}

	private void EnterBossState(BossState newState)
	{
		Console.Log("EnterBossState: " + newState);
		LeaveBossState(m_bossState);
		m_bossState = newState;
		// Switches on the new state. The state being left was already handled by LeaveBossState.
		switch (m_bossState)
		{
		case BossState.CutsceneBegin:
			m_world.m_bossFight.m_bossFocusDeltaPos = new Vector3(1f, 1.5f, -1.5f);
			m_world.m_cutsceneFocusBossTime = 1.95f;
			// m_currentPart is 0 here on the first InitBoss.
			base.transform.position = m_world.m_bossFight.m_bossPartPosition[m_currentPart].position;
			SetVisible(false);
			break;
		case BossState.Part1:
			m_behaviors[m_currentPart].enabled = true;
			// The energy bar spans the sum of all three parts' energy. Only Part1 refills
			// m_curEnergy, so later parts continue from what remains.
			m_maxEnergy = ((ControlBossW8Part1)m_behaviors[0]).m_stateMaxEnergy + ((ControlBossW8Part2)m_behaviors[1]).m_stateMaxEnergy + ((ControlBossW8Part3)m_behaviors[2]).m_stateMaxEnergy;
			m_curEnergy = m_maxEnergy;
			m_world.m_userInterface.SendMessage("UpdateBossHUD");
			m_partBegan = false;
			RestrictPlayerFlight(38);
			break;
		case BossState.Part2:
			m_world.m_bossFight.m_bossFocusDeltaPos = new Vector3(0f, 5f, 0f);
			m_behaviors[m_currentPart].enabled = true;
			m_world.m_userInterface.SendMessage("UpdateBossHUD");
			m_partBegan = false;
			RestrictPlayerFlight(53);
			break;
		case BossState.Part3:
			m_behaviors[m_currentPart].enabled = true;
			m_world.m_userInterface.SendMessage("UpdateBossHUD");
			m_partBegan = false;
			RestrictPlayerFlight(73);
			break;
		case BossState.CutSceneEnd:
			m_partBegan = false;
			RestrictPlayerFlight(91);
			break;
		}
	}

	private void LeaveBossState(BossState newState)
	{
		// Switches on m_bossState, which still holds the state being left because EnterBossState
		// calls this before overwriting it.
		switch (m_bossState)
		{
		case BossState.CutsceneBegin:
			break;
		case BossState.Part1:
			m_behaviors[m_currentPart].enabled = false;
			m_destroyedGround = false;
			m_currentPart++;
			m_partBegan = false;
			m_animTimer = 0f;
			break;
		case BossState.Part2:
			m_behaviors[m_currentPart].enabled = false;
			m_destroyedGround = false;
			m_currentPart++;
			m_animTimer = 0f;
			// Coming out of Part2, the boss and eye are shown and the eye's fire is turned off
			// before Part3 starts.
			SetVisible(true);
			m_eye.SetVisible(true);
			m_eye.SetFire(false);
			break;
		case BossState.Part3:
			m_behaviors[m_currentPart].enabled = false;
			m_destroyedGround = false;
			m_currentPart++;
			m_animTimer = 0f;
			break;
		case BossState.CutSceneEnd:
			m_animTimer = 0f;
			break;
		}
	}

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		switch (m_bossState)
		{
		// Intro timeline: the intro animation starts and the boss appears at 1.2 s. The eye shows
		// after 1.7 s while the intro plays, and the sniff sounds once after 3.5 s. Part1 begins
		// when the world cutscene reaches C4_FocusPlayer.
		case BossState.CutsceneBegin:
			UpdateEye();
			m_animTimer += fixedDeltaTime;
			if (m_animTimer >= 1.2f && !m_partBegan)
			{
				m_partBegan = true;
				m_visual.animation.Play("Phase01_Intro");
				SetVisible(true);
			}
			if (m_visual.animation.IsPlaying("Phase01_Intro") && m_animTimer > 1.7f)
			{
				m_eye.SetVisible(true);
			}
			if (m_animTimer > 3.5f && !m_sndSniffPlayed)
			{
				SoundMan.Play(m_sndSniff, base.transform.position);
				m_sndSniffPlayed = true;
			}
			if (m_world.m_cutsceneState == CutsceneState.C4_FocusPlayer)
			{
				EnterBossState(BossState.Part1);
			}
			break;
		case BossState.Part1:
			if (!m_partBegan)
			{
				((ControlBossW8Part1)m_behaviors[0]).StartFight();
				m_partBegan = true;
			}
			break;
		case BossState.Part2:
			if (!m_partBegan)
			{
				UpdateEye();
				// Until the part begins, wing flight is cancelled on every tick and the cloud
				// platform is kept under the player's x.
				if (g_Globals.m_gadget == Gadget.Wings && m_world.m_playerInstance != null)
				{
					m_world.m_playerInstance.m_isFlying = false;
				}
				if (!m_isCloudInPosition || (m_world.m_playerInstance != null && m_lastPlayerXPos != m_world.m_playerInstance.transform.position.x))
				{
					GameObject gameObject = GameObject.Find("CloudPlatform(Clone)");
					if (gameObject != null)
					{
						gameObject.transform.position = new Vector3(m_world.m_playerInstance.transform.position.x, gameObject.transform.position.y);
						m_isCloudInPosition = true;
						m_lastPlayerXPos = m_world.m_playerInstance.transform.position.x;
					}
				}
				// The fight starts when the world cutscene focuses the boss, and the boss jumps to
				// this part's position.
				if (m_world.m_cutsceneState == CutsceneState.C4_FocusBoss)
				{
					((ControlBossW8Part2)m_behaviors[1]).StartFight();
					m_visual.animation.Play("Phase02_Intro");
					m_partBegan = true;
					base.transform.position = m_world.m_bossFight.m_bossPartPosition[m_currentPart].position;
				}
			}
			// The timer counts from the reset in LeaveBossState. Ground strip 0 is destroyed at
			// 0.866 s, and the eye is hidden until 4 s and shown until 5 s. After 5 s its
			// visibility is no longer set here.
			m_animTimer += fixedDeltaTime;
			if (m_animTimer >= 0.866f && !m_destroyedGround)
			{
				DestroyGround();
				m_destroyedGround = true;
			}
			if (m_animTimer < 5f)
			{
				if (m_animTimer >= 4f)
				{
					m_eye.SetVisible(true);
				}
				else
				{
					m_eye.SetVisible(false);
				}
			}
			break;
		case BossState.Part3:
			if (!m_partBegan)
			{
				if (!m_part3SoundEyeUpPlayed)
				{
					SoundMan.Play(m_sndEyeUp, base.transform.position);
					m_part3SoundEyeUpPlayed = true;
				}
				if (m_eye.m_isDeadly)
				{
					m_eye.m_isDeadly = false;
				}
				m_eye.transform.position = Vector3.Lerp(m_eye.transform.position, m_eyePivot.position, m_animTimer * 0.05f);
				if (g_Globals.m_gadget == Gadget.Wings && m_world.m_playerInstance != null)
				{
					m_world.m_playerInstance.m_isFlying = false;
				}
				if (m_world.m_cutsceneState == CutsceneState.C4_FocusBoss)
				{
					((ControlBossW8Part3)m_behaviors[2]).StartFight();
					m_partBegan = true;
					UpdateEye();
					m_eye.SetVisible(false);
					m_visual.animation.Play("Phase03_Intro");
					SoundMan.Play(m_sndCutscene, base.transform.position);
					base.transform.position = m_world.m_bossFight.m_bossPartPosition[m_currentPart].position;
				}
			}
			else
			{
				// Eye timeline while the intro plays: hidden up to 3.5 s, shown until 6.5 s. After
				// 6.5 s the timer resets to 0 and m_moveEye is set.
				if (m_animTimer < 6.5f && !m_moveEye)
				{
					if (m_animTimer <= 3.5f)
					{
						m_eye.SetVisible(false);
					}
					else
					{
						m_eye.SetVisible(true);
					}
				}
				if (m_visual.animation.IsPlaying("Phase03_Intro") && m_animTimer > 6.5f)
				{
					if (!m_part3SoundEyeDownPlayed)
					{
						SoundMan.Play(m_sndEyeDown, base.transform.position);
						m_part3SoundEyeDownPlayed = true;
					}
					m_moveEye = true;
					m_animTimer = 0f;
				}
				if (m_visual.animation.IsPlaying("Phase03_Intro"))
				{
					// Running at 0.75 speed, the timer brings the eye from the pivot to the Part3
					// behaviour's start cell in about 1.33 s, after which Lerp clamps at the
					// target.
					m_animTimer += fixedDeltaTime * 0.75f;
					m_eye.transform.position = Vector3.Lerp(m_eyePivot.position, ((ControlBossW8Part3)m_behaviors[2]).m_startPosition.GridToVector3(), m_animTimer);
				}
				SetVisible(true);
			}
			// Until m_moveEye is set, this snaps the eye back to the pivot and overrides the lerp
			// above.
			if (!m_moveEye)
			{
				UpdateEye();
			}
			if (!m_visual.animation.IsPlaying("Phase03_Intro"))
			{
				m_animTimer += fixedDeltaTime;
				// Ground strip 1 is removed along with the cloud platform, so a player standing on
				// it is no longer supported.
				if (m_animTimer >= 0.866f && !m_destroyedGround)
				{
					DestroyGround();
					GameObject gameObject2 = GameObject.Find("CloudPlatform(Clone)");
					if (gameObject2 != null)
					{
						ControlCloud component = gameObject2.GetComponent<ControlCloud>();
						if ((bool)component)
						{
							component.DestroyCloud();
						}
					}
					m_destroyedGround = true;
				}
			}
			break;
		case BossState.CutSceneEnd:
			m_animTimer += fixedDeltaTime;
			// At 1.56 s the last strip is removed, particles burst at the boss, and the boss moves
			// to m_bossPartPosition[3].
			if (!m_destroyedGround && m_animTimer > 1.56f)
			{
				DestroyGround();
				m_destroyedGround = true;
				if (m_particlePrefab != null)
				{
					for (int i = 0; i < 10; i++)
					{
						UnityEngine.Object.Instantiate(m_particlePrefab.gameObject, base.transform.position, Quaternion.Euler(Vector3.zero));
					}
				}
				m_partBegan = true;
				base.transform.position = m_world.m_bossFight.m_bossPartPosition[m_currentPart].position;
			}
			if (m_animTimer < 3f && g_Globals.m_gadget == Gadget.Wings && m_world.m_playerInstance != null)
			{
				m_world.m_playerInstance.m_isFlying = false;
			}
			// After 4.56 s the win is reported, with the star placed at m_giveStarPosition.
			if (m_animTimer > 4.56f)
			{
				m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
			}
			break;
		}
	}

	private void Update()
	{
	}

	public override void PlayerHit()
	{
	}

	public override int Die(DieMode mode)
	{
		Console.Log("BOSS DIE");
		// Hits are passed to the current part's behaviour only while vulnerable or from a bomb.
		// Otherwise, or when m_currentPart is outside 0 to 2, the result is 0.
		if (m_isVulnerable || mode == DieMode.Bomb)
		{
			if (m_currentPart == 0)
			{
				return ((ControlBossW8Part1)m_behaviors[m_currentPart]).Die(mode);
			}
			if (m_currentPart == 1)
			{
				return ((ControlBossW8Part2)m_behaviors[m_currentPart]).Die(mode);
			}
			if (m_currentPart == 2)
			{
				return ((ControlBossW8Part3)m_behaviors[m_currentPart]).Die(mode);
			}
		}
		return 0;
	}

	private void OnDestroy()
	{
	}

	public void ContinueBossFight()
	{
		Console.Log("ContinueBossFight");
	}
}
