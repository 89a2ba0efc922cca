using UnityEngine;

/// <summary>
/// Control class for the teleport.
/// </summary>
public class ControlTeleport : ControlBase
{
    private GridTileTeleport m_tile;
	[HideInInspector] public int m_blockID = -1;
    private ControlTeleport m_teleOther;
	
    /// <summary>
    /// One second per trip: half to enter, half to leave.
    /// </summary>
    private const float m_teleTime = 1.0f;

    private Vector3 m_teleVortex;
	
    private float m_enterTimer = -1.0f;
    private float m_leaveTimer = -1.0f;
    private ControlPlayer m_telePlayer;
	
	public Transform m_fxEnter;
	public AudioClip m_sndEnter;
	
	public Transform m_fxLeave;
	public AudioClip m_sndLeave;
	
	public AudioClip m_sndFrag;

    /// <summary>
    /// Called when the script gets instantiated.
    /// </summary>
    public override void Start()
    {		
		base.Start();
    }

    public void InitTeleport(GridTileTeleport tile)
    {
        m_tile = tile;

		m_blockID = tile.m_tileID;
		
        // Players are detected at the vortex, one unit above the pad; they also arrive there and
        // effects play there.
        m_teleVortex = this.transform.position + new Vector3(0, 1.0f, 0);
    }

    /// <summary>
    /// Links the teleports.
    /// </summary>
    public void LinkTeleports()
    {
        // A negative m_blockID pairs by colour alone; otherwise colour and block ID must both
        // match. Exactly one partner is expected. Extra matches log an error and the first is
        // kept; no match logs an error and Update then does nothing.
        m_teleOther = null;
		
		if (m_blockID < 0) { // Old code, for a world that has only 2 teleporters, any 2 can be linked, as long as they are the same color.
			foreach (ControlTeleport c in m_world.m_teleInstances)
			{
				if (c != this && c.m_tile.m_color == m_tile.m_color)
				{
					if (m_teleOther == null) { // should be no setting twice, then it will not be null
						m_teleOther = c; 
					} else {
						Console.LogError("Teleports misconfigured: more than two of " + m_tile.m_color.ToString());
					}
					
				}
			}
		}
		else {	// New code for endless levels, teleporters will be linked only if they have the same m_color and the same m_blockID, so that multiple teleporters can be used without affecting each other.
			foreach (ControlTeleport c in m_world.m_teleInstances)
			{
				if (c != this && c.m_tile.m_color == m_tile.m_color && c.m_blockID == m_blockID)
				{
					if (m_teleOther == null) { // should be no setting twice, then it will not be null
						m_teleOther = c; 
					} else {
						Console.LogError("Teleports misconfigured: more than two of " + m_tile.m_color.ToString());
					}
					
				}
			}
		}

        if (m_teleOther == null) {
			Console.LogError("Teleports misconfigured: must be two of " + m_tile.m_color.ToString());
		}
    }
	
	private void TeleEnterFX()
	{
		// The player is off the optimizer while hidden, and TeleLeaveFX adds it back.
		m_world.OptimizerDel(m_world.m_playerInstance.gameObject);
		
		if (m_sndEnter) SoundMan.Play(m_sndEnter, m_teleVortex);
		
		if (m_fxEnter) {
			Transform t = (Transform)Instantiate(m_fxEnter, m_teleVortex + new Vector3( 0.0f, 0.0f, -1.0f), Quaternion.identity);
			Destroy(t.gameObject, 5.0f);
		}
	}
	
	private void TeleLeaveFX()
	{
		m_world.OptimizerAdd(m_world.m_playerInstance.gameObject);
		m_world.m_playerInstance.m_isTelefragTimer = 0.1f;
		
		if (m_sndLeave) SoundMan.Play(m_sndLeave, m_teleVortex);
		
		if (m_fxLeave) {
			Transform t = (Transform)Instantiate(m_fxLeave, m_teleVortex + new Vector3( 0.0f, 0.0f, -1.0f), Quaternion.identity);
			Destroy(t.gameObject, 5.0f);
		}
	}

    /// <summary>
    /// Called every frame. Frame-rate independent
    /// </summary>
    void Update()
    {
        if (m_teleOther == null) return;

        float tm = Time.deltaTime;

        // Timers are exclusive, so this pad accepts no new player while entering or leaving. When
        // the enter timer runs out, the player moves to the partner's vortex and the partner's
        // leave timer takes over.
        if (m_enterTimer > 0.0f)
        {
            m_enterTimer -= tm;


            if (m_enterTimer <= 0.0f)
            {
                // move player to teleOther and start teleport-out timer
                m_telePlayer.transform.position = m_teleOther.m_teleVortex;
                m_teleOther.m_telePlayer = m_telePlayer;
                m_teleOther.m_leaveTimer = m_teleTime * 0.5f;
            }
        }
        else if (m_leaveTimer > 0.0f)
        {
            m_leaveTimer -= tm;

            if (m_leaveTimer <= 0.0f)
            {
                // activate player and handle frag on arrival
				NGUITools.SetActive(m_telePlayer.gameObject, true);
				TeleLeaveFX();

				int fragged = 0;
				// Anything on these layers within 0.45 of the arrival point gets a telefrag. Layer
				// 10, used to detect players, is not in the mask. The sound plays only if some Die
				// returned 1.
				Collider[] hitColliders = Physics.OverlapSphere(m_teleVortex, 0.45f, 1<<0 | 1<<8 | 1<<9 | 1<<15 | 1<<21 | 1<<22);
				foreach (Collider c in hitColliders)
				{
					ControlBase cb = c.GetComponent<ControlBase>();
					if (cb) {
						fragged += cb.Die(DieMode.Telefrag);
					}
				}
				
				if (fragged > 0 && m_sndFrag) { SoundMan.Play(m_sndFrag, m_teleVortex); }
            }
        }
        else if (m_world.m_teleportsEnabled)
        {
			// Entry needs the player within 0.2 of the vortex with dig pressed this frame but not
			// the last; m_currDig is then cleared.
			Collider[] cols = Physics.OverlapSphere(m_teleVortex, 0.2f, 1<<10);

			for (int i = 0; i < cols.Length; i++) {
				ControlPlayer player = cols[i].gameObject.GetComponent<ControlPlayer>();
				
				if (player != null) {
					// move player to partTwo of teleport, hide it, mark it in progress
					if (player.m_currDig && !player.m_prevDig) {
						player.m_currDig = false;
						TeleEnterFX();
						m_telePlayer = player;
						// The player stays inactive for the whole transit.
						NGUITools.SetActive(m_telePlayer.gameObject, false);
						m_enterTimer = m_teleTime * 0.5f;
					}
				}
			}
		}
		
		// The pad model faces one way when teleports are enabled and is turned 180° about Y when
		// they are not. It is set every frame.
		if (m_world.m_teleportsEnabled)
			m_tile.m_tile.transform.rotation = Quaternion.Euler(new Vector3(-90.0f,  0.0f, 0.0f));
		else
			m_tile.m_tile.transform.rotation = Quaternion.Euler(new Vector3(-90.0f, 180.0f, 0.0f));
    }
}
