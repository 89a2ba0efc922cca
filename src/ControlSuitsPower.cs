using UnityEngine;

/// <summary>
/// Control class for the suits power.
/// </summary>
public class ControlSuitsPower : ControlBase
{
    [HideInInspector] public Gadget m_suit; // add suit type
    public Transform m_visual; // add pointer to visual to animate rotation
    [HideInInspector] public Renderer m_visualSkin; // add renderer for the skin
	public Texture2D[] m_suitTextures = null; // texture for each suit type
	
	[HideInInspector] public bool m_isFloating;
	public Transform m_catchFX;

    /// <summary>
    /// Called when the script gets instantiated.
    /// </summary>
    public override void Start()
    {
		base.Start();
		
		m_visualSkin = m_visual.renderer;
		// m_suit indexes m_suitTextures, so the array needs an entry for every Gadget value used.
		m_visualSkin.material.mainTexture = m_suitTextures[(int)m_suit];
    }


	/// <summary>
	/// Needs m_visualSkin, which Start sets, so call this after Start.
	/// </summary>
	public void SetSuit(Gadget suit)
	{
		m_suit = suit;
		m_visualSkin.material.mainTexture = m_suitTextures[(int)m_suit];
	}
	
	void FixedUpdate()
    {
		if (!m_isFloating) {
			// The probe sits 0.25 below the centre. In water, gravity is off and an upward
			// acceleration of 20 lifts the pickup.
			bool wt = m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0.0f, -0.25f, 0.0f)) ? true : false;
			rigidbody.useGravity = !wt;
			
			if (wt) {
				rigidbody.AddForce(0, 20, 0, ForceMode.Acceleration);
			}
		}
		else {
			// A floating pickup hangs without gravity until it touches water, then behaves as
			// above.
			rigidbody.useGravity = false;
			
			bool wt = m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0.0f, -0.25f, 0.0f)) ? true : false;
			
			if (wt) { 
				m_isFloating = false;
			}
		}
	}
	
    /// <summary>
    /// Called every frame.
    /// </summary>
    void Update()
    {
		if (m_visual != null) {
			// Turns a quarter circle per second around Z after the -90° tilt.
			m_visual.transform.localRotation = Quaternion.Euler(-90f, 0.0f, 0.0f) * Quaternion.AngleAxis(Time.time * 360.0f * 0.25f, new Vector3(0, 0, 1));
		}
		
		// Tiny radius: only things on layers 0, 10, 21 or 22 overlapping the centre count.
		Collider[] cols = Physics.OverlapSphere(gameObject.transform.position, 0.05f, 1 << 0 | 1 << 10 | 1 << 21 | 1 << 22); // has to kill stone as well
		
		for (int i = 0; i < cols.Length; i++) 
		{
			ControlPlayer cp = cols[i].gameObject.GetComponent<ControlPlayer>();
			
			if (!m_isFloating) {
				// A pickup that is not floating destroys stones it overlaps.
				ControlStone cs = cols[i].gameObject.GetComponent<ControlStone>();
				
				if (cs != null)
				{
					cs.Die(DieMode.Telefrag);
				}
			}
			
			if (cp != null) {
				SoundMan.Play(m_sound.m_starCollect, transform.position);
				
				if (m_catchFX != null) {
					Transform t = (Transform)Instantiate(m_catchFX, transform.position + new Vector3( 0.0f, 0.0f, -1.0f), Quaternion.identity);
					Destroy(t.gameObject, 3.0f);
				}
				
				// Destroy is deferred, so transform.position still holds for the suit change. The
				// return ends the loop so only one player collects it, once.
				Destroy(gameObject);
				
				// The suit changes only in an endless world.
				if (m_world is GridWorldEndless) {
					((GridWorldEndless)m_world).ChangePlayerSuit(m_suit, transform.position);
				}
				
				return;
			}
		}
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
		if (m_world)
		{
			m_world.OptimizerDel(gameObject);
		}
    }
}
