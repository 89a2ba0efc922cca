/*
 * Runs a lava boss fight as a timed state machine driven from FixedUpdate. A cutscene leads into
 * repeated cycles: in Attack, pipes fire fireball patterns and the lava target rises one step per
 * volley; in Waiting, the boss is open to stomps; WaitToAttack leads back to Attack.
 * EnterBossState always runs LeaveBossState for the outgoing state before setting up the new one.
 * Die spends one energy point, clears fireballs and either ends the fight or enters GotHit.
 * Fireball spawning, lava level and lava sound volume are separate per-step updates that read
 * fields the states set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlBossW7 : ControlBoss
{
    /// <summary>
    /// Null has no setup, update or cleanup case of its own and serves as the starting and final
    /// state.
    /// </summary>
    public enum BossState
    {
        Null,
        Cutscene,
        WaitToAttack,
        Attack,
        Waiting,
        GotHit,
    }

    public AudioClip m_sndLaugh;
    public AudioClip m_sndUpset;
    public AudioClip m_sndEureka;
    public AudioClip m_sndSit;
    public Transform m_fireballPrefab;
    public Transform m_charVisual;
    public Transform m_charRenderer;
    public Transform[] m_pipes;
    public AudioClip[] m_fireballSounds;

    private int m_lavaPositionsIndex;
    /// <summary>
    /// Lava target depths, used as negated world y and picked by m_lavaPositionsIndex; an index at
    /// the last entry or beyond makes the lava drain instead of being held.
    /// </summary>
    private int[] m_lavaPositions = { 78, 82, 87, 91, 96  };
    public BossState m_bossState;
    public float m_stateTimer;
    /// <summary>
    /// Seconds left of the post-hit grace period; Die sets it to 2, each physics step counts it
    /// down, and Update blinks the boss from it.
    /// </summary>
    [HideInInspector] public float m_bossInvulnerableTime;
    /// <summary>
    /// Blocks damage regardless of the timer; Waiting and the cheat path are the only places that
    /// clear it.
    /// </summary>
    [HideInInspector] public bool m_bossInvulnerable = true;

    private int m_fireballListIndex;
    /// <summary>
    /// Patterns built by SetupFireballs; each entry is a column x from -3 to 3, and
    /// m_fireballListIndex cycles through the patterns across volleys.
    /// </summary>
    private List<int[]> m_fireballsList = new List<int[]>();
    /// <summary>
    /// Position of the next shot within the current pattern; -1 together with a negative
    /// m_fireballItemTimer means no volley is running.
    /// </summary>
    private int m_fireballItemIndex = -1;
    private float m_fireballItemTimer = -1.0f;
    private float m_fireballRate = 0.5f;
    private float m_animTimer = 0.5f;

    private int m_frameCount = 0;
	private bool m_startAnim = false;
    private bool m_soundPlayed = false;
    private bool m_soundSitPlayed = false;
    private float m_lavaVolume = 1.0f;

    public override void Start()
    {
        Console.Log("START BOSS!");
        base.Start();
    }

    /// <summary>
    /// Rebuilds the patterns for the current energy, with longer patterns overall as energy drops.
    /// Resets to the first pattern but leaves m_fireballItemTimer alone, so nothing fires until
    /// ThrowFireballs runs.
    /// </summary>
    private void SetupFireballs()
    {
        m_fireballsList.Clear();
        m_fireballListIndex = 0;
        m_fireballItemIndex = 0;

        if (m_curEnergy == m_maxEnergy)
        {
            m_fireballsList.Add(new int[] { 3, 0, -3 });
            m_fireballsList.Add(new int[] { -2, 2, 0 });
            m_fireballsList.Add(new int[] { 1, 0, -1 });
        }
        else if (m_curEnergy == (m_maxEnergy - 1))
        {
            m_fireballsList.Add(new int[] { -3, 2, -2, 3 });
            m_fireballsList.Add(new int[] { 3, -2, 0, 2, -3 });
            m_fireballsList.Add(new int[] { -2, -1, 1, 2 });
        }
        else if (m_curEnergy == (m_maxEnergy - 2))
        {
            m_fireballsList.Add(new int[] { 0, 1, -1, 2, -2 });
            m_fireballsList.Add(new int[] { 3, -3, 1, -1 });
            m_fireballsList.Add(new int[] { 0, -1, 1, -2, 2 });
        }
        else
        {
            m_fireballsList.Add(new int[] { -3, -2, -1, 0, 1, 2 });
            m_fireballsList.Add(new int[] { 3, 1, -1, -3 });
            m_fireballsList.Add(new int[] { 3, 2, 1, 0, -1, -2 });
        }
    }

    /// <summary>
    /// Clears fireballs from an earlier attempt, then sets Null so EnterBossState has no old-state
    /// cleanup to run before the cutscene starts.
    /// </summary>
    public override void InitBoss()
    {
        Console.Log("INIT BOSS!");
        base.InitBoss();

        m_world.RemoveAllEntities<ControlBossW7Fireball>(true, m_world.m_entitiesRoot);
        SetupFireballs();
        m_bossState = BossState.Null;
        EnterBossState(BossState.Cutscene);
    }

    private void OnDestroy()
    {
        // Fireballs are parented under the world's entity root rather than the boss, so they are
        // swept here when the boss goes away.
        if (m_world)
        {
            m_world.RemoveAllEntities<ControlBossW7Fireball>(true, m_world.m_entitiesRoot);
        }
    }

    public override void FinishBoss()
    {
        base.FinishBoss();
        // Switching to Null runs the active state's cleanup, such as stopping a volley or hiding
        // the vulnerable effect, and the state switch in FixedUpdate then does nothing.
        EnterBossState(BossState.Null);
    }

    /// <summary>
    /// Starts a volley from the current pattern's first entry, spaced fireRate seconds apart, and
    /// raises the lava one step. The index stops at the last entry: from 3 it goes to 4 and then
    /// stays 4, the value Attack waits for.
    /// </summary>
    private void ThrowFireballs(float fireRate)
    {
        m_fireballItemTimer = 0.0f;
        m_fireballItemIndex = 0;
        m_fireballRate = fireRate;

        m_lavaPositionsIndex++;
        // Starting above 1 keeps the lava sound at full volume for the first half second, since
        // the spawner subtracts dt and the output is capped at 1.
        m_lavaVolume = 1.5f;
        if (m_lavaPositionsIndex > (m_lavaPositions.Length - 1))
        {
            m_lavaPositionsIndex = m_lavaPositions.Length - 1;
        }
    }

    /// <summary>
    /// Ends the running volley; fireballs already in flight are removed only when asked, as Die
    /// does after a hit.
    /// </summary>
    private void StopFireballs(bool destroyFlyingFireballs)
    {
        if (destroyFlyingFireballs)
        {
            m_world.RemoveAllEntities<ControlBossW7Fireball>(true, m_world.m_entitiesRoot);
        }
        m_fireballItemTimer = -1.0f;
        m_fireballItemIndex = -1;
    }

    private void EnterBossState(BossState newState)
    {
        Console.Log("EnterBossState: " + newState);
        // Kept so the Attack case can tell whether it follows a hit.
        BossState oldState = m_bossState;
        LeaveBossState(m_bossState);
        m_bossState = newState;
        switch (m_bossState)
        {
            case BossState.Cutscene:
                m_animTimer = 0.0f;
                m_soundSitPlayed = false;
                m_world.m_cutsceneFocusBossTime = 11.0f;
                // An index equal to the length makes the lava updates drain until the cutscene
                // hands over.
                m_lavaPositionsIndex = m_lavaPositions.Length;
                break;
            case BossState.WaitToAttack:
                m_bossInvulnerable = true;
                m_stateTimer = 3.0f;
                break;
            case BossState.Attack:
                m_lavaVolume = 1.0f;
                SetupFireballs();
                // After a hit, Die has already queued Play behind Hit and Sit, so it is not queued
                // again.
                if (oldState != BossState.GotHit)
                {
                    m_visual.animation.PlayQueued("Play");
                }
                // The first volley comes after 4 seconds; later ones every 10 seconds from the
                // reset in FixedUpdate.
                m_stateTimer = 4.0f;
                SoundMan.Play(m_sndLaugh, transform.position);
                break;
            case BossState.Waiting:
                m_soundPlayed = false;
                m_soundSitPlayed = false;
                m_bossInvulnerable = false;
                m_visual.animation.Play("Up");
                m_visual.animation.PlayQueued("OpenGuard");
                m_lavaPositionsIndex = m_lavaPositions.Length;
                m_lavaVolume = 1.0f;
                // From these 10 seconds: upset sound below 8, Eureka and teleports back below 3,
                // sit sound below 1, then WaitToAttack at 0.
                m_stateTimer = 10.0f;
                SetVunerableFX(true);
                break;
            case BossState.GotHit:
                m_bossInvulnerable = true;
                m_soundSitPlayed = false;
                m_lavaPositionsIndex = m_lavaPositions.Length;
                // Mathf.Max keeps a stronger rumble already set instead of lowering it.
                m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1.0f);
                m_stateTimer = 4.0f;
                break;
        }
    }

    private void LeaveBossState(BossState newState)
    {
        // Keyed on m_bossState, which still holds the outgoing state when EnterBossState calls
        // this.
        switch (m_bossState)
        {
            case BossState.Cutscene:
                m_startAnim = false;
                break;
            case BossState.WaitToAttack:
                // Attack begins with the lava at the first depth.
                m_lavaPositionsIndex = 0;
                break;
            case BossState.Attack:
                m_lavaPositionsIndex = m_lavaPositions.Length;
                // Timer and item index are cleared, but fireballs in flight keep going.
                StopFireballs(false);
                break;
            case BossState.Waiting:
                m_startAnim = false;
                SetVunerableFX(false);
                break;
            case BossState.GotHit:
                break;
        }
    }

    private void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        // Boss State
        switch (m_bossState)
        {
            case BossState.Cutscene:
                m_animTimer += dt;
                // Intro plays once after 2.3 seconds, with sound cues at 5.3 and 9 seconds; each
                // flag stops its step from repeating on later physics steps.
                if (m_animTimer > 2.3f && m_visual.animation && !m_startAnim)
                {
					m_visual.animation.Play("Intro");
                    m_visual.animation.PlayQueued("Sit");
					m_startAnim = true;
				}
                if (m_animTimer > 5.3f && !m_soundPlayed)
                {
                    m_soundPlayed = true;
					SoundMan.Play(m_sndCutscene, transform.position);
				}
                if (m_animTimer > 9.0f && !m_soundSitPlayed)
                {
                    m_soundSitPlayed = true;
                    SoundMan.Play(m_sndSit, transform.position);
                }
                // The world's cutscene reaching C4_WaitBoss ends the intro; the boss goes straight
                // to Attack, skipping WaitToAttack, and starts the character's AudioSource whose
                // volume follows m_lavaVolume.
                if (m_world.m_cutsceneState == CutsceneState.C4_WaitBoss)
                {
                    m_lavaPositionsIndex = 0;
                    AudioSource bossSound = m_charVisual.gameObject.GetComponent<AudioSource>();
                    if (!bossSound.isPlaying)
                    {
                        bossSound.Play();
                    }
                    EnterBossState(BossState.Attack);
                }
                break;
            case BossState.WaitToAttack:
                m_stateTimer -= dt;
                if (m_stateTimer < 1.5f)
                {
                    m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1);
                }
                if (m_stateTimer <= 0.0f)
                {
                    EnterBossState(BossState.Attack);
                }
                break;
            case BossState.Attack:
                m_stateTimer -= dt;
                // Teleports switch off once 1 second of the opening 4 has passed and stay off
                // until Waiting or the end of GotHit turns them back on.
                if (m_stateTimer <= 3.0f)
                {
                    m_world.m_teleportsEnabled = false;
                }
                if (m_stateTimer <= 0.0f)
                {
                    m_stateTimer = 10.0f;
                    ThrowFireballs(0.75f);
                    // ThrowFireballs has just raised the lava index; with five depths the fourth
                    // timeout reaches the last entry and the boss opens up.
                    if (m_lavaPositionsIndex == (m_lavaPositions.Length - 1))
                    {
                        EnterBossState(BossState.Waiting);
                    }
                }
                break;
            case BossState.Waiting:
                m_stateTimer -= dt;
                if (m_stateTimer < 8.0f && !m_soundPlayed)
                {
                    if (m_sndUpset)
                    {
                        SoundMan.Play(m_sndUpset, transform.position);
                    }
                    m_soundPlayed = true;
                }
                // After the upset sound the lava sound fades from 1 to silence over about one
                // second.
                if (m_soundPlayed)
                {
                    m_lavaVolume -= dt;
                }
                if (m_stateTimer < 3.0f && !m_startAnim)
                {
					m_visual.animation.Play("Eureka");
					if (m_sndCutscene)
					{
                        SoundMan.Play(m_sndCutscene, transform.position);
					}
					m_startAnim = true;
                    m_world.m_teleportsEnabled = true;
				}
                if (m_stateTimer < 1.0f && !m_soundSitPlayed)
                {
                    m_soundSitPlayed = true;
                    SoundMan.Play(m_sndSit, transform.position);
                }
                if (m_stateTimer <= 0.0f)
                {
                    EnterBossState(BossState.WaitToAttack);
                }
                break;
            case BossState.GotHit:
                m_stateTimer -= dt;
                if (m_stateTimer <= 1.0f && !m_soundSitPlayed)
                {
                    m_soundSitPlayed = true;
                    SoundMan.Play(m_sndSit, transform.position);
                }
                if (m_stateTimer <= 0.0f)
                {
                    m_world.m_teleportsEnabled = true;
                    EnterBossState(BossState.WaitToAttack);
                }
                break;
        }

        // Collision Logic
        if (m_bossInvulnerableTime <= 0.0f && m_bossState == BossState.Waiting)
        {
            // While the boss is Waiting and out of its grace period, each player within
            // m_damageHitRadius is checked; the mask selects layer 10 only.
            LayerMask mask = 1024;
            Collider[] overlaps = Physics.OverlapSphere(m_visual.position, m_damageHitRadius, mask);
            for (int i = 0; i < overlaps.Length; i++)
            {
                ControlPlayer player = overlaps[i].gameObject.GetComponent<ControlPlayer>();
                if (player != null)
                {
                    // An airborne player above the visual's centre bounces up and costs the boss a
                    // point; continue skips the kill so the stomper survives, and any other
                    // touching player dies.
                    if (!player.m_onGround && player.transform.position.y > m_visual.position.y)
                    {
                        player.rigidbody.AddRelativeForce(new Vector3(0, 1200, 0));
                        Die(DieMode.SmashCharacter);
						continue;
                    }

                    SoundMan.Play(m_sound.m_beat, transform.position);
                    player.Die(DieMode.SmashCharacter);
                }
            }
        }

        // Complex Spawner Update
        if ((m_fireballItemTimer >= 0.0f) && (m_fireballItemIndex >= 0))
        {
            // Counts down the gap to the next shot and fades the lava sound from the 1.5 set by
            // ThrowFireballs.
            m_fireballItemTimer -= dt;

            m_lavaVolume -= dt;

            if (m_fireballItemTimer < 0.0f)
            {
                // Pick next from list
                int fireballListIndex = m_fireballListIndex % m_fireballsList.Count;
                // Patterns repeat round-robin, so with three patterns the fourth volley reuses the
                // first. Adding 3 maps x from -3..3 onto indices 0..6 of m_fireballSounds and
                // m_pipes; x = -2 uses entry 1, and the fireball spawns at that x at the boss's
                // height.
                int fireballItem = m_fireballsList[fireballListIndex][m_fireballItemIndex];
                Vector3 pos = new Vector3(fireballItem, transform.position.y, 0);

                SoundMan.Play(m_fireballSounds[fireballItem + 3], pos);
                m_pipes[fireballItem + 3].gameObject.animation.Play("Shoot");
                m_pipes[fireballItem + 3].GetComponentInChildren<ParticleSystem>().Play();

                // Spawn at proper location
                Transform fireball = (Transform)Instantiate(m_fireballPrefab, pos, Quaternion.identity);
                fireball.parent = m_world.m_entitiesRoot.transform;

                // Set up next
                if (m_fireballItemIndex < (m_fireballsList[fireballListIndex].Length - 1))
                {
                    ++m_fireballItemIndex;
                    m_fireballItemTimer = m_fireballRate;
                }
                else
                {
                    m_fireballItemIndex = -1;
                    m_fireballItemTimer = -1.0f;
                    ++m_fireballListIndex;
                }
            }
        }

        // Lava updates
        if ((m_frameCount & 0x3) == 0)
        {
            if ((m_lavaPositionsIndex > -1) && (m_lavaPositionsIndex < (m_lavaPositions.Length - 1)))
            {
                if (!m_world.m_waterSim.TestWaterAtPosition(new Vector3(0, -m_lavaPositions[m_lavaPositionsIndex] - 1.25f, 0)))
                {
                    m_world.m_waterSim.CreateWaterAtBottom();
                }
                if (m_world.m_waterSim.TestWaterAtPosition(new Vector3(0, -m_lavaPositions[m_lavaPositionsIndex] - 0.45f, 0)))
                {
                    m_world.m_waterSim.DrainWaterAtBottom();
                }
            }
            else
            {
                m_world.m_waterSim.DrainWaterAtBottom();
            }
        }
        ++m_frameCount;

        // Clamped to 0..1 because ThrowFireballs sets 1.5 and the fades can go below zero.
        m_charVisual.gameObject.GetComponent<AudioSource>().volume = Mathf.Max(0, Mathf.Min(m_lavaVolume, 1.0f));

        // Hit timer.
        m_bossInvulnerableTime = Mathf.Max(0.0f, m_bossInvulnerableTime - dt);
    }

    private void Update()
    {
        // Pressing J starts a volley from the current pattern in any state and also raises the
        // lava index.
        if (Input.GetKeyDown(KeyCode.J))
        {
            ThrowFireballs(0.75f);
        }

        if (m_charVisual.renderer != null)
        {
            // Toggles visibility every 1/16 second while the grace timer is positive; at 0 the bit
            // is 0 and the boss stays visible.
            m_charVisual.renderer.enabled = (((int)(m_bossInvulnerableTime * 16) & 1) == 0) ? true : false;
        }
    }

    /// <summary>
    /// Called by a fireball that kills the player; the boss takes no action.
    /// </summary>
    public override void PlayerHit()
    {
    }

    public override void OnCheatCodeKB()
    {
        // GotHit sets m_bossInvulnerable, so it is cleared afterwards to let Die take the point;
        // Die then enters GotHit again unless that was the last point.
        EnterBossState(BossState.GotHit);
        m_bossInvulnerable = false;
        Die(DieMode.Bomb);
    }

    /// <summary>
    /// Returns 0 when the hit is ignored (guarded, in the 2-second grace period, or already at zero
    /// energy) and 1 when a point is taken. Each counted hit removes every fireball. At zero energy
    /// it awards 1000 points times the world number, so world 3 gives 3000, wins the fight and
    /// hands over to AnimDeath if present, else destroys the boss; otherwise it plays Hit and
    /// enters GotHit.
    /// </summary>
    public override int Die(DieMode mode)
    {
        Console.Log("BOSS DIE");

        if (m_bossInvulnerable || (m_bossInvulnerableTime > 0.0f) || (m_curEnergy == 0))
        {
            return 0;
        }

        SoundMan.Play(m_sound.m_beat, transform.position);

        m_bossInvulnerableTime = 2.0f;
        StopFireballs(true);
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
            m_world.GiveRewards(PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(), transform, 1, Localization.Localize("Plume_Victory"));
            m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
            if (m_visual && m_visual.animation)
            {
                m_visual.animation.Play("Die");
            }
            AnimDeath anim = m_charRenderer.gameObject.GetComponent<AnimDeath>();
            if (anim != null)
            {
                // A disabled component gets no Update or FixedUpdate calls, so the fight logic
                // stops while AnimDeath runs.
                enabled = false;
                anim.enabled = true;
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
				m_visual.animation.PlayQueued("Sit");
                m_visual.animation.PlayQueued("Play");
			}

            SoundMan.Play(m_sndHit, transform.position);

            EnterBossState(BossState.GotHit);
        }

        return 1;
    }
}
