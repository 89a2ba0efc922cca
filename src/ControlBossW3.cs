/*
 * A three-tentacle boss. Start sets the timers and hands each tentacle a reference to the boss.
 * FixedUpdate moves the 0–1 slide value back and forth, steps the tentacles, jitters the head and
 * counts down invulnerability. Update drives the face clips, the arm texture offset, camera rumble
 * and a blinking effect. The named trigger handlers find a tentacle by name and start its attack
 * or a player hit. Die spends one energy point per accepted hit, opens a 2-second invulnerable
 * window that also blocks new attacks, and ends the fight at zero energy.
 */
using UnityEngine;

public class ControlBossW3 : ControlBoss
{
    public AudioClip m_sndLaugh;
    public AudioClip m_sndTentacleForward;
    public AudioClip m_sndTentacleBackward;
    public AudioClip m_sndTentacleHit;
    public AudioClip m_sndTentaclePrepare;

    public Transform m_head;
    public Animation m_face;
    public AnimLookAtPlayer[] m_lookAtPlayer;

    [HideInInspector]
    public float m_slideLR;
    [HideInInspector]
    public float m_slideDirLR;
    [HideInInspector]
    public float m_slideSpeed;
    float m_stopTimer;

    public void ResetLaughTimer()
    {
        // Only later laughs use the 10–15 second interval; Start sets the first laugh at 2
        // seconds.
        m_laughTimer = Random.Range(10.0f, 15.0f);
    }

    float m_laughTimer;

    public Tentacle[] m_tentacles;
    Vector3 m_headLocalPos;

    float m_bossInvulnerableTime;

    public override void Start()
    {
        // StartTentacleAttack ignores triggers until this timer reaches zero, so no tentacle
        // attacks in the first 2 seconds.
        m_stopTimer = 2.0f;
        m_laughTimer = 2.0f;
        m_slideLR = 0.5f;
        m_slideDirLR = 1;
        m_slideSpeed = 0.1f;

        base.Start();

        foreach (Tentacle t in m_tentacles)
            t.Start(this);

        // The rest position is stored once, and FixedUpdate adds its offset to it each step so the
        // head never drifts.
        m_headLocalPos = m_head.transform.localPosition;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;

        // This moves the value between 0 and 1. At the starting speed of 0.1 per second one sweep
        // takes 10 s, and after one hit (0.15) it takes about 6.7 s.
        m_slideLR += m_slideDirLR * dt * m_slideSpeed;
        if (m_slideLR > 1)
        {
            m_slideLR = 1;
            m_slideDirLR = -1;
        }
        else if (m_slideLR < 0)
        {
            m_slideLR = 0;
            m_slideDirLR = 1;
        }

        foreach (Tentacle t in m_tentacles)
            t.FixedUpdate();

        // Each Perlin sample, roughly 0 to 1, is mapped to roughly -1 to 1. Different seeds and
        // rates keep the x and y motion unrelated.
        m_head.transform.localPosition = m_headLocalPos + new Vector3(
            -1.0f + 2.0f * Mathf.PerlinNoise(0.0f, 34224.0f + Time.fixedTime * 0.43f),
            -1.0f + 2.0f * Mathf.PerlinNoise(45396.0f + Time.fixedTime * 0.33f, 0.0f),
            0.0f);

        // This may go negative; every check uses <= 0 or > 0.
        m_bossInvulnerableTime -= dt;
    }

    void Update()
    {
        m_stopTimer -= Time.deltaTime;
        m_laughTimer -= Time.deltaTime;

        if (m_laughTimer <= 0)
        {
            ResetLaughTimer();

            SoundMan.Play(m_sndLaugh, transform.position);

            if (m_face && !m_face.IsPlaying("Laugh"))
                m_face.Play("Laugh");
        }

        // Idle is the fallback whenever no face clip is playing.
        if (m_face && !m_face.isPlaying)
            m_face.Play("Idle");

        if (m_lookAtPlayer != null)
        {
            // The look-at scripts run only during these four clips, so Hit or Die clips stop the
            // tracking.
            bool watchPlayer = m_face && (m_face.IsPlaying("Idle") || m_face.IsPlaying("Attack") || m_face.IsPlaying("Angry") || m_face.IsPlaying("Laugh"));
            foreach (AnimLookAtPlayer face in m_lookAtPlayer)
                face.enabled = watchPlayer;
        }

        foreach (Tentacle t in m_tentacles)
        {
            // Attack sign 1 gives a V offset of -0.75; sign 0 gives 0.
            Vector2 uv = new Vector2(0, t.m_attackSign * -0.75f);
            t.m_arm.renderer.material.SetTextureOffset("_MainTex", uv);

            if (t.m_state == TentacleState.Waiting)
            {
                // Max raises the rumble to at least 1 without lowering a stronger value set
                // elsewhere.
                m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 1.0f);
            }
            else if (t.m_state == TentacleState.AttackForward)
            {
                m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1.0f);
            }
        }

        // Passing true also collects renderers on inactive children.
        Renderer[] rs = m_visual.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in rs)
        {
            if (r != null)
            {
                // While invulnerable, the parity of time*16 hides the boss every other 1/16 s. For
                // example, 1.9 s gives 30 (even, shown) and 1.85 gives 29 (odd, hidden). A dead
                // boss always stays visible.
                r.enabled = (m_bossInvulnerableTime <= 0.0f || m_curEnergy == 0) ? true : ((((int)(m_bossInvulnerableTime * 16)) & 1) == 0) ? true : false;
            }
        }
    }

    public Tentacle GetTentacleByName(string tentacleName)
    {
        foreach (Tentacle t in m_tentacles)
        {
            // Matches on the tentacle transform's name. It returns null when nothing matches, and
            // the callers below use the result without a check.
            if (t.m_tentacle.name == tentacleName)
                return t;
        }
        return null;
    }

    void TentaclePlayerHit(string tentacleName, Collider other)
    {
        ControlPlayer player = other.GetComponent<ControlPlayer>();
        if (player)
        {
            Tentacle t = GetTentacleByName(tentacleName);
            t.PlayerHit(player);
        }
    }

    void StartTentacleAttack(string tentacleName)
    {
        // Attacks start only after the opening stop timer runs out and while the boss is not
        // invulnerable.
        if (m_bossInvulnerableTime <= 0.0f && m_stopTimer <= 0)
        {
            Tentacle t = GetTentacleByName(tentacleName);
            t.StartAttack();
        }
    }

    void CancelTentacleAttack(string tentacleName)
    {
    }

    /// <summary>
    /// These handlers pass fixed names, which must equal the names of the tentacle transforms for
    /// the lookup to succeed.
    /// </summary>
    void OnTriggerEnter_PlayerHit_TentacleD(Collider other)
    {
        TentaclePlayerHit("TentacleD", other);
    }
    void OnTriggerEnter_PlayerHit_TentacleL(Collider other)
    {
        TentaclePlayerHit("TentacleL", other);
    }
    void OnTriggerEnter_PlayerHit_TentacleR(Collider other)
    {
        TentaclePlayerHit("TentacleR", other);
    }

    void OnTriggerEnter_TentacleD(Collider other)
    {
        StartTentacleAttack("TentacleD");
    }
    void OnTriggerEnter_TentacleL(Collider other)
    {
        StartTentacleAttack("TentacleL");
    }
    void OnTriggerEnter_TentacleR(Collider other)
    {
        StartTentacleAttack("TentacleR");
    }

    void OnTriggerExit_TentacleD(Collider other)
    {
        CancelTentacleAttack("TentacleD");
    }
    void OnTriggerExit_TentacleL(Collider other)
    {
        CancelTentacleAttack("TentacleL");
    }
    void OnTriggerExit_TentacleR(Collider other)
    {
        CancelTentacleAttack("TentacleR");
    }

    void OnCollisionEnter_WeakPointPlayer_D(Collider other)
    {
        SmashAttackPlayer("TentacleD", other);
    }
    void OnCollisionEnter_WeakPointPlayer_L(Collider other)
    {
        SmashAttackPlayer("TentacleL", other);
    }
    void OnCollisionEnter_WeakPointPlayer_R(Collider other)
    {
        SmashAttackPlayer("TentacleR", other);
    }

    public void SmashAttackPlayer(string tentacleName, Collider other)
    {
        ControlPlayer player = other.GetComponent<ControlPlayer>();
        if (player)
        {
            Tentacle tentacle = GetTentacleByName(tentacleName);
            // The player counts as above if it is more than its own y scale higher than the
            // tentacle. With tentacle y 2, scale 1 and player y 3.5, it counts, so the player
            // bounces and the boss takes a hit.
            if (tentacle.m_tentacle.position.y + player.transform.lossyScale.y < player.transform.position.y)
            {
                // we're above the player
                player.rigidbody.AddRelativeForce(new Vector3(0.0f, 1000.0f, 0.0f));
                // This goes through Die, so hits during the invulnerable window do nothing.
                Die(DieMode.SmashCharacter);
            }
        }
    }

    public bool CanAttack(string tentacleName)
    {
        // do not allow multiple arms to attack at once
        // attacking and getting hit by hurting hand is ok
        foreach (Tentacle t2 in m_tentacles)
        {
            if (t2.m_tentacle.name != tentacleName)
            {
                // Only other tentacles are checked, and only the two attack states block, so a
                // tentacle in Waiting does not stop another from attacking.
                if (t2.m_state == TentacleState.AttackForward || t2.m_state == TentacleState.AttackStay)
                    return false;
            }
        }
        return true;
    }

    public override int Die(DieMode mode)
    {
        // Returns 0 when a hit is refused during the invulnerable window or after death.
        if (m_bossInvulnerableTime > 0.0f || m_curEnergy == 0)
            return 0;

        // This window drives the blinking in Update and the attack gate in StartTentacleAttack.
        m_bossInvulnerableTime = 2.0f;

        if (m_curEnergy > 0)
            m_curEnergy--;

        if (mode == DieMode.Shock)
            SoundMan.Play(m_sound.m_shockHit, transform.position);

        foreach (Tentacle t in m_tentacles)
        {
            // Every tentacle hears about the hit before the kill check, including the killing hit.
            t.BossHit();
        }

        if (m_curEnergy == 0)
        {
            foreach (Tentacle t in m_tentacles)
            {
                t.BossKilled();
            }

            if (m_face)
                m_face.Play("Die");
            if (m_sndDeath)
                SoundMan.Play(m_sndDeath, transform.position);

            // The points grow with the world number; world 3 gives 3000.
            m_world.GiveRewards(PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(), transform, 1, Localization.Localize("Plume_Victory"));
            m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);

            // With an AnimDeath, turning this component off stops its Update and FixedUpdate and
            // hands over to the death animation; without one, the object is removed.
            AnimDeath animdeath = gameObject.GetComponent<AnimDeath>();
            if (animdeath != null)
            {
                enabled = false;
                animdeath.enabled = true;
            }
            else
            {
                Object.Destroy(gameObject);
            }
        }
        else
        {
            // Each hit the boss survives makes the slide faster.
            m_slideSpeed += 0.05f;

            if (m_visual.animation)
                m_visual.animation.Play("Hit");
            if (m_face)
                m_face.Play("Hit");
            if (m_sndHit)
                SoundMan.Play(m_sndHit, transform.position);
        }

        // Returns 1 for a hit that counted.
        return 1;
    }
}
