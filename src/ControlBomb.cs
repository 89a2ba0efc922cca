/*
 * Bomb with a three-second fuse that ticks once per whole second. Once it settles it becomes a
 * GridTileBomb in the world grid, and it explodes in a plus shape. FixedUpdate plays sounds for
 * push and landing moves, runs the fuse, and explodes only when the bomb is on the ground. While
 * the bomb has no tile, it either flies as a shot (super bombs, through LaunchBomb) or claims the
 * grid cell at its rounded position. The static BombExplosion kills tiles and actors, and its kill
 * count scales the camera rumble. The owner's m_floatingBombs count drops once the bomb settles or
 * is destroyed while still floating, and a bomb whose owner is gone or dead disarms itself.
 */
using System;
using UnityEngine;

public class ControlBomb : ControlBase
{
	public float m_force = 250f;

	public AudioClip m_sndExplode;

	public AudioClip m_sndTic;

	public AudioClip m_sndTac;

	public AudioClip m_sndLand;

	public AudioClip m_sndPush;

	private bool m_exploded;

	[HideInInspector]
	public GridTileBomb m_tileBomb;

	private float m_countdown = 3f;

	/// <summary>
	/// Holds the last whole-second value that made a sound. Starting at -1 means the first step
	/// always ticks.
	/// </summary>
	private int m_auxCountdown = -1;

	private TileMove m_prevTileMove;

	public Transform m_visual;

	private Vector3 m_visualLocalPos;

	private Vector3 m_visualLocalScale;

	private bool m_onGround = true;

	/// <summary>
	/// The bomb starts at half size. Update grows it to 0.75 while free and to 1 once it is on the
	/// grid.
	/// </summary>
	private float m_visualScale = 0.5f;

	[HideInInspector]
	public ControlPlayer m_ownerPlayer;

	[HideInInspector]
	public bool m_isFloatingBomb;

	public bool m_isSuperBomb;

	private bool m_shooting;

	private float m_shotDir;

	public bool m_bombExplodeOnTouch;

	private GridTileBomb m_tempTile;

	private float m_shootRotation;

	public float m_shootRotationVelocity = 3f;

	public override void Start()
	{
		base.Start();
		if (m_visual)
		{
			// The authored scale and position are saved before shrinking, so Update always scales
			// from the originals.
			m_visualLocalScale = ((Component)m_visual).transform.localScale;
			m_visualLocalPos = ((Component)m_visual).transform.localPosition;
			((Component)m_visual).transform.localScale = ((Component)m_visual).transform.localScale * m_visualScale;
			((Component)m_visual).transform.localPosition = ((Component)m_visual).transform.localPosition * m_visualScale;
		}
	}

	public void LaunchBomb(Vector3 initVel, float direction)
	{
		// Only super bombs can be shot; for other bombs this call does nothing.
		if (!m_isSuperBomb)
		{
			return;
		}
		m_shooting = true;
		base.rigidbody.velocity = new Vector3(initVel.x, 0f, 0f);
		base.rigidbody.AddForce(new Vector3(550f * direction, 0f, 0f));
		m_shotDir = direction;
		m_shootRotation = Time.time;
	}

	private void Update()
	{
		if (m_visual != null)
		{
			if (m_isSuperBomb)
			{
				// The angle is in turns times 360. Example: a velocity of 3 gives three turns per
				// second, with shotDir setting the spin direction.
				m_shootRotation += Time.deltaTime * m_shootRotationVelocity;
				((Component)m_visual).transform.rotation = Quaternion.Euler(0f, 180f, m_shotDir * m_shootRotation * 360f);
			}
			if (m_tileBomb == null)
			{
				// While free, the bomb bobs 0.1 at 1.5 cycles per second and sits 0.5 toward the
				// camera.
				m_visualScale = g_Misc.InterpolRealWithTime(m_visualScale, 0.75f, 8f);
				((Component)m_visual).transform.localPosition = m_visualLocalPos * m_visualScale + new Vector3(0f, Mathf.Sin(Time.time * (float)Math.PI * 3f) * 0.1f, -0.5f);

			}
			else
			{
				m_visualScale = g_Misc.InterpolRealWithTime(m_visualScale, 1f, 8f);
				float interpol;
				((Component)m_visual).transform.localPosition = g_Misc.InterpolVector3WithTime(((Component)m_visual).transform.localPosition, m_visualLocalPos, 3f, out interpol);
			}
			((Component)m_visual).transform.localScale = m_visualLocalScale * m_visualScale;
		}
	}

	private void FixedUpdate()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		if (m_tileBomb != null)
		{
			// A falling tile is not on the ground. The fuse can run out mid-fall, but the
			// explosion then waits for the first grounded step.
			m_onGround = ((m_tileBomb.m_move != TileMove.Fall) ? true : false);
			if (m_prevTileMove != m_tileBomb.m_move)
			{
				if (m_tileBomb.m_move == TileMove.Left || m_tileBomb.m_move == TileMove.Right)
				{
					SoundMan.Play(m_sndPush, base.transform.position);
				}
				else if ((m_tileBomb.m_move == TileMove.None) && m_prevTileMove == TileMove.Fall)
				{
					SoundMan.Play(m_sndLand, base.transform.position);
					if (m_world.m_landFX != null)
					{
						Transform landFx = (Transform)UnityEngine.Object.Instantiate(m_world.m_landFX, base.transform.position, Quaternion.identity);
						UnityEngine.Object.Destroy(((Component)landFx).gameObject, 3f);
					}
				}
				m_prevTileMove = m_tileBomb.m_move;
			}
		}
		else
		{
			m_onGround = true;
		}
		int prevCountdown = m_auxCountdown;
		// Rounds the remaining time up to whole seconds: 2.3 gives 3, and 0 gives 0. Odd values
		// play tic and even values play tac: 3 tic, 2 tac, 1 tic, 0 tac.
		m_auxCountdown = (int)(Mathf.Max(m_countdown, 0f) + 0.99f);
		if (m_auxCountdown != prevCountdown)
		{
			prevCountdown = m_auxCountdown;
			if ((m_auxCountdown & 1) != 0)
			{
				SoundMan.Play(m_sndTic, base.transform.position);
			}
			else
			{
				SoundMan.Play(m_sndTac, base.transform.position);
			}
		}
		m_countdown -= fixedDeltaTime;
		if (m_countdown <= 0f && m_onGround)
		{
			Die (DieMode.Alone);
		}
		if (m_tileBomb == null)
		{
			if (m_shooting)
			{
				if (m_bombExplodeOnTouch)
				{
					bool shouldExplode = false;
					int layerMask = 15238913;
					Collider[] cols = Physics.OverlapSphere(base.transform.position, 0.5f, layerMask);
					for (int index = 0; index < cols.Length; index++)
					{
						ControlStone controlStone = cols[index].GetComponent<ControlStone>();
						if (controlStone != null && controlStone.m_tile != null)
						{
							// Boulders also set off a touch bomb, even though they cannot die.
							if (controlStone.m_tile.CanDie() || controlStone.m_tile is GridTileBoulder)
							{
								shouldExplode = true;
							}
						}
						else
						{
							ControlBase controlBase = cols[index].gameObject.GetComponent<ControlBase>();
							// Example: with the default radius of 0.45, an actor within 0.7 of the
							// bomb triggers it.
							if (controlBase != null && controlBase != this && Vector3.Distance(base.transform.position, cols[index].bounds.center) <= 0.25f + controlBase.m_damageHitRadius)
							{
								shouldExplode = true;
							}
						}
					}
					if (shouldExplode)
					{
						Die (DieMode.Alone);
						m_shooting = false;
						return;
					}
				}
				// Probes 0.56 ahead in the shot direction. Temp tiles don't count as walls.
				GridTile tile = m_world.GetTile(new GridPos(base.transform.position + new Vector3(m_shotDir * 0.56f, 0f, 0f)));
				if (tile != null && tile is GridTileTemp == false)
				{
					if (m_bombExplodeOnTouch)
					{
						Die (DieMode.Alone);
						m_shooting = false;
						return;
					}
					// A bomb that doesn't explode on touch stops, turns kinematic, and commits the
					// cell it reserved in m_tempTile.
					m_shooting = false;
					base.rigidbody.velocity = Vector3.zero;
					base.rigidbody.isKinematic = true;
					if (m_tempTile != null && m_world.SetTile(m_tempTile, m_tempTile.m_gridPos))
					{
						m_tileBomb = m_tempTile;
						base.collider.enabled = true;
						if (m_isFloatingBomb && m_ownerPlayer != null)
						{
							m_isFloatingBomb = false;
							m_ownerPlayer.m_floatingBombs--;
						}
					}
				}
			}
			// Rounds the position to the nearest whole-unit cell.
			Vector3 position = new Vector3(Mathf.Round(base.transform.position.x), Mathf.Round(base.transform.position.y), 0f);
			GridPos gridPos = new GridPos(position);
			if (m_world.GetTile(gridPos) == null)
			{
				GridTileBomb gridTileBomb = new GridTileBomb(m_world, gridPos, base.gameObject.transform);
				// While shooting, the tile is only reserved; it enters the grid when the bomb hits
				// a wall.
				if (m_shooting)
				{
					m_tempTile = gridTileBomb;
				}
				else if (m_world.SetTile(gridTileBomb, gridTileBomb.m_gridPos))
				{
					m_tileBomb = gridTileBomb;
					base.collider.enabled = true;
					if (m_isFloatingBomb && m_ownerPlayer != null)
					{
						m_isFloatingBomb = false;
						m_ownerPlayer.m_floatingBombs--;
					}
				}
			}
		}
		if (m_ownerPlayer == null || m_ownerPlayer.m_isDead)
		{
			Disarm();
		}
	}

	public static int BombExplosion(GridWorld world, Vector3 centerPos, bool explodePlayer, bool isShot = false, float shotDir = 0f)
	{
		// Starts at 1, so even an empty blast reports one kill and gives a rumble of 0.35.
		int killCount = 1;
		// Passes 0 to 3 are the neighbours. Pass 4 matches no case and hits the centre cell.
		for (int i = 0; i < 5; i++)
		{
			GridPos gridPos = new GridPos(centerPos);
			Vector3 offset = Vector3.zero;
			bool showFx = true;
			switch (i)
			{
			case 0:
				// A shot blast skips the side behind its travel, and that pass re-hits the centre
				// instead. Example: with shotDir = 1, case 1 breaks early and keeps a zero offset.
				if (isShot && shotDir <= 0f)
				{
					break;
				}
				offset = new Vector3(1f, 0f, 0f);
				gridPos.x++;
				break;

			case 1:
				if (isShot && shotDir >= 0f)
				{
					break;
				}
				offset = new Vector3(-1f, 0f, 0f);
				gridPos.x--;
				break;

			case 2:
				offset = new Vector3(0f, 1f, 0f);
				// Grid y runs opposite to world y: one unit up in the world is gridPos.y - 1.
				gridPos.y--;
				break;

			case 3:
				offset = new Vector3(0f, -1f, 0f);
				gridPos.y++;
				break;
			}
			Vector3 pos = centerPos + offset;
			GridTile tile = world.GetTile(gridPos);
			if (tile != null)
			{
				// A destructible tile explodes and counts as a kill. A solid tile hides the effect
				// unless an actor dies at that point.
				if (tile.CanDie())
				{
					tile.DoExplode();
					tile = null;
					killCount++;
				}
				else
				{
					showFx = false;
				}
			}
			Collider[] colliders = Physics.OverlapSphere(pos, 0.4f);
			for (int j = 0; j < colliders.Length; j++)
			{
				ControlBase controlBase = colliders[j].gameObject.GetComponent<ControlBase>();
				if (controlBase != null)
				{
					// Players are spared unless explodePlayer is set and they are within 0.5 of
					// the blast point.
					if (controlBase is ControlPlayer && (!explodePlayer || Vector3.Distance(pos, controlBase.transform.position) > 0.5f))
					{
						continue;
					}
					int kills = controlBase.Die(DieMode.Bomb);
					if (kills > 0)
					{
						showFx = true;
					}
					killCount += kills;
				}
			}
			if (showFx)
			{
				Transform explosionFx = (Transform)UnityEngine.Object.Instantiate(world.m_explosionFX, pos, Quaternion.identity);
				UnityEngine.Object.Destroy(((Component)explosionFx).gameObject, 4f);
				if (world.m_waterSim && world.m_waterSim.TestWaterAtPosition(pos))
				{
					Transform bubblesFx = (Transform)UnityEngine.Object.Instantiate(world.m_bubblesFX, pos, Quaternion.identity);
					UnityEngine.Object.Destroy(((Component)bubblesFx).gameObject, 5f);
				}
			}
		}
		return killCount;
	}

	public override int Die(DieMode mode)
	{
		if (!base.enabled)
		{
			return 0;
		}
		if (m_exploded)
		{
			return 0;
		}
		// Freezing or being shot never sets the bomb off.
		if (mode == DieMode.Frozen || mode == DieMode.Shot)
		{
			return 0;
		}
		// A bomb set off by another blast doesn't play its own explode sound.
		if (mode != DieMode.Bomb)
		{
			SoundMan.Play(m_sndExplode, base.transform.position);
		}
		// Set before the blast, so an overlap that finds this bomb again gets 0 from Die.
		m_exploded = true;
		int killCount = 0;

		killCount = BombExplosion(m_world, base.transform.position, true);

		if (m_tileBomb != null)
		{
			m_tileBomb.Destroy();
			m_tileBomb = null;
		}
		UnityEngine.Object.Destroy(base.gameObject);
		// Example: 3 kills raise the rumble to at least 1.05.
		m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, (float)killCount * 0.35f);
		return killCount;
	}

	public void Disarm()
	{
		if (m_tileBomb!=null)
		{
			m_tileBomb.m_cube = null;
		}
		SoundMan.Play(m_sndPush, base.transform.position);
		AnimDeath component = base.gameObject.GetComponent<AnimDeath>();
		if (component != null)
		{
			// With AnimDeath the object stays alive, so the tile removal and owner bookkeeping are
			// run here directly.
			OnDestroy();
			base.enabled = false;
			component.enabled = true;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		if (m_tileBomb != null)
		{
			m_tileBomb.Destroy();
			m_tileBomb = null;
		}
		// A bomb destroyed before it settles still gives its floating slot back to the owner.
		if (m_isFloatingBomb && m_ownerPlayer != null)
		{
			m_isFloatingBomb = false;
			m_ownerPlayer.m_floatingBombs--;
			m_ownerPlayer = null;
		}
	}
}
