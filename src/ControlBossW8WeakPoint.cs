/*
 * Links the boss eye to the boss body and controls how dangerous it is. While SetFire has made it
 * deadly, it kills a touching player by fire and fades its audio in; otherwise the audio fades
 * out. Its material colours ease toward the deadly or the vulnerable pair. Hits reach
 * ControlBossW8Main as Shot, but Die forwards them only while the boss is vulnerable.
 */
using UnityEngine;

class ControlBossW8WeakPoint : ControlBase
{
	public ControlBossW8Main	 	m_main;
	public Transform m_particles;

	public Color		m_colorDeadly;
	public Color		m_colorVulnerable;

	public Color		m_colorRimDeadly;
	public Color		m_colorRimVulnerable;

	public ParticleSystem[] 		m_vulnerableFX;
	private	bool					m_vulnerableFXState = false;

	[HideInInspector]
	public bool 		m_isDeadly;
	private Color 		m_colorCurrent;
	private Color 		m_colorRimCurrent;
	private	float		m_soundVolume;
	
	public override void Start()
	{
		base.Start();
		// Looks up the boss body on the grandparent; without a parent, m_main stays as assigned.
		if(transform.parent != null)
			m_main = transform.parent.parent.GetComponent<ControlBossW8Main>();

		m_isDeadly = false;
		m_colorCurrent = m_colorVulnerable;
		m_colorRimCurrent = m_colorRimVulnerable;
	}

	public void SetVisible(bool option)
	{
		Renderer[] rrs = GetComponentsInChildren<Renderer>();
		foreach(Renderer rr in rrs)
		{
			rr.enabled = option;
		}
	}

	void Update() 
	{
		m_colorCurrent = g_Misc.InterpolColorWithTime(m_colorCurrent, m_isDeadly? m_colorDeadly : m_colorVulnerable, 3);
		m_colorRimCurrent = g_Misc.InterpolColorWithTime(m_colorRimCurrent, m_isDeadly? m_colorRimDeadly : m_colorRimVulnerable, 2);

		Renderer[] rrs = GetComponentsInChildren<Renderer>();
		foreach(Renderer rr in rrs)
		{
			rr.material.SetColor("_Color", m_colorCurrent);
			rr.material.SetColor("_RimColor", m_colorRimCurrent);
		}
	}

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		
		if(m_isDeadly)
		{
			// Kills the first player found within 0.25 units and returns, skipping the volume
			// update for that step.
			Collider[] cols		= Physics.OverlapSphere(transform.position, 0.25f, 1024);
			for(int i = 0; i < cols.Length; i++)
			{
				ControlPlayer pl = cols[i].gameObject.GetComponent<ControlPlayer>();
				if(pl != null)
				{
					pl.Die(DieMode.Fire);
					return;
				}
			}

			// Volume ramps at one unit per second, so it reaches full about a second after the
			// fire starts; it is clamped to 0..1 below.
			if(m_soundVolume < 1.0f)
				m_soundVolume += dt;
		}
		else 
		{
			if(m_soundVolume > 0)
				m_soundVolume -= dt;
		}

		GetComponent<AudioSource>().volume = Mathf.Max(0.0f, Mathf.Min(m_soundVolume, 1.0f));

	}

	public void SetFire(bool option)
	{
		// Without a particle transform nothing changes, not even m_isDeadly.
		if(m_particles != null)
		{
			m_isDeadly = option;
			m_particles.GetComponent<ParticleSystem>().renderer.enabled = option;
			if(!option)
			{
				m_particles.GetComponent<ParticleSystem>().Stop();
			}
			else
			{
				m_particles.GetComponent<ParticleSystem>().Play();
			}
		}
	}

	void OnTriggerEnter(Collider other) 
    {
		// Forwards any trigger contact as Shot, without the vulnerability check that Die applies.
		if(m_main)
		{
			m_main.Die(DieMode.Shot);
		}
		else 
		{
			Console.Log("BossW8 Eye - m_main = null!");
		}
    }
	
	public override int Die(DieMode mode)
	{
		Console.Log("WEAK POINT DIE: "+mode);
		
		if(m_main)
		{
			// Tile smashes never damage the boss.
			if(mode == DieMode.SmashTile)
			{
				return 0;
			}
			else if(m_main.m_isVulnerable)
			{
				int res = m_main.Die(DieMode.Shot);
				return res;
			}
		}
		else 
		{
			Console.Log("BossW8 Eye - m_main = null!");
		}

		return 0;
	}

	public virtual void SetVunerableFX(bool state)
	{
		// Repeated calls with the same state do nothing, so the particle systems are not
		// restarted.
		if(state != m_vulnerableFXState) 
		{
			m_vulnerableFXState = state;

			if(state) {
				if(m_vulnerableFX != null) {
					foreach(ParticleSystem p in m_vulnerableFX) {
						p.Play ();
					}
				}
			}
			else {
				if(m_vulnerableFX != null) {
					foreach(ParticleSystem p in m_vulnerableFX) {
						p.Stop ();
					}
				}
			}
		}
	}
}
