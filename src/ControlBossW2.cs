/*
 * Runs the boss as a state machine. Start enters SceneStart, and Update switches to SceneFocus
 * once the world cutscene reaches C4_FocusBoss; after that the boss loops MoveTo, Jumping,
 * LaunchAntlers, Rest and Vulnerable. EnterBossState is the single entry point for changes and
 * always runs LeaveBossState first. FixedUpdate advances timers, m_pos, m_jump and m_rot, and
 * resolves contacts with players and bombs. Update and LateUpdate turn that shared state into
 * colours, blinking, run-loop volume and yaw. Die only takes damage while Vulnerable and not in
 * the post-hit invulnerable window.
 */
using System;
using System.Linq;
using UnityEngine;

public class ControlBossW2 : ControlBoss
{
    public float m_bossMoveSpeed = 2.0f;
    public float m_bossTurnSpeed = 4.0f;
    /// <summary>
    /// Narrows the movement range: Start sets m_sceneryLimit to 3.5 minus half this width, so the
    /// default 2.0 gives limits of -2.5 and 2.5.
    /// </summary>
    public float m_bossWidth = 2.0f;

	/// <summary>
	/// Radius of the overlap sphere around m_collider that FixedUpdate uses to find players and
	/// bombs.
	/// </summary>
	public float m_bossCollisionRadius	= 0.85f;
	/// <summary>
	/// Upward force added to the player's rigidbody after a successful stomp.
	/// </summary>
	public float m_playerHitForceUp		= 7500.0f;

    /// <summary>
    /// Spawn points for the projectiles thrown when LaunchAntlers is left; each projectile is
    /// pushed along its own local up axis by m_throwAntlerForce.
    /// </summary>
    public Transform[]      m_antlers;
    public Transform        m_projectilePrefab;
    public Transform        m_collider;
    public Transform        m_rotPivot;
    public float            m_throwAntlerForce = 100.0f;

    /// <summary>
    /// Update blends towards the vulnerable pair during Vulnerable and SceneFocus, and towards the
    /// invulnerable pair otherwise.
    /// </summary>
    private Color m_colorVulnerable     = new Color(0.72156864f, 0.8156863f, 0.8235294f, 1.0f);
	private Color m_colorVulnerableRim	= new Color(0.39215687f, 0.39215687f, 0.31764707f, 1.0f);
    private Color m_colorInvulnerable   = new Color(0.99607843f, 0.5294118f, 0.40392157f, 1.0f);
	private Color m_colorInvulnerableRim = new Color(0.62352943f, 0.42352942f, 0.36862746f, 1.0f);

    /// <summary>
    /// Blended colours carried from frame to frame; Start seeds them with the vulnerable pair.
    /// </summary>
    private Color m_colorCurrent;
    private Color m_colorCurrentRim;

    /// <summary>
    /// Yaw limit in degrees: m_rot of 1 gives -m_sideRotation and m_rot of -1 gives
    /// +m_sideRotation.
    /// </summary>
    public float            m_sideRotation = 30.0f;

    public AudioClip        m_runLoop;

    [HideInInspector]
    private AudioSource     m_srcRunLoop;

    /// <summary>
    /// After SceneStart and SceneFocus, the order is MoveTo, Jumping, LaunchAntlers, Rest,
    /// Vulnerable, then MoveTo again; GotHit also leads back to MoveTo.
    /// </summary>
    private enum BossState
    {
        Null,
        SceneStart,
        SceneFocus,
        MoveTo,
        Jumping,
        GotHit,
        LaunchAntlers,
        Rest,
        Vulnerable,
    }

    private BossState       m_bossState = BossState.Null;
    /// <summary>
    /// Horizontal world x written to the transform each fixed step; m_jump is the collider's
    /// vertical offset above the body.
    /// </summary>
    private float           m_pos       = 0.0f;
    private float           m_jump      = 0;
    /// <summary>
    /// Travel and facing direction, either -1 or 1.
    /// </summary>
    private int             m_dir       = 1;

    private float           m_stateTimer    = 0.0f;
    private float           m_moveToPosX    = 0.0f;
    /// <summary>
    /// Alternates between 0 and 1 on each MoveTo entry: 0 targets an edge and 1 targets the centre.
    /// </summary>
    private int             m_moveToCycle   = 0;
    private float           m_runStartTimer = 0.0f;
    private float           m_runSoundTimer = 0.0f;
    private float           m_runDustTimer  = 0.0f;
    /// <summary>
    /// Post-hit immunity in seconds; it counts down every fixed step and can go below zero, so
    /// every check uses greater than zero.
    /// </summary>
    private float           m_bossInvulnerableTime  = 0.0f;
    private float           m_sceneryLimit  = 0.0f;
    private float           m_initJumpPos   = 0.0f;
    /// <summary>
    /// Landings still needed before Jumping hands over to LaunchAntlers.
    /// </summary>
    private int             m_landsToGo     = 0;
    private bool            m_prevLanded    = false;

    /// <summary>
    /// Smoothed turn amount between -1 and 1, eased towards m_dir while moving and towards 0
    /// otherwise.
    /// </summary>
    private float           m_rot           = 0;

    private float           m_runJumpHeight = 2.0f;
    /// <summary>
    /// Exponent below 1 applied to the sine, which widens the top of each jump arc.
    /// </summary>
    private float           m_runJumpBias   = 0.75f;

    public override void    Start()
    {
        base.Start();

        // The run loop starts silent; Update fades its volume and starts or stops playback from
        // that volume.
        m_srcRunLoop        = gameObject.AddComponent<AudioSource>();
        m_srcRunLoop.clip   = m_runLoop;
        m_srcRunLoop.loop   = true;
        m_srcRunLoop.volume = 0.0f;

        // Null is set first so the leave step inside EnterBossState finds nothing to clean up.
        m_bossState = BossState.Null;
        EnterBossState(BossState.SceneStart);
        m_dir = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        // With the default width of 2.0 this is 3.5 - 1.0 = 2.5.
        m_sceneryLimit = 3.5f - m_bossWidth * 0.5f;
        m_colorCurrent = m_colorVulnerable;
        m_colorCurrentRim = m_colorVulnerableRim;
    }

    /// <summary>
    /// Spawns the big landing effect one unit below the boss and destroys it after three seconds;
    /// it does nothing when no effect is assigned.
    /// </summary>
    void CreateDustFX()
    {
        if(m_world.m_landBigFX != null)
        {
            Vector3     fxPos = transform.position + new Vector3(0,-1,0);
            Transform instance = (Transform)Instantiate(m_world.m_landBigFX, fxPos, m_world.m_landBigFX.transform.rotation);
            Destroy(instance.gameObject, 3);
        }
    }

    /// <summary>
    /// Switches on the current m_bossState rather than its argument, so it has to run before
    /// EnterBossState overwrites that field.
    /// </summary>
    void LeaveBossState(BossState newState)
    {
        switch (m_bossState)
        {
            case BossState.SceneFocus:
                {
                    SetVunerableFX(false);
                    break;
                }

            case BossState.LaunchAntlers:
                {
                    // Antlers are thrown when LaunchAntlers ends after its 1.6 s timer, not when
                    // it starts. They are parented under the entities root that is later passed to
                    // RemoveAllEntities when the player touches the boss.
                    foreach(Transform antlerOrigin in m_antlers)
                    {
                        Transform antler = (Transform)Instantiate(m_projectilePrefab, antlerOrigin.position, antlerOrigin.rotation);
                        antler.rigidbody.AddRelativeForce(new Vector3(0, m_throwAntlerForce, 0));
                        antler.parent = m_world.m_entitiesRoot.transform;
                    }
                    CreateDustFX();
                    break;
                }

            case BossState.MoveTo:
                {
                    break;
                }

            case BossState.Jumping:
                {
                    // FixedUpdate writes m_jump to the collider after the state switch, so the
                    // collider drops to ground height in the same step.
                    m_jump = 0.0f;
                    break;
                }

            case BossState.Vulnerable:
                {
                    SetVunerableFX(false);
                    break;
                }
        }
    }

    /// <summary>
    /// The old state's clean-up runs first; then the new state's timers, sounds and animations are
    /// set.
    /// </summary>
    void EnterBossState(BossState newState)
    {
        LeaveBossState(m_bossState);
        m_bossState     = newState;
        switch (m_bossState)
        {
            case BossState.SceneStart:
                {
                    m_pos = 0.0f;
                    if(m_visual)
                        ((Animation)m_visual.animation).Play("Idle", PlayMode.StopAll);
                    break;
                }

            case BossState.SceneFocus:
                {
                    if(m_sndCutscene)   SoundMan.Play(m_sndCutscene, transform.position);
                    m_stateTimer = 4.0f;
                    if(m_visual)
                    {
                        ((Animation)m_visual.animation).Play("Vulnerable_start", PlayMode.StopAll);
                        ((Animation)m_visual.animation).PlayQueued("Vulnerable");
                        ((Animation)m_visual.animation).PlayQueued("Vulnerable_end");

                    }
                    break;
                }

            case BossState.MoveTo:
                {
                    if(m_world.m_playerInstance != null)
                    {
                        // Worked case: with the player at x below zero and cycle 0, the target is
                        // +m_sceneryLimit, the side away from the player; on cycle 1 the target is
                        // 0. With no player, cycle 0 picks the edge opposite the boss's current
                        // side.
                        if(m_world.m_playerInstance.transform.position.x < 0)
                            m_moveToPosX = (m_moveToCycle == 0) ? m_sceneryLimit : 0;
                        else
                            m_moveToPosX = (m_moveToCycle == 0) ? -m_sceneryLimit : 0;

                    }
                    else
                        m_moveToPosX = (m_moveToCycle == 0) ? (transform.position.x > 0 ? -m_sceneryLimit : m_sceneryLimit) : 0;

                    m_moveToCycle++;
                    // Masking with 1 keeps the counter at 0 or 1.
                    m_moveToCycle &= 1;
                    m_runSoundTimer = 1.0f;
                    // The boss holds still for 0.5 s while Walk_start plays, before FixedUpdate
                    // starts moving it.
                    m_runStartTimer = 0.5f;
                    m_runDustTimer  = 0.5f;
                    if(m_visual)
                    {
                        ((Animation)m_visual.animation).Play("Walk_start", PlayMode.StopAll);
                        ((Animation)m_visual.animation).PlayQueued("Walk");
                    }
                    break;
                }

            case BossState.Jumping:
                {
                    m_runSoundTimer = 2.0f;
                    m_stateTimer    = 1.0f;
                    // FixedUpdate measures the jump arc from this position.
                    m_initJumpPos   = m_pos;
                    m_jump          = 0.0f;
                    // m_prevLanded starts true, so standing on the ground at the start does not
                    // count as one of the two landings.
                    m_landsToGo     = 2;
                    m_prevLanded    = true;

                    ((Animation)m_visual.animation).Play("Jump");
                    break;
                }

            case BossState.GotHit:
                    {
                        m_stateTimer = 2.0f;
                        break;
                    }

            case BossState.LaunchAntlers:
                {
                    SoundMan.Play(m_sndAttack, transform.position);
                    m_stateTimer = 1.6f;
                    if(m_visual)
                    {
                        ((Animation)m_visual.animation).Play("Walk_end", PlayMode.StopAll);
                        ((Animation)m_visual.animation).PlayQueued("Attack");
                    }
                    break; 
                }

            case BossState.Rest:
                {
                    m_stateTimer = 2.0f;
                    if(m_visual)
                        ((Animation)m_visual.animation).PlayQueued("Idle");
                    break;
                }

            case BossState.Vulnerable:
                {
                    m_stateTimer = 4.0f;
                    SetVunerableFX(true);
                    if(m_visual)
                    {
                        ((Animation)m_visual.animation).Play("Vulnerable_start", PlayMode.StopAll);
                        ((Animation)m_visual.animation).PlayQueued("Vulnerable");
                        ((Animation)m_visual.animation).PlayQueued("Vulnerable_end");

                    }
                    break;
                }
        }
    }

    void    Update()
    {
        // The interpolation rate is 3 for the main colour and 2 for the rim, so the two tints
        // settle at different speeds.
        m_colorCurrent = g_Misc.InterpolColorWithTime(m_colorCurrent, 
                (m_bossState == BossState.Vulnerable || m_bossState == BossState.SceneFocus) ? m_colorVulnerable : m_colorInvulnerable, 3);
		m_colorCurrentRim = g_Misc.InterpolColorWithTime(m_colorCurrentRim,
                (m_bossState == BossState.Vulnerable || m_bossState == BossState.SceneFocus) ? m_colorVulnerableRim : m_colorInvulnerableRim, 2);

        // Renderers are gathered every frame, including inactive ones.
        Renderer[] renderers = m_visual.GetComponentsInChildren<Renderer>(true);
        foreach(Renderer renderer in renderers)
        {
            if(renderer != null)
            {
		        renderer.material.SetColor("_Color",    m_colorCurrent);
		        renderer.material.SetColor("_RimColor", m_colorCurrentRim);

                // Bit 0 of the remaining time times 16 flips every 1/16 s. For example, 1.9 s
                // gives 30 and shows the boss, while 1.85 s gives 29 and hides it. There is no
                // blinking once energy is zero.
                if(m_bossInvulnerableTime > 0 && m_curEnergy != 0)
                    renderer.enabled = ((((int)(m_bossInvulnerableTime * 16)) & 1) == 0) ? true : false;
                else
                    renderer.enabled = true;
            }
        }

        // Until the cutscene reaches C4_FocusBoss nothing below runs, including the run-loop
        // fading.
        if(m_bossState == BossState.SceneStart)
        {
            if(m_world.m_cutsceneState == CutsceneState.C4_FocusBoss)
                EnterBossState(BossState.SceneFocus);
            return;
        }

        if(!SoundMan.IsGamePaused)
        {
            if(m_bossState == BossState.MoveTo && (m_runSoundTimer > 0))
            {
                // Volume fades in at 1 per second and out at 1.5 per second; playback follows the
                // volume rather than the state.
                if(m_srcRunLoop.volume < 1.0f)
                {
                    m_srcRunLoop.volume += 1.0f * Time.deltaTime;
                    if(m_srcRunLoop.volume > 1)
                        m_srcRunLoop.volume = 1;
                }
            }
            else
            {
                if(m_srcRunLoop.volume > 0.0f)
                {
                    m_srcRunLoop.volume -= 1.5f * Time.deltaTime;
                    if(m_srcRunLoop.volume < 0)
                        m_srcRunLoop.volume = 0;
                }
            }

            if(m_srcRunLoop.volume > 0 && !m_srcRunLoop.isPlaying)
                m_srcRunLoop.Play();
            else if(m_srcRunLoop.volume == 0 && m_srcRunLoop.isPlaying)
                m_srcRunLoop.Stop();
        }
        else
        {
            // While the game is paused the loop is stopped outright, with no fade.
            m_srcRunLoop.Stop();
        }
    }

    void    LateUpdate()
    {
        // m_rot * 0.5 + 0.5 maps -1..1 to a lerp factor of 0..1, so m_rot 0 gives a yaw of 0.
        m_rotPivot.localRotation    = Quaternion.Euler(0, Mathf.Lerp(m_sideRotation, -m_sideRotation, m_rot * 0.5f + 0.5f), 0);
    }

    void    FixedUpdate()
    {
        float   dt = Time.fixedDeltaTime;

        bool    collidePlant    = true;
        // Only Vulnerable sets this; in every other state a player in the sphere is killed rather
        // than stomping.
        bool    collidePlayer   = false;

        switch (m_bossState)
        {
            case BossState.SceneFocus:
            {
                m_stateTimer -= dt;
                if (m_stateTimer <= 0)
                {
                    EnterBossState(BossState.MoveTo);
                }
                if(m_visual)
                    SetVunerableFX(((Animation)m_visual.animation).IsPlaying("Vulnerable"));
                break;
            }

            case BossState.MoveTo:
            {
                if (m_runStartTimer <= 0)
                {
                    //  Move boss to target position
                    if (m_pos < m_moveToPosX)
                    {
                        m_dir = 1;
                        m_pos += m_bossMoveSpeed * dt;
                        // Clamping to the target prevents overshoot, so the 0.0001 check below
                        // sees an exact arrival.
                        if (m_pos > m_moveToPosX)
                            m_pos = m_moveToPosX;
                    }
                    else
                    {
                        m_dir = -1;
                        m_pos -= m_bossMoveSpeed * dt;
                        if (m_pos < m_moveToPosX)
                            m_pos = m_moveToPosX;
                    }

                    if (Mathf.Abs(m_pos - m_moveToPosX) < 0.0001f)
                    {
                        m_pos = m_moveToPosX;
                        // Jumping is entered before m_dir is flipped, so m_initJumpPos records the
                        // arrival point and the jumps head back the way the boss came.
                        EnterBossState(BossState.Jumping);
                        m_dir   = -m_dir;
                    }
                }

                m_runStartTimer -= dt;

                m_rot           = g_Misc.InterpolReal(m_rot, m_dir, m_bossTurnSpeed, dt);

                // Keeps the low-frequency rumble at 1 or more for every step of MoveTo.
                m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1);

                break;
            }

            case BossState.Jumping:
            {
                m_pos += m_dir * dt * m_bossMoveSpeed;
                // At either limit the position is clamped and the direction reversed, so jumps
                // bounce off the arena edges.
                if (m_pos > m_sceneryLimit)
                {
                    m_pos   = m_sceneryLimit;
                    m_dir   = -m_dir;
                }
                else if (m_pos < -m_sceneryLimit)
                {
                    m_pos   = -m_sceneryLimit;
                    m_dir    = -m_dir;
                }

                // Worked case with limit 2.5: the divisor is 5. Starting at +2.5 and moving left,
                // the height peaks at 2 after 2.5 units and reaches zero at -2.5, where the first
                // landing counts. After the bounce, the second landing comes back at +2.5. At
                // speed 2 each crossing takes 2.5 s.
                m_jump = Mathf.Pow(Mathf.Abs(Mathf.Sin(Mathf.Abs(m_initJumpPos - m_pos) / ((m_moveToCycle == 0) ? m_sceneryLimit * 2 : m_sceneryLimit * 2) * Mathf.PI)), m_runJumpBias) * m_runJumpHeight;
                bool        currentLanded = m_jump < 0.1f;

                //  on landing - shake camera in hi freq
                if(currentLanded && !m_prevLanded)
                {
                    SoundMan.Play(m_sndLand, transform.position);
                    m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);

                    CreateDustFX();

                    ((Animation)m_visual.animation).Play("Jump");
                    m_landsToGo--;
                }

                m_prevLanded = currentLanded;

                if (m_landsToGo == 0)
                {
                    EnterBossState(BossState.LaunchAntlers);
                }

                m_rot       = g_Misc.InterpolReal(m_rot, m_dir, m_bossTurnSpeed, dt);
                break;
            }

            case BossState.GotHit:
            {
                m_stateTimer -= dt;
                if (m_stateTimer <= 0)
                    EnterBossState(BossState.MoveTo);

                m_rot       = g_Misc.InterpolReal(m_rot, 0, 4, dt);

                break;
            }

            case BossState.LaunchAntlers:
            {
                m_stateTimer -= dt;
                if (m_stateTimer <= 0)
                    EnterBossState(BossState.Rest);

                m_rot           = g_Misc.InterpolReal(m_rot, 0, 4, dt);

                m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
                break;
            }

            case BossState.Rest:
            {
                m_stateTimer -= dt;
                if (m_stateTimer <= 0)
                {
                    EnterBossState(BossState.Vulnerable);
                }

                m_rot           = g_Misc.InterpolReal(m_rot, 0, 4, dt);
                break;
            }

            case BossState.Vulnerable:
            {
                collidePlayer   = true;
                m_stateTimer    -= Time.fixedDeltaTime;
                if (m_stateTimer <= 0)
                {
                    EnterBossState(BossState.MoveTo);
                }
                m_rot           = g_Misc.InterpolReal(m_rot, 0, 4, dt);
                break;
            }
        }

        // Checks the tiles at offsets -1, 0 and 1 from the boss and explodes those that are ice
        // with no movement.
        for (int delta = -1; delta <= 1; delta++)
        {
            GridTile tile = GetDeltaTile(delta, 0);
            if (tile != null && tile is GridTileIce)
            {
                if (((GridTileIce)tile).m_move == TileMove.None)
                    tile.DoExplode();
            }
        }

        transform.position      = new Vector3(m_pos, transform.position.y, transform.position.z);
        // The jump is applied to the collider, not the transform, so the overlap sphere below
        // follows the arc.
        m_collider.localPosition= new Vector3(0, m_jump, 0);

		// During the two seconds after a hit, touching the boss kills the player again even in
		// Vulnerable.
		if(m_bossInvulnerableTime > 0.0f)
			collidePlayer = false;

		//  Handle collisions with player
		if(collidePlant)
        {
			Collider[]  list       = Physics.OverlapSphere(m_collider.position, m_bossCollisionRadius, (1 << 8) | (1 << 10));
            for(int i = 0; i < list.Length; i++)
            {
                ControlPlayer ctrlPlayer    = list[i].gameObject.GetComponent<ControlPlayer>();

                if(ctrlPlayer != null)
                {
					// A stomp needs the player airborne and more than 0.5 above the collider
					// centre.
					if(collidePlayer && !ctrlPlayer.m_onGround && (ctrlPlayer.transform.position.y > (m_collider.position.y + 0.5f)))
					{
						SoundMan.Play(m_sound.m_beat, m_collider.position);

					    ctrlPlayer.rigidbody.AddRelativeForce(new Vector3(0, m_playerHitForceUp, 0));

                        m_world.RemoveAllEntities<ControlBossW2Antler>(true, m_world.m_entitiesRoot);

                        // Die runs while the state is still Vulnerable, because Die ignores damage
                        // in any other state; GotHit is entered only afterwards.
                        Die(DieMode.SmashCharacter);
						EnterBossState(BossState.GotHit);
					}
					else
					{
                        SoundMan.Play(m_sound.m_beat, m_collider.position);
                        m_world.RemoveAllEntities<ControlBossW2Antler>(true, m_world.m_entitiesRoot);

                        ctrlPlayer.Die(DieMode.SmashCharacter);
                    }
                }
                else
                {
					// Bombs on these layers are disarmed on contact.
					ControlBomb	ctrlBomb	= list[i].gameObject.GetComponent<ControlBomb>();
					if(ctrlBomb)
					{
						ctrlBomb.Disarm();
					}
				}
            }
        }

		m_bossInvulnerableTime -= Time.fixedDeltaTime;
    }

	public override int Die(DieMode mode)
	{
		// Returns 1 with no damage outside Vulnerable, and 0 while immune or at zero energy;
		// taking damage also returns 1.
		if(m_bossState != BossState.Vulnerable)
			return 1;

		if(m_bossInvulnerableTime > 0.0f || m_curEnergy == 0)
			return 0;
		
		// Two seconds of immunity: Update blinks the renderers and FixedUpdate blocks stomps
		// during it.
		m_bossInvulnerableTime	= 2.0f;
		if(m_curEnergy > 0)
			m_curEnergy--;

		if (mode == DieMode.Shock)
		{
			SoundMan.Play(m_sound.m_shockHit, transform.position);
		}

		CreateDustFX();

		if(m_curEnergy == 0)
        {
            SoundMan.Play(m_sndDeath, transform.position);
            // The points reward is 1000 times the selected world number.
            m_world.GiveRewards(PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(),  transform, 1, Localization.Localize("Plume_Victory"));
            m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
            ((Animation)m_visual.animation).Play("Die");
            // If an AnimDeath component exists, this script disables itself and hands over to it;
            // otherwise the object is destroyed at once.
            AnimDeath   animDeath = gameObject.GetComponent<AnimDeath>();
            if (animDeath != null)
            {
                enabled             = false;
                animDeath.enabled   = true;
            }
            else
            {
                Destroy(gameObject);
            }
        }
		else
		{
			EnterBossState(BossState.GotHit);
            ((Animation)m_visual.animation).Play("Hit");
			SoundMan.Play(m_sndHit, transform.position);
		}
		
		return 1;
	}
}
