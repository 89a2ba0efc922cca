/*
 * Moves one boss tentacle; ControlBossW3 calls Start once and then FixedUpdate each step.
 * Searching slides it along m_slide until StartAttack moves it to Waiting. It then extends in
 * AttackForward, holds in AttackStay with vulnerable effects, retracts in AttackBackward and rests
 * before searching again. BossHit and CancelAttack cut the cycle short. Each step, m_slide and
 * m_attack are turned into positions for the tentacle, its debris and the debris effect.
 */
using System;
using UnityEngine;


[Serializable]
public class Tentacle
{
    public Transform            m_tentacle;
    public Transform            m_arm;

    public Transform            m_debris;
	public Transform			m_debrisFXPosition;
    public ParticleSystem       m_debrisFX;
    public float                m_debrisDist                = 16.0f;
    public ParticleSystem       m_debrisSignalFX;

    /// <summary>
    /// m_slide lerps between the first pair and m_attack between the second, both over 0..1.
    /// </summary>
    public float                m_slideMinX, m_slideMaxX;
    public float                m_attackMinY, m_attackMaxX;

    public float                m_initSlide;

    
    public float                m_useGlobalSlide;           //  Use <0 for left, >0 for right, 0 = dont use

    public ParticleSystem[]     m_vulnerableFX;
    private bool                m_vulnerableFXState     = false;


    [HideInInspector]
    public float                m_slide                     = 0;
    private float               m_slideDir                  = 1;
    private float               m_attack                    =0;
    [HideInInspector]
    public TentacleState       m_state;
    [HideInInspector]
    public ControlBossW3        m_boss;

    private float               m_timer                     = 0;

    /// <summary>
    /// Warning ramp from 0 to 1 that rises at 1 per second in Waiting, AttackForward and AttackStay
    /// and falls in the other states.
    /// </summary>
    [HideInInspector]
	public float				m_attackSign                   = 0;

    public void                Start(ControlBossW3 boss)
    {
        // m_boss must be set here before FixedUpdate runs, since nearly every state reads speeds,
        // sounds or the face from it.
        m_boss          = boss;

        m_slide         = m_initSlide;
        m_slideDir      = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;

        EnterState(TentacleState.Searching);
    }

    public void FixedUpdate()
    {
        float   dt  = Time.fixedDeltaTime;

        switch(m_state)
        {
            case TentacleState.Searching:
                {
					if(m_useGlobalSlide == 0)
					{
						// Ping-pong: at speed 0.5 the slide goes from 0 to 1 in 2 s, then turns
						// back.
						m_slide         += m_slideDir * dt * m_boss.m_slideSpeed;
						if(m_slide > 1)
						{
							m_slide         = 1;
							m_slideDir      = -1;
						}
						else if(m_slide < 0)
						{
							m_slide         = 0;
							m_slideDir      = 1;
						}	
					}
					else
					{
                        // Positive values follow the boss's m_slideLR, negative values follow its
                        // mirror 1 - m_slideLR.
                        m_slide         = g_Misc.InterpolReal(m_slide, (m_useGlobalSlide > 0) ? m_boss.m_slideLR : 1.0f - m_boss.m_slideLR, 2, dt);
					}
					
                    m_attackSign    -= dt;
					if(m_attackSign < 0)
						m_attackSign    = 0;
                    break;
                }
            case TentacleState.Waiting:
                {
                    m_attackSign    += dt;
					if(m_attackSign > 1)
						m_attackSign    = 1;
                    m_timer -= dt;
                    if(m_timer  < 0)
                    {
                        EnterState(TentacleState.AttackForward);
                    }
                    break;
                }
            case TentacleState.AttackForward:
                {
                    m_attackSign    += dt;
					if(m_attackSign > 1)
						m_attackSign    = 1;
                    // Extends fully in 0.25 s; AttackBackward retracts at 0.5 per second, taking 2
                    // s, and BossHit retracts in 0.25 s.
                    m_attack        += dt * 4;
                    if(m_attack > 1)
                    {
                        m_attack = 1;
                        EnterState(TentacleState.AttackStay);
                    }
                    break;
                }
            case TentacleState.AttackStay:
                {
                    m_attackSign    += dt;
					if(m_attackSign > 1)
						m_attackSign    = 1;
                    m_timer     -= dt;
                    if(m_timer  < 0)
                    {
                        EnterState(TentacleState.AttackBackward);
                    }
                    break;
                }

            case TentacleState.AttackBackward:
                {
                    m_attackSign    -= dt;
					if(m_attackSign < 0)
						m_attackSign    = 0;
                    m_attack        -= dt * 0.5f;
                    if(m_attack < 0)
                    {
                        m_attack = 0;
                        EnterState(TentacleState.Resting);
                    }
                    break;
                }

			case TentacleState.BossHit:
				{
					m_attackSign    -= dt;
					if(m_attackSign < 0)
						m_attackSign    = 0;
					m_attack        -= dt * 4.0f;
					if(m_attack < 0)
					{
						m_attack = 0;
						EnterState(TentacleState.Resting);
					}
					break;
				}

            case TentacleState.Resting:
                {
                    m_attackSign    -= dt;
					if(m_attackSign < 0)
						m_attackSign    = 0;
                    m_timer         -= dt;
                    if (m_timer < 0)
                    {
                        EnterState(TentacleState.Searching);
                    }
                    break;
                }
        };

        // Slide moves along the tentacle's right axis and attack along its up axis.
        m_tentacle.localPosition    = m_tentacle.right * Mathf.Lerp(m_slideMinX, m_slideMaxX, m_slide) + m_tentacle.up * Mathf.Lerp(m_attackMinY, m_attackMaxX, m_attack);
        m_debris.localPosition      = m_tentacle.localPosition + m_tentacle.up * (m_debrisDist + Mathf.Lerp(m_attackMinY, m_attackMaxX - 0.5f, 1 - m_attack));
        // Scale stays near 0.01 when retracted but grows fast: m_attack of 0.01 already gives
        // about 0.5.
        m_debris.localScale         = Vector3.one * (0.01f + 0.99f * Mathf.Pow(m_attack, 0.15f));

		m_debrisFXPosition.localPosition	= m_tentacle.localPosition + m_tentacle.up * (m_debrisDist + Mathf.Lerp(m_attackMinY, m_attackMaxX - 0.5f, 1 - m_attack));
    }

    /// <summary>
    /// Like the boss, this switches on the state being left; only AttackStay needs clean-up, which
    /// turns off the vulnerable effects.
    /// </summary>
    private void LeaveState(TentacleState nextState)
    {
        switch(m_state)
        {
            case TentacleState.AttackStay:
            {
                SetVunerableFX(false);
				break;
            }
        }
    }

    private void    EnterState(TentacleState newState)
    {
        // Captured before the change so the Resting branch can tell whether the wait was
        // cancelled.
        TentacleState lastState = m_state;
        LeaveState(newState);

        m_state             = newState;

        switch(m_state)
        {
            case TentacleState.Searching:
                {
                    // Searching resumes heading the opposite way from before the attack.
                    m_slideDir  = -m_slideDir;
                    break;
                }
            case TentacleState.Waiting:
                {
                    SoundMan.Play(m_boss.m_sndTentaclePrepare, m_tentacle.transform.position);
                    if(m_debrisSignalFX)
                        m_debrisSignalFX.Play();
                    if(m_boss.m_face && !m_boss.m_face.IsPlaying("Angry"))
                        m_boss.m_face.Play("Angry");
                    m_timer = 1;
                    break;
                }
            case TentacleState.AttackForward:
                {
                    if(m_debrisFX)
                        m_debrisFX.Play();

                    // If the boss refuses, Resting is entered from inside this call with a 1 s
                    // timer; the debris effect has already started.
                    if (!m_boss.CanAttack(m_tentacle.name))
                    {
                        EnterState(TentacleState.Resting);
                    }
                    else
                    {
                        m_boss.ResetLaughTimer();
                        SoundMan.Play(m_boss.m_sndTentacleForward, m_tentacle.transform.position);
                        if (m_boss.m_face && !m_boss.m_face.IsPlaying("Attack"))
                            m_boss.m_face.Play("Attack");
                    }
                    break;
                }
            case TentacleState.AttackStay:
                {
                    m_timer     = 2;
                    m_boss.ResetLaughTimer();
                    SetVunerableFX(true);
                    break;
                }
            case TentacleState.AttackBackward:
                {
                    if(m_debrisFX)
                        m_debrisFX.Play();

                    SoundMan.Play(m_boss.m_sndTentacleBackward, m_tentacle.transform.position);
                    m_boss.ResetLaughTimer();
                    break;
                }
			case TentacleState.BossHit:
				{
                    m_boss.ResetLaughTimer();
                    break;
				}
            case TentacleState.Resting:
                {
					// From Waiting the leftover wait time is kept: cancelling 0.4 s into the 1 s
					// wait gives a 0.6 s rest.
					if(lastState != TentacleState.Waiting)
						m_timer     = 1;
                    break;
                }
        }
    }

    public void BossHit()
    {
		// Searching and Resting are left alone.
		if(m_state == TentacleState.Waiting || m_state == TentacleState.AttackForward || m_state == TentacleState.AttackStay || m_state == TentacleState.AttackBackward)
		{
			EnterState(TentacleState.BossHit);
		}
	}

	public void BossKilled()
    {
        m_debris.localScale     = Vector3.one * 0.01f;
    }

	public void PlayerHit(ControlPlayer ctrlPlayer)
	{
		// The hit is lethal only while extending and while the boss still has energy.
		if(m_state == TentacleState.AttackForward && m_boss.m_curEnergy > 0)
        {
            SoundMan.Play(m_boss.m_sndTentacleHit, m_tentacle.transform.position);
            ctrlPlayer.Die(DieMode.Hook);
        }
	}


    public void StartAttack()
    {
        if(m_state == TentacleState.Searching)
        {
            EnterState(TentacleState.Waiting);
        }
    }

    public void CancelAttack()
    {
        if(m_state == TentacleState.Waiting)
        {
            EnterState(TentacleState.Resting);
        }
    }

    public void SetVunerableFX(bool state)
    {
        // Acts only when the requested state differs, so repeated calls do not restart the
        // particles.
        if(state != m_vulnerableFXState)
        {
            m_vulnerableFXState     = state;
            if(state)
            {
                if(m_vulnerableFX != null)
                    foreach(ParticleSystem fx in m_vulnerableFX)
                        fx.Play();
            }
            else
            {
                if(m_vulnerableFX != null)
                    foreach(ParticleSystem fx in m_vulnerableFX)
                        fx.Stop();
            }
        }
    }
}
