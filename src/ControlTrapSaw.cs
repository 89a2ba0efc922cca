/*
 * Drives a saw trap that crawls along the edges of solid tiles, spins its visual faster as the
 * player nears, digs or blows up the tile beside it, and kills or is killed on contact. InitSaw
 * sets the rotation sense and side, and GetDir derives from them the unit travel direction stored
 * in m_dir. Each physics step moves the saw along m_dir, probes two points just ahead to decide
 * whether to turn, and rederives m_dir from the new side. Die and the trigger handler share the
 * removal path, which also takes the object out of the world's optimizer list.
 */
using UnityEngine;

public class ControlTrapSaw : ControlBase
{
    public Transform m_visual;
    public float m_vel = 0.25f;
    public AudioClip m_sndDie;
    public int m_givePoints = 500;

    private TrapRot m_rot;
    private TrapSide m_side;
    private Vector3 m_dir;
    private bool m_up;
    private bool m_down;

	/// <summary>
	/// Maps rotation sense and side to a unit axis vector; counter-clockwise is the exact negation
	/// of clockwise for each side, and any rotation other than ClockWise takes the
	/// counter-clockwise branch. A side outside the four cases logs an error and yields a zero
	/// vector, which gives no movement along m_dir.
	/// </summary>
	private Vector3 GetDir(TrapRot rot, TrapSide side)
	{
		if (rot == TrapRot.ClockWise)
		{
			switch (side)
			{
			case TrapSide.Bottom: return new Vector3(1.0f, 0.0f, 0.0f);
			case TrapSide.Left: return new Vector3(0.0f, -1.0f, 0.0f);
			case TrapSide.Top: return new Vector3(-1.0f, 0.0f, 0.0f);
			case TrapSide.Right: return new Vector3(0.0f, 1.0f, 0.0f);
			}	
		}
		else
		{
			switch (side)
			{
			case TrapSide.Bottom: return new Vector3(-1.0f, 0.0f, 0.0f);
			case TrapSide.Left: return new Vector3(0.0f, 1.0f, 0.0f);
			case TrapSide.Top: return new Vector3(1.0f, 0.0f, 0.0f);
			case TrapSide.Right: return new Vector3(0.0f, -1.0f, 0.0f);
			}	
		}
		Console.LogError("weird!");
		return Vector3.zero;
	}
	
	/// <summary>
	/// Sets the starting side and direction; FixedUpdate changes both on its own after this.
	/// </summary>
	public void InitSaw(TrapRot rot, TrapSide side)
	{
		m_rot = rot;
		m_side = side;
		m_dir = GetDir(m_rot, m_side);
	}

    // Use this for initialization
    private void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Only the tile indices listed here block the saw; every other index counts as open.
    /// </summary>
    bool TestSolidPoint(Vector3 p)
    {
        GridPos g = new GridPos(p);
        int type = m_world.GetTileIndex(g);
        return type == 1 || type == 6 ||
            type == 7 || type == 11 ||
            type == 24;
    }

    // Update is called once per frame
    private void Update()
    {
        float d = Time.deltaTime;
        float distToPlayer = 99999;
        // Without a player the distance stays at 99999, so the spin runs at its slowest rate.
        if (m_world.m_playerInstance != null)
        {
            distToPlayer = Vector3.Distance(this.transform.position, m_world.m_playerInstance.transform.position);
            // Only ever lowers the sound field, so it holds the smallest distance reported to it.
            m_sound.m_sawMinPlayerDist = Mathf.Min(m_sound.m_sawMinPlayerDist, distToPlayer);                
        }

        // The spin rate rises linearly from 0.01 at 5 units or more to 0.03 at contact; at 2.5
        // units the factor is 1 - 0.5 = 0.5, giving 0.02.
        float vel = Mathf.Lerp(0.01f, 0.03f, Mathf.Max(0.0f, 1.0f - (distToPlayer / 5.0f)));
        if (m_rot == TrapRot.CounterClockWise)
            vel = -vel;

        // Spins the visual about its local Y axis by d * vel * 360 each frame, so scaling by frame
        // time keeps the rate independent of frame rate.
        m_visual.localRotation = m_visual.localRotation * Quaternion.EulerAngles(0, d * vel * 360, 0);
    }

    private void FixedUpdate()
    {
        float t = Time.fixedDeltaTime;
        // deltaSide is m_dir turned 90 degrees about Z toward the rotation sense; for clockwise on
        // Bottom, (1,0,0) becomes (0,1,0).
        float turn = (m_rot == TrapRot.ClockWise ? 90.0f : -90.0f);
        Vector3 deltaSide = Quaternion.Euler(0, 0, turn) * m_dir;

        this.transform.position += m_dir * m_vel * t;

        // Probes 0.05 ahead and 0.05 toward deltaSide; if that point is solid the side advances
        // one step, e.g. clockwise Bottom becomes Right and m_dir becomes (0,1,0).
        if (TestSolidPoint(this.transform.position + m_dir * 0.05f + deltaSide * 0.05f))
        {
            if (m_rot == TrapRot.ClockWise)
            {
                switch (m_side)
                {
                    case TrapSide.Bottom: m_side = TrapSide.Right; break;
                    case TrapSide.Left: m_side = TrapSide.Bottom; break;
                    case TrapSide.Top: m_side = TrapSide.Left; break;
                    case TrapSide.Right: m_side = TrapSide.Top; break;
                }
            }
            else
            {
                switch (m_side)
                {
                    case TrapSide.Bottom: m_side = TrapSide.Left; break;
                    case TrapSide.Left: m_side = TrapSide.Top; break;
                    case TrapSide.Top: m_side = TrapSide.Right; break;
                    case TrapSide.Right: m_side = TrapSide.Bottom; break;
                }
            }
            m_dir = GetDir(m_rot, m_side);
        }
        else if (!TestSolidPoint(this.transform.position + m_dir * 0.05f - deltaSide * 0.05f ))
        {
            // Reached when the point 0.05 ahead and 0.05 away from deltaSide is open; the side
            // steps the opposite way, e.g. clockwise Bottom becomes Left and m_dir becomes
            // (0,-1,0).
            if (m_rot == TrapRot.ClockWise)
            {
                switch (m_side)
                {
                    case TrapSide.Bottom: m_side = TrapSide.Left; break;
                    case TrapSide.Left: m_side = TrapSide.Top; break;
                    case TrapSide.Top: m_side = TrapSide.Right; break;
                    case TrapSide.Right: m_side = TrapSide.Bottom; break;
                }
            }
            else
            {
                switch (m_side)
                {
                    case TrapSide.Bottom: m_side = TrapSide.Right; break;
                    case TrapSide.Left: m_side = TrapSide.Bottom; break;
                    case TrapSide.Top: m_side = TrapSide.Left; break;
                    case TrapSide.Right: m_side = TrapSide.Top; break;
                }
            }
            m_dir = GetDir(m_rot, m_side);
        }

        
        {
            // Looks half a unit toward deltaSide, using the deltaSide from before any turn this
            // step; a diggable tile there is dug, otherwise a tile that can die is exploded.
            Vector3 inSawProj = this.transform.position + deltaSide * 0.5f;

            GridTile tile = m_world.GetTile(new GridPos(inSawProj));
            if (tile != null)
            {
                if (tile.CanDig())
                {
                    tile.DoDig();
                }
                else if (tile.CanDie())
                {
                    tile.DoExplode();
                }
            }
        }
	}

    /// <summary>
    /// Also called directly from Die when a death animation keeps the object alive, so
    /// deregistration happens either way.
    /// </summary>
    private void OnDestroy()
    {
        m_world.OptimizerDel(this.gameObject);
    }

    /// <summary>
    /// Only Alone and Telefrag deaths count, returning 1; any other mode leaves the saw untouched
    /// and returns 0. With an AnimDeath component the object stays and this script is disabled so
    /// movement stops while the animation plays; otherwise it is destroyed at once.
    /// </summary>
    public override int Die(DieMode mode)
    {
        if (mode == DieMode.Alone || mode == DieMode.Telefrag)
        {
            m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 0.5f);
            AudioSource.PlayClipAtPoint(m_sndDie, this.transform.position);
            ControlEnemy.EnemyGivePointsAndCombo(m_world, this.transform, mode, m_givePoints);
            AnimDeath animDeath = this.gameObject.GetComponent<AnimDeath>();
            if (animDeath != null)
            {
                OnDestroy();
                enabled = false;
                animDeath.enabled = true;
            }
            else
                Destroy(this.gameObject);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// A stone whose tile is a crate kills the saw. A player dies only when both the super and
    /// telefrag timers are negative; while either is zero or more the saw dies instead.
    /// </summary>
    private void OnTriggerEnter_Kill(Collider other)
    {
        ControlStone other_stone = other.GetComponent<ControlStone>();
        if (other_stone != null)
        {
            GridTile tile = other_stone.m_tile;
            if (tile is GridTileCrate)
            {
                Die(DieMode.Alone);
            }
        }

        if (other != null)
        {
            ControlPlayer playerCtrl = other.GetComponent<ControlPlayer>();
            if (playerCtrl != null)
            {
                if (playerCtrl.m_isSuperTimer < 0.0f && playerCtrl.m_isTelefragTimer < 0.0f)
                {
                    playerCtrl.Die(DieMode.TrapSaw);
                }
                else
                {
                    Die(DieMode.Alone);
                }
            }
        }
    }
}
