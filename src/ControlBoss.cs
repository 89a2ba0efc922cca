/*
 * Base boss driven by GridWorld: the engine calls InitBoss when a fight starts and FinishBoss when
 * it is won, and its camera aims at m_bossCharacter plus m_bossFocusDeltaPos. Energy is refilled
 * to m_maxEnergy at Awake, at Start and at each InitBoss.
 */
using UnityEngine;

public class ControlBoss : ControlBase
{
	public string m_bossName;
	public Texture m_bossPicture;

	public Transform m_visual;
	public Transform m_giveStarPosition;
	public Transform[] m_bossPartPosition;
	public Vector3 m_bossFocusDeltaPos;

	public int m_maxEnergy = 4;
	[HideInInspector]
	public int m_curEnergy;

	public ParticleSystem[] m_vulnerableFX;

	public AudioClip m_sndAttack;
	public AudioClip m_sndCutscene;
	public AudioClip m_sndDeath;
	public AudioClip m_sndHit;
	public AudioClip m_sndLand;

	[HideInInspector]
	public ControlBoss m_bossCharacter;

	bool m_vulnerableFXState;

	public override void Awake()
	{
		base.Awake();
		m_bossCharacter = this;
		m_curEnergy = m_maxEnergy;
	}

	public override void Start()
	{
		base.Start();
		m_curEnergy = m_maxEnergy;
	}

	public virtual void InitBoss()
	{
		m_curEnergy = m_maxEnergy;
		SetVunerableFX(false);
	}

	public virtual void FinishBoss()
	{
		SetVunerableFX(false);
		RestrictPlayerFlight(-1);
	}

	// the player was killed: the fight stops, and starts again (InitBoss) when the player comes back to its start
	public virtual void PlayerHit()
	{
		m_world.m_inBossFight = false;
		SetVunerableFX(false);
	}

	public virtual void OnCheatCodeKB()
	{
		Die(DieMode.Bomb);
	}

	public void SetVunerableFX(bool state)
	{
		// A call with the state already held does nothing, so the particle systems are played or
		// stopped only on a change; null entries are skipped.
		if (state == m_vulnerableFXState)
		{
			return;
		}
		m_vulnerableFXState = state;
		if (m_vulnerableFX == null)
		{
			return;
		}
		foreach (ParticleSystem fx in m_vulnerableFX)
		{
			if (fx == null)
			{
				continue;
			}
			if (state)
			{
				fx.Play();
			}
			else
			{
				fx.Stop();
			}
		}
	}

	/// <summary>
	/// FinishBoss passes -1; nothing is set while there is no world or player.
	/// </summary>
	public void RestrictPlayerFlight(int maxFlyY)
	{
		if (m_world != null && m_world.m_playerInstance != null)
		{
			m_world.m_playerInstance.m_maxFlyY = maxFlyY;
		}
	}
}
