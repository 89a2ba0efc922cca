/*
 * Drives one grid-based enemy. Start reads the level's IA layer to pick a starting direction, or
 * to build a fixed route. FixedUpdate handles water, gravity, attack jumps, movement force and
 * contact with the player; it calls UpdateIA, which turns the enemy and runs the shot cycle, once
 * m_stopTimer runs out. LateUpdate picks rotation, alert colour and animation. A GridTileTemp
 * follows the enemy's cell so the grid sees it as occupied. Die takes every kind of harm: it may
 * first switch to a holding state (ice, trap, shock) that FixedUpdate later finishes. Static combo
 * fields are shared by all enemies.
 */
using System.Collections;
using UnityEngine;

public class ControlEnemy : ControlBase {
	public float m_force = 100f;
	public float m_maxVel = 4f;
	/// <summary>
	/// Combo window in seconds, shared by all enemies: a kill within this time of the previous one
	/// extends the combo. It is also the divisor in GetComboFX.
	/// </summary>
	public const float m_enemyComboMaxTime = 1f;
	/// <summary>
	/// Written each LateUpdate for choosing the animation: horizontal speed when using gravity,
	/// full speed otherwise, then scaled down while turning.
	/// </summary>
	public float m_currVel;
	/// <summary>
	/// Multiplies both the movement force and the attack-jump force while m_onWater; 0.5 halves
	/// both.
	/// </summary>
	public float m_underwaterMulForce = 0.5f;
   	/// <summary>
   	/// Seconds spent in water before dying with DieMode.Water; 0 turns the check off.
   	/// </summary>
   	public float m_underwaterMaxTime = 0f;

	public Transform m_fireFX;
	public Texture2D m_shockTextureFX;
	public float m_shockScaleFX = 1f;
	public Vector3 m_shockRotationFX = Vector3.zero;
	/// <summary>
	/// Shock effect instance and its countdown. DoShock sets the timer to 0.5 s, and FixedUpdate
	/// calls Die(DieMode.Shock) once it reaches zero.
	/// </summary>
	Transform m_shockFX;
	float m_shockTimer;
	public Transform m_visual;
	public EnemyBehavior m_behavior;
	public bool m_useGravity = true;
	public bool m_avoidFalling = false;
	public bool m_underwaterOnly = false;
	/// <summary>
	/// Used only with m_underwaterOnly: seconds out of water, not counting attack jumps, before the
	/// enemy dies.
	/// </summary>
	public float m_outsideWaterMaxTime = 2f;
	/// <summary>
	/// Pause in seconds after each turn for StopHoriz and also StopVert enemies.
	/// </summary>
	public float m_stopHorizTimer = 2f;
	public float m_visualTurnSpeed = 8f;
	/// <summary>
	/// Scales m_visualTurnSpeed while in water; 0.33 makes the visual turn about three times
	/// slower.
	/// </summary>
	public float m_underwaterTurnSpeedMul = 0.33f;
	/// <summary>
	/// Yaw offset in degrees from a pure side view: facing right gives -m_sideRotation, facing left
	/// gives -180 + m_sideRotation.
	/// </summary>
	public float m_sideRotation = 30f;
	/// <summary>
	/// Cooldown after a turn before another turn is allowed, counted down in m_turnTimerH and
	/// m_turnTimerV.
	/// </summary>
	public float m_turnWaitTimer = 1f;
	public float m_animSpeed = 1f;
	public float m_zombieDir = 0;

	public ControlSarcophagus m_sarcophagus;
	public Transform m_dieFX;
	public int m_givePoints;
	public Material m_alertMaterial;
	public Color m_alertColorOn = Color.white;
	public Color m_alertColorOff = Color.white;
	public Transform m_shotPrefab;
	public AudioClip m_shotSound;

	public EnemyShootMode m_shootMode;
	/// <summary>
	/// Multiplies both the force and the speed cap while m_isZombieTimer is positive.
	/// </summary>
	public float m_zombieMul = 2f;
	/// <summary>
	/// Wind-up in seconds between deciding to shoot and the shot leaving, held in
	/// m_shootTriggerTimer; movement input stays off during it.
	/// </summary>
	public float m_shootTriggerSecs = 1f;
	/// <summary>
	/// Cool-down after a shot before the next target check may fire, held in m_shootWaitTimer.
	/// </summary>
	public float m_shootWaitSecs = 2f;
	/// <summary>
	/// Counts Shoot4AndRotate volleys. The rotating visual aims at 45 degrees times this count, and
	/// odd counts offset the four shots by 45 degrees.
	/// </summary>
	[HideInInspector]
	public int m_shoot4AndRotateCounter;
	/// <summary>
	/// Set to 1 s after each shot; when it runs out, the volley counter advances.
	/// </summary>
	float m_shoot4AndRotateTimer;

	/// <summary>
	/// Route from FindPath as GridPos cells in walking order. While FindPath runs, it holds
	/// FindPathNode entries used for visited-cell checks.
	/// </summary>
	[HideInInspector]
	public ArrayList m_pathSteps;
	/// <summary>
	/// Set when FindPath reaches the enemy's own cell again. The route is then walked in one
	/// direction without bouncing at the ends.
	/// </summary>
	[HideInInspector]
	public bool m_isPathLoop;
	[HideInInspector]
	//Next step index (i + 1, (i + 2) ...)
	public int m_pathIndex;
	[HideInInspector]
	//1 = clockwise, -1 counter-clockwise
	public int m_pathDir = 1;
	/// <summary>
	/// Set when the next route cell lies on the opposite grid edge (column 0 or 8); FixedUpdate
	/// then shifts the body by the 8-unit world width.
	/// </summary>
	[HideInInspector]
	public bool m_pathWrap;
	/// <summary>
	/// m_pathLastRotation and m_pathNextRotation are the Euler angles that RotateEnemy sets up.
	/// m_pathRotationAmount, from 0 to 1, is the blend factor between them, advanced in
	/// FixedUpdate.
	/// </summary>
	[HideInInspector]
	public Vector3 m_pathLastRotation;
	[HideInInspector]
	public Vector3 m_pathNextRotation;
	[HideInInspector]
	float m_pathRotationAmount;
	/// <summary>
	/// Number of ghost rotations done on the current side of column 4. RotateEnemy allows one per
	/// side and resets the count at column 4.
	/// </summary>
	[HideInInspector]
	int m_numberOfTurns;
	

	/// <summary>
	/// Fixed visual rotation for non-horizontal behaviours (WallMove sets it to match its wall).
	/// LateUpdate combines it with the prefab's original rotation.
	/// </summary>
	Quaternion m_visualRot = Quaternion.identity;
	Quaternion m_visualOriginalRot = Quaternion.identity;
	bool m_hasFire = false;
	bool m_onWater = false;
	/// <summary>
	/// Deadly water at the enemy's own position, sampled from the water simulation. It is separate
	/// from the level-wide m_world.m_waterIsDeadly.
	/// </summary>
	bool m_waterAreaIsDeadly = false;
	/// <summary>
	/// Holding states entered by Freeze, DoTrap and DoShock. Each one makes FixedUpdate run only
	/// its own branch and return.
	/// </summary>
	bool m_isFrozen;
	bool m_inTrap;
	bool m_inShock;
	/// <summary>
	/// Positive while the enemy is alert. Drives the Alert animation and the alert colour, and on
	/// its rising edge plays m_sndAlert.
	/// </summary>
	float m_isAlertTimer;
	public Transform m_shoot4RotateVisual;
	public AudioClip m_sndAlert;

	float m_onWaterTime, m_offWaterTime;
	/// <summary>
	/// Movement signs: -1, 0 or 1 on each axis.
	/// </summary>
	int m_dirH, m_dirV;
	/// <summary>
	/// For WallMove, the side its wall is on (1 or -1); 0 for every other behaviour.
	/// </summary>
	int m_dirWall;
	/// <summary>
	/// Facing value eased toward m_dirH in LateUpdate: -1 is left, 1 is right, and values in
	/// between mean a turn is in progress.
	/// </summary>
	float m_rot;
	bool m_currRight, m_currLeft, m_currUp, m_currDown;
	/// <summary>
	/// Temporary tile marking the enemy's cell, plus whether SetTile actually placed it there (the
	/// cell may already be taken).
	/// </summary>
	GridTile m_moveTempTile;
	bool m_moveTempOnGrid;
	/// <summary>
	/// While positive, UpdateIA is skipped and all movement input is off. Many events extend it
	/// with Mathf.Max.
	/// </summary>
	float m_stopTimer;
	/// <summary>
	/// Random value from 0 to 1 per enemy, used to put each trapped enemy's float animation out of
	/// phase.
	/// </summary>
	float m_uniqueness;
	/// <summary>
	/// Positive while an awakened zombie rushes; during that time force and speed cap are
	/// multiplied by m_zombieMul.
	/// </summary>
	float m_isZombieTimer;
	[HideInInspector]
	public bool m_isZombieAwake;
	/// <summary>
	/// Set when the zombie sees the player, or by Die on a sarcophagus-bound zombie. Nothing in
	/// this class clears it, so UpdateIA keeps topping m_isZombieTimer up to 15.
	/// </summary>
	bool m_wakeUpZombie;
	Transform m_TrapCapturedFX;
	/// <summary>
	/// Checkpoint counter at the moment of capture; a trapped enemy dies when the counter changes.
	/// </summary>
	int m_bubbleCheckpointNum;
	bool m_onGround = true;
	/// <summary>
	/// Cleared when the level ends or the player dies, so the following Die awards no points.
	/// </summary>
	bool m_canGivePoints = true;
	/// <summary>
	/// Attack-jump state: direction sign, full duration, cut-off time, elapsed time, current cosine
	/// value, and the number of reversals so far.
	/// </summary>
	float m_attackJumpDir;
	float m_attackJumpTotTime, m_attackJumpCutTime, m_attackJumpCurTime;
	float m_attackJumpAmount;
	int m_attackJumpSeqCount;
	float m_waterSplashFXTimer;
	public float m_attackJumpForce = 200f;
	public float m_attackJumpTime = 1.5f;
	[HideInInspector]
	public bool m_isAnimDeathEnabled = true;
	/// <summary>
	/// Shared by all enemies: until Time.fixedTime passes it, AI is skipped and every animation is
	/// held at speed 0.
	/// </summary>
	static float m_stopAllEnemiesTimeOut;
	/// <summary>
	/// Drift velocity of a trapped enemy toward the player.
	/// </summary>
	Vector3 m_bubbleVel = Vector3.zero;
	

	/// <summary>
	/// Any tile counts as blocking except a moving character's GridTileTemp. Used only for the
	/// direction choice at spawn.
	/// </summary>
	private bool IsTileOccupied(GridPos gPos)
	{
		GridTile gt = m_world.GetTile(gPos);
		
		return gt != null && !(gt is GridTileTemp);
	}
	


	public override void Start() {
		base.Start();
		m_isZombieAwake = false;
		m_uniqueness = Random.Range(0f, 1f);
		// Spawn cell. FindPath also treats this cell as the loop target.
		GridPos gPos = new GridPos(transform.position);
		// Ghosts get no temp tile, so they never occupy the grid and are never seen as blocking.
		if (m_behavior != EnemyBehavior.PathMoveGhost) {
			//Add temporary tile
			m_moveTempTile = new GridTileTemp(m_world, gPos, false, this);
		} else {
			m_moveTempTile = null;
		}
		
		if (m_world.m_grid != null && g_AllLevels.GetSelLevel() != null) {
				
			LevelLayer ia = g_AllLevels.GetSelLevel().GetIALayer();
			int iaValue;
			if (ia != null) {
				// The spawn cell is clamped into the layer's bounds; the array is indexed by row
				// y, then column x.
				iaValue = ia.m_tiles[Mathf.Clamp(gPos.y, 0, ia.m_tiles.GetLength(0) - 1), Mathf.Clamp(gPos.x, 0, ia.m_tiles.GetLength(1) - 1)];
			} else {
				iaValue = 0;
			}
			
			// Each of these four IA codes sets one movement sign. Any other value leaves both
			// signs at 0, so the neighbour-based choice below applies.
			switch (iaValue) {
			case 47:
				m_dirH = 1;
				break;
			case 48:
				m_dirH = -1;
				break;
			case 55:
				m_dirV = 1;
				break;
			case 56:
				m_dirV = -1;
				break;
			}
				
			bool rightBlocked = IsTileOccupied(new GridPos(gPos.x + 1, gPos.y));
			bool leftBlocked = IsTileOccupied(new GridPos(gPos.x - 1, gPos.y));
			bool botBlocked = IsTileOccupied(new GridPos(gPos.x, gPos.y - 1));
			bool topBlocked = IsTileOccupied(new GridPos(gPos.x, gPos.y + 1));
			
				
			// A WallMove enemy clings to a wall. Position on the axis it does not move along is
			// frozen, and m_dirWall records the side of the solid tile for later turning and
			// shooting.
			if (m_behavior == EnemyBehavior.WallMove)
			{
				
				if (m_dirH != 0)
				{
					// Horizontal wall crawlers are switched to column shooting; Never is kept as
					// is.
					if (m_shootMode != EnemyShootMode.Never) {
						m_shootMode = EnemyShootMode.PlayerOnSightColumn;
					}
					rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
					// A blocked cell below gives m_dirWall 1 and a visual turned 180 degrees;
					// otherwise m_dirWall is -1 with the default rotation.
					if (botBlocked)
					{
						m_dirWall = 1;
						m_visualRot = Quaternion.Euler(0, 0, 180);
					}
					else
					{
						m_dirWall = -1;
						
					}
					
					
				}
				if (m_dirV != 0)
				{
					if (m_shootMode != EnemyShootMode.Never) {
						m_shootMode = EnemyShootMode.PlayerOnSightLine;
					}
					
					rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
					// Wall on the right gives m_dirWall 1 and a visual turned 90 degrees;
					// otherwise m_dirWall is -1 and the visual is turned -90.
					if (rightBlocked)
					{
						m_dirWall = 1;
						m_visualRot = Quaternion.Euler(0, 0, 90);
					}
					else
					{
						m_dirWall = -1;
						m_visualRot = Quaternion.Euler(0, 0, -90);
					}
				}
			}
			
			else if (m_behavior == EnemyBehavior.PathMove || m_behavior == EnemyBehavior.PathMoveGhost) {
				//Find the path the enemy moves along
				m_pathSteps = new ArrayList();
				// The vertical sign is negated before walking the IA layer. The empty list is
				// replaced by FindPath's result, the route ordered from one end to the other.
				m_pathSteps = FindPath(gPos, new int[2]{m_dirH,m_dirV*-1}, false);

				// An open route starts at index 0 with direction -1. FixedUpdate flips the
				// direction to +1 on the first arrival, because index 0 is an end.
				if(m_isPathLoop == false)
				{
					m_pathDir = -1;
				}
				// Path movers steer only by m_pathSteps, so the plain direction signs are cleared.
				m_dirH = 0;
				m_dirV = 0;
				
				
			}

			else if (m_dirH == 0 && m_dirV == 0)
			{
				
				if (m_behavior == EnemyBehavior.SimpleHoriz || m_behavior == EnemyBehavior.ZombieHoriz || m_behavior == EnemyBehavior.StopHoriz || m_behavior == EnemyBehavior.SimpleBoth || m_behavior == EnemyBehavior.TowerHoriz)
				{
					// Walk away from a single blocked side. With both sides blocked, or neither,
					// pick left or right at random.
					if ((rightBlocked && leftBlocked) || (!rightBlocked && !leftBlocked))
					{
						m_dirH = (Random.Range(0, 2) == 1) ? 1 : -1;
					}
					else if (rightBlocked)
					{
						m_dirH = -1;
					}
					else
					{
						m_dirH = 1;
					}
				}

				if (m_behavior == EnemyBehavior.SimpleVert || m_behavior == EnemyBehavior.StopVert || m_behavior == EnemyBehavior.SimpleBoth)
				{
					// Vertical: random only when both ends are blocked. Down if only the top is
					// blocked; otherwise up, which includes the case where neither is blocked.
					if (botBlocked && topBlocked)
					{
						m_dirV = (Random.Range(0, 2) == 1) ? 1 : -1;
					}
					else if (topBlocked)
					{
						m_dirV = -1;
					}
					else
					{
						m_dirV = 1;
					}
				}
			}
		}
		
		m_zombieDir = m_dirH;
		// A random first cool-down in [0, m_shootWaitSecs] spreads out the first shots of enemies
		// spawned together.
		m_shootWaitTimer = Random.Range(0f, m_shootWaitSecs);
		// Starting m_rot at the facing means LateUpdate plays no turn at spawn, and the shooting
		// facing check passes at once.
		m_rot = m_dirH;
		m_hasFire = m_fireFX != null ? true : false;
		if (m_hasFire) {
			m_fireFX.GetComponent<ParticleSystem>().Play();
		}

		rigidbody.useGravity = m_useGravity;
		// Keeps the enemy still for its first second.
		m_stopTimer = 1f;

		if (m_visual) {
			m_visualOriginalRot = m_visual.localRotation;
			if (m_visual.animation) {
				// Every clip is disabled, so nothing plays until LateUpdate picks one. Clips
				// enabled later count there as special animations.
				m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
				foreach (AnimationState anim in m_visual.animation) {
					anim.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Restarts the fire particles when re-enabled, as long as the fire has not been put out.
	/// </summary>
	void OnEnable() {
		if (m_hasFire && (m_fireFX != null)) {
			m_fireFX.GetComponent<ParticleSystem>().Play();
		}
	}
	
	/// <summary>
	/// Visited-cell record for FindPath: the cell and the axis it was entered on (0 horizontal, 1
	/// vertical).
	/// </summary>
	public class FindPathNode
	{
		public GridPos m_pos;
		public int m_dir;
		
		public FindPathNode(GridPos p,int d)
		{
			m_pos = p;
			m_dir = d;
		}
	}
	
	/// <summary>
	/// Wraps a column into 0..gridW-1, including negative values: with width 9, -1 becomes 8 and 9
	/// becomes 0.
	/// </summary>
	public int WrapX(int x) {
		int w = m_world.m_gridW;
		x %= w;
		if(x < 0)
			x += w;
		return x;
	}
	
	/// <summary>
	/// Recursively walks IA cells that carry a route code, starting at currentPos and stepping by
	/// dir. Returns the route's cells from one end to the other, or null when the cell is not
	/// walkable or was already visited. Each call walks forward (ft), and also backward from the
	/// cell behind with reverse set (rft); the results are joined as reversed rft, this cell, then
	/// ft. At a dead end the walk forks to both perpendicular neighbours and keeps the right (or
	/// upper) result when one exists.
	/// </summary>
	ArrayList FindPath(GridPos currentPos, int[] dir, bool reverse = false)
	{

		// Once a loop has been found, every later call returns null, so branches still in progress
		// end at their current cell.
		if(m_isPathLoop)
		{
			 
			return null;
		}
		
		GridPos enemyLastPos = new GridPos(transform.position);
		bool targetEnemy = false;
		
		// A forward step onto the enemy's own cell means the route closes on itself.
		if(enemyLastPos.x == currentPos.x && enemyLastPos.y == currentPos.y && reverse == false)
		{
			targetEnemy = true;
		}
		
		int orientation = 0;
		if(dir[1] != 0)
			orientation = 1;
		
		//Next Step
		foreach (FindPathNode p in m_pathSteps) {
			// Revisiting a cell: reaching the start makes the route a loop. Arriving on the same
			// axis, or during a backward walk, stops. Arriving on the other axis (a crossing) is
			// allowed, and the cell is recorded again.
			if(p.m_pos.x == currentPos.x && p.m_pos.y == currentPos.y)
			{
				if(targetEnemy)
				{
					m_isPathLoop = true;
					m_pathDir = 1;
					return null;
				}
									
				if(p.m_dir == orientation)
				{
					return null;
				}
				
				if(reverse)
				{	
					return null;
				}      
		

			}                                         
		}
		
		m_pathSteps.Add(new FindPathNode(currentPos, orientation));
		
		LevelLayer layerIA = g_AllLevels.GetSelLevel().GetIALayer();
		// Columns wrap around the level edges; rows do not.
		int iaValue = layerIA.m_tiles[currentPos.y, WrapX(currentPos.x)];
		// Only these IA codes belong to a route; any other cell ends this branch with null.
		if(iaValue == 80 || iaValue == 47 || iaValue == 48 || iaValue == 55 || iaValue == 56)
		{
			// Continue forward, then walk backward from the cell behind. That backward walk
			// reaches this cell as already visited, with reverse set, and stops there.
			ArrayList ft = FindPath (new GridPos(WrapX(currentPos.x + dir[0]), currentPos.y +dir[1]), dir,false);
			ArrayList rft = FindPath ( new GridPos(WrapX(currentPos.x + dir[0] * -1), currentPos.y + dir[1] * -1),new int[] {dir[0] * -1, dir[1] * -1},true);
				
			if (ft == null)
			{
				// The forward walk ended, so at a corner try both perpendicular neighbours.
				if(dir[0] == 0) //Go vertical, so fork to horizontal
				{
					
					ArrayList right = FindPath ( new GridPos (WrapX(currentPos.x +1), currentPos.y),new int[] {1, 0});
					ArrayList left = FindPath ( new GridPos (WrapX(currentPos.x-1), currentPos.y),new int[] {-1,0});

					//Mark this node as last
					if(right == null && left == null)
					{
						// No way on in any direction: this cell becomes the end of the route.
						ft = new ArrayList();
						ft.Add(currentPos); //Mark this node as last
						return ft;
					}
					
					
					if(right != null)
						ft = right;
					else
						ft = left;
					
				}
				else //Go horizontal, so fork to vertical
				{
					
					ArrayList top = FindPath ( new GridPos (WrapX(currentPos.x), currentPos.y +1),new int[] {0,1});
					ArrayList down = FindPath ( new GridPos (WrapX(currentPos.x), currentPos.y-1),new int[] {0,-1});

					//Mark this node as last
					if(top == null && down == null)
					{
						ft = new ArrayList();
						ft.Add(currentPos); //Mark this node as last
						return ft;
					}
					
					if(top != null)
						ft = top;
					else if(down != null)
						ft = down;
					
				}
			}

			
			// Example: the backward walk returns [A, B], with A next to this cell C, and the
			// forward walk returns [D, E]. The result is [B, A, C, D, E].
			if(rft != null)
			{
				rft.Reverse();
				rft.Add(currentPos);
				rft.AddRange(ft);
				
				
				return rft;
			}
			else
			{
				rft = new ArrayList();
				rft.Add(currentPos);
				rft.AddRange(ft);
				
				
				return rft;
			}
			
			
		}
		
			
		return null;
		
		
		
	}

	
	/// <summary>
	/// Puts the fire out once. m_hasFire is cleared so later calls do nothing, the particles are
	/// stopped and cleared, and every renderer under the visual gets a fixed tint.
	/// </summary>
	void StopFire() {
		if (m_hasFire) {
			m_hasFire = false;
			if (m_fireFX) {
				m_fireFX.GetComponent<ParticleSystem>().Stop();
				m_fireFX.GetComponent<ParticleSystem>().Clear();
			}

			if (m_visual) {
				Renderer[] rens = m_visual.GetComponentsInChildren<Renderer>();
				foreach (Renderer ren in rens) {
					ren.material.color = new Color(0.7764706f, 0.5019608f, 0.7764706f, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Plays Die on whichever of the two animated visuals exists. Returns false when neither has an
	/// Animation, so Die can fall back to Fall.
	/// </summary>
	bool PlayDieAnimation() {
		bool playedDieAnim = false;

		if (m_visual && m_visual.animation) {
			m_visual.animation.Stop();
			m_visual.animation.Play("Die");
			playedDieAnim = true;
		}

		if (m_shoot4RotateVisual && m_shoot4RotateVisual.animation) {
			m_shoot4RotateVisual.animation.Stop();
			m_shoot4RotateVisual.animation.Play("Die");
			playedDieAnim = true;
		}

		return playedDieAnim;
	}

	/// <summary>
	/// Turns the enemy into an ice block. Its temp tile is swapped for a GridTileIce on the same
	/// cell, physics and collider are switched off, and FixedUpdate then pins the body to the ice
	/// cube.
	/// </summary>
	void Freeze(DieMode mode) {
		if (m_isFrozen) {
			return;
		}
		
		StopFire();
		
		//Remove InTile
		if (m_moveTempTile != null) {
			
			GridPos gridPos = new GridPos(transform.position);
			m_world.SetTile(null, m_moveTempTile.m_gridPos, SetTileFX.None);
			m_moveTempTile.Destroy();
			// The ice tile takes the destroyed temp tile's cell; m_moveTempOnGrid records whether
			// SetTile succeeded.
			m_moveTempTile = new GridTileIce(m_world, m_moveTempTile.m_gridPos, false);
			m_moveTempOnGrid = m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, SetTileFX.None);
			m_world.OptimizerAdd(m_moveTempTile.m_cube.gameObject);
		}
		m_world.OptimizerDel(gameObject);
		
		m_useGravity = false;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		collider.enabled = false;
		if (m_visual && m_visual.animation) {
			m_visual.animation.Stop();
		}

		m_isFrozen = true;
	}
	
	/// <summary>
	/// Captures the enemy in a bubble or lantern. The checkpoint counter is saved, physics is
	/// switched off and a capture effect is parented to the enemy; FixedUpdate then floats it
	/// toward the player. A second call does nothing.
	/// </summary>
	void DoTrap(DieMode mode) {
		if (m_inTrap) {
			return;
		}

		StopFire();
		
		m_bubbleCheckpointNum = m_world.m_checkpointCounter;
		
		m_useGravity = false;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		collider.enabled = false; 
		
		// Die calls this only for Bubble and Latern, the two modes that create an effect here.
		if (mode == DieMode.Bubble) {
			m_TrapCapturedFX = (Transform)Instantiate(m_world.m_bubbleCapturedFX, transform.position, Quaternion.identity);
		} else if (mode == DieMode.Latern) {
			m_TrapCapturedFX = (Transform)Instantiate(m_world.m_lanternCapturedFX, transform.position, Quaternion.identity);
		}
		m_TrapCapturedFX.parent = transform;
		
		//Fazer animacoes de entrar na bolha
		if (mode == DieMode.Bubble) {
			PlayDieAnimation();

			//Enemy Enters Bubble
			if (m_visual) {
				// Shrinks the visual to 75% and reparents it into the bubble, so it floats and
				// spins with it.
				m_visual.localScale *= 0.75f;
				m_visual.localPosition *= 0.75f;
				m_visual.parent = m_TrapCapturedFX;
			}
		} else if (mode == DieMode.Latern) {
			// In a lantern the enemy's renderers are hidden instead.
			if (m_visual) {
				Renderer[] rens = m_visual.GetComponentsInChildren<Renderer>();
				foreach (Renderer ren in rens) {
					ren.enabled = false;
				}
			}
		}

		m_inTrap = true;
		m_world.OptimizerDel(gameObject);
	}
	
	/// <summary>
	/// Starts the electrocution: sound, fire off, physics off, a scaled and rotated shock effect on
	/// the visual, and the Die animation. After a 0.5 s timer, FixedUpdate calls Die(DieMode.Shock)
	/// to finish the death.
	/// </summary>
	void DoShock() {
		if (m_inShock) {
			return;
		}

		SoundMan.Play(m_sound.m_shockHit, transform.position);

		StopFire();
		
		m_useGravity = false;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		collider.enabled = false;
		
		m_shockFX = (Transform)Instantiate(m_world.m_shockFX, transform.position, Quaternion.identity);
		m_shockFX.parent = m_visual ? m_visual : transform;
		m_shockFX.transform.localPosition = m_shockFX.transform.localPosition;
		m_shockFX.transform.localScale = Vector3.one * m_shockScaleFX;
		// SimpleBoth enemies mirror the effect's yaw by their horizontal direction.
		if (m_behavior == EnemyBehavior.SimpleBoth) {
			m_shockRotationFX.y *= m_dirH * -1;
		}
		m_shockFX.transform.localRotation = Quaternion.Euler(m_shockRotationFX);
		// Snaps the facing value, ending any turn in progress.
		m_rot = m_dirH;
		if (m_shockTextureFX != null) {
			m_shockFX.renderer.material.mainTexture = m_shockTextureFX;
		}
		
		PlayDieAnimation();

		m_inShock = true;
		m_shockTimer = 0.5f;
		m_world.OptimizerDel(gameObject);
	}
	
	void LateUpdate() {
		float dt = Time.deltaTime;

		//if I'm a mobile enemy and in water
		if (m_hasFire && m_onWater && !m_world.m_waterIsDeadly && !m_waterAreaIsDeadly) {
			// Fire in ordinary water goes out only once, because StopFire clears m_hasFire. It
			// brings a 2 s pause, bubbles and a sound.
			m_stopTimer = 2f;
			StopFire();

			Transform fx = (Transform)Instantiate(m_world.m_bubblesFX, transform.position, Quaternion.identity);
			fx.parent = transform;
			Destroy(fx.gameObject, 5f);
			SoundMan.Play(m_sound.m_fireEstingish, transform.position);
		}

		//Select if I'm in alert or not and change the materials
		if (m_alertMaterial != null && m_visual != null) {
			Renderer smartRen = m_visual.GetComponentInChildren<Renderer>();
			if (smartRen) {
				// AttackJump enemies glow while a jump is under way after the wind-up. All others
				// glow while a shot winds up or the alert timer runs.
				bool myAlert = (m_shootMode == EnemyShootMode.AttackJump)?
					(Mathf.Abs(m_attackJumpAmount) > 0 && m_shootTriggerTimer <= 0)
					: (m_shootTriggerTimer > 0 || m_isAlertTimer > 0);
				foreach (Material mat in smartRen.materials) {
					if (mat.name.Contains(m_alertMaterial.name)) {
						// Only materials whose name contains the alert material's name are tinted,
						// moving toward the on or off colour at rate 16.
						mat.SetColor("_Color", g_Misc.InterpolColorWithTime(mat.GetColor("_Color"), (myAlert) ? m_alertColorOn : m_alertColorOff, 16f));
					}
				}
			}
		}


		//Shoot 4 and rotate animation
		if (m_shoot4RotateVisual != null) {
			// Turns the rotating part toward 45 degrees per counted volley, with a lerp factor of
			// dt*4 clamped to 0.001..1.
			m_shoot4RotateVisual.localRotation = Quaternion.Euler
			(
				m_shoot4RotateVisual.localRotation.eulerAngles.x,
				m_shoot4RotateVisual.localRotation.eulerAngles.y, 
				Mathf.LerpAngle(m_shoot4RotateVisual.localRotation.eulerAngles.z, 45f * m_shoot4AndRotateCounter, Mathf.Clamp(dt * 4f, 0.001f, 1f))
			);
		}

		// Frozen and trapped enemies keep their current pose.
		if (m_visual != null && !m_isFrozen && !m_inTrap) {

			// Horizontal turn over rotation
			if (m_behavior == EnemyBehavior.SimpleHoriz || m_behavior == EnemyBehavior.ZombieHoriz || m_behavior == EnemyBehavior.StopHoriz || m_behavior == EnemyBehavior.SimpleBoth || m_behavior == EnemyBehavior.TowerHoriz) {
				// m_rot eases toward m_dirH, and yaw is a lerp between -m_sideRotation and
				// -180+m_sideRotation. With 30: m_rot -1 gives -30, 0 gives -90, and 1 gives -150.
				// During an attack jump the visual also rolls by up to 90 degrees.
				m_rot = g_Misc.InterpolReal(m_rot, m_dirH, m_visualTurnSpeed * (m_onWater ? m_underwaterTurnSpeedMul : 1f), dt);
				m_visual.localRotation = Quaternion.Euler(0, Mathf.Lerp(-m_sideRotation, -180 + m_sideRotation, m_rot * 0.5f + 0.5f), m_attackJumpDir * m_attackJumpAmount * -90) * m_visualOriginalRot;
			} else {
				m_visual.localRotation = m_visualRot * m_visualOriginalRot;
			}

			if (m_visual.animation) {
				//Animation
				m_currVel = m_useGravity ? Mathf.Abs(rigidbody.velocity.x) : rigidbody.velocity.magnitude;
				// Walk speed is relative to the cap: moving at 2 with m_maxVel 4 and m_animSpeed 1
				// plays at 0.5.
				float speedAnim = m_animSpeed * Mathf.Abs(rigidbody.velocity.magnitude) / m_maxVel;
				if (m_behavior == EnemyBehavior.SimpleHoriz || m_behavior == EnemyBehavior.ZombieHoriz || m_behavior == EnemyBehavior.StopHoriz || m_behavior == EnemyBehavior.SimpleBoth) {
					// The fourth power of m_rot drops the speed toward 0 mid-turn, so Idle shows
					// while turning: m_rot 0.5 keeps 1/16 of the speed.
					m_currVel *= m_rot * m_rot * m_rot * m_rot;
				} else if (m_behavior == EnemyBehavior.TowerHoriz) {
					// A tower never walks. Its speed is the turn still remaining; any turn in
					// progress makes it alert for at least 2 s and animates at double speed.
					m_currVel = m_maxVel * Mathf.Abs(m_rot - m_dirH);
					if (m_currVel > 0.1f) {
						m_isAlertTimer = Mathf.Max(m_isAlertTimer, 2f);
					}
					speedAnim = m_animSpeed * 2f;
				} else if (m_behavior == EnemyBehavior.WallMove) {
					// Wall crawlers play Walk backwards for some direction and wall combinations,
					// so the clip follows the crawl direction.
					if (m_dirH * m_dirWall < 0)
						speedAnim *= -1;
					if (m_dirV * m_dirWall > 0)
						speedAnim *= -1;
				}

				bool playWalkOrFall = true;
				bool hasWalkAnimation = false;
				bool hasIdleAnimation = false;
				bool hasAlertAnimation = false;
				bool hasFallAnimation = false;
				bool hasSwimAnimation = false;

				// The standard clips are found by name and given their speeds. While the shared
				// stop time has not passed, every clip is held at speed 0.
				foreach (AnimationState anim in m_visual.animation) {
					if (anim.name == "Walk") {
						hasWalkAnimation = true;
						anim.speed = speedAnim;
					} else if (anim.name == "Swim") {
						hasSwimAnimation = true;
						anim.speed = m_animSpeed;
					} else if (anim.name == "Fall") {
						hasFallAnimation = true;
						anim.speed = m_animSpeed;
					} else if (anim.name == "Idle") {
						hasIdleAnimation = true;
						anim.speed = m_animSpeed;
					} else if (anim.name == "Alert") {
						hasAlertAnimation = true;
						anim.speed = m_animSpeed;
					} else if (anim.enabled) {
						playWalkOrFall = false;
						anim.speed = m_animSpeed;
					}
					
					//Freeze
					if(Time.fixedTime <= m_stopAllEnemiesTimeOut)
						anim.speed = 0;
				}
					
				// On dry ground: Walk above speed 0.1, else Alert while alert, else Idle; without
				// an Idle clip, Walk. In the air: Fall, else Walk. In water: Swim, else Fall, else
				// Walk. A clip restarts only if it is not already playing.
				if (playWalkOrFall) {
					if (!m_onWater) {
						if (m_onGround) {
							if (hasIdleAnimation) {
								if (hasWalkAnimation && m_currVel > 0.1f) {
									if (!m_visual.animation.IsPlaying("Walk")) {
										m_visual.animation.Play("Walk");
									}
								} else if (hasAlertAnimation && m_isAlertTimer > 0) {
									if (!m_visual.animation.IsPlaying("Alert")) {
										m_visual.animation.Play("Alert");
									}
								} else if (!m_visual.animation.IsPlaying("Idle")) {
									m_visual.animation.Play("Idle");
								}
							} else if (hasWalkAnimation && !m_visual.animation.IsPlaying("Walk")) {
								m_visual.animation.Play("Walk");
							}
						} else {
							if (hasFallAnimation) {
								if (!m_visual.animation.IsPlaying("Fall")) {
									m_visual.animation.Play("Fall");
								}
							} else if (hasWalkAnimation && !m_visual.animation.IsPlaying("Walk")) {
								m_visual.animation.Play("Walk");
							}
						}
					} else {
						if (hasSwimAnimation) {
							if (!m_visual.animation.IsPlaying("Swim")) {
								m_visual.animation.Play("Swim");
							}
						} else if (hasFallAnimation) {
							if (!m_visual.animation.IsPlaying("Fall")) {
								m_visual.animation.Play("Fall");
							}
						} else if (hasWalkAnimation && !m_visual.animation.IsPlaying("Walk")) {
							m_visual.animation.Play("Walk");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts a jump of totalTime seconds in direction dir, unless one is running
	/// (m_attackJumpTotTime non-zero). m_stopTimer is raised to the jump's length, so UpdateIA
	/// stays off during it.
	/// </summary>
	void AttackJump(float totalTime, float dir) {
		if (m_attackJumpTotTime == 0) {
			m_attackJumpSeqCount = 0;
			m_attackJumpDir = dir;
			m_attackJumpTotTime = totalTime;
			m_attackJumpCutTime = totalTime;
			m_attackJumpCurTime = 0;
			m_stopTimer = Mathf.Max(m_stopTimer, totalTime);
			
			if (m_visual.animation["AttackCycle"]) {
				m_visual.animation.Play("AttackCycle");
			}
		}
	}

	/// <summary>
	/// Per-physics-step driver. The trap, frozen and shock states each run their own branch and
	/// return. Otherwise it updates timers, water and ground state, runs UpdateIA when not stopped,
	/// applies jump and movement forces, caps speed, moves the temp tile, and checks contact with
	/// the player.
	/// </summary>
	void FixedUpdate()  {

		if (NewTutorialManager.tutorialPause)
				return;
		
		float dt = Time.fixedDeltaTime;
		if (m_inTrap) {
			//Sair da bolha quando fim do jogo ou vida perdida
			if(m_world.m_endOfLevel || m_world.m_gameOver || m_world.m_endOfLevelActivated || (m_world.m_playerInstance && m_world.m_playerInstance.m_isDead || m_bubbleCheckpointNum != m_world.m_checkpointCounter)) {
				if (m_world.m_gameOver || (m_world.m_playerInstance && 	m_world.m_playerInstance.m_isDead)) {
					m_canGivePoints = false;
				}
				Die(DieMode.Bubble);
				return;
			}
				
			// Drifts toward the player at 1 unit per second, keeping its last velocity when there
			// is no player; z is pinned at -1.
			if (m_world.m_playerInstance)
				m_bubbleVel = (m_world.m_playerInstance.transform.position - this.transform.position).normalized * 1;
			transform.position += m_bubbleVel * Time.fixedDeltaTime;
			
			transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
				
			//Bubble visual: float animation
			if (m_TrapCapturedFX) {
				// m_uniqueness*10 offsets the phase of each trapped enemy's wobble.
				float visu = Time.fixedTime + m_uniqueness * 10;
				
				if (m_TrapCapturedFX.tag == "FloatingBubble") {
					m_TrapCapturedFX.localScale = new Vector3(0.9f + 0.1f * Mathf.Sin(visu * Mathf.PI * 2), 0.9f + 0.1f * Mathf.Sin(visu * Mathf.PI * 3), 0.9f + 0.1f * Mathf.Sin(visu * Mathf.PI * 2.5f));
					m_TrapCapturedFX.localRotation = Quaternion.Euler(visu * 180f, visu * 33f, visu * -4f);
				} else if (m_TrapCapturedFX.tag == "FloatingLantern") {
					transform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(visu * Mathf.PI * 2) * 10);
					m_visual.transform.localRotation = Quaternion.Euler(0, visu * 90, 0);
				}
			}

			//check if the player touches this enemy and kills him
			Collider[] hit = Physics.OverlapSphere(transform.position + new Vector3(0, 0,1), 0.25f, 1 << 10);
			// Touching the player on layer 10 pops the trap. The sphere is shifted +1 in z from
			// the pinned -1.
			for (int i = 0; i < hit.Length; i++) {
				ControlPlayer enemy = hit[i].gameObject.GetComponent<ControlPlayer>();
				if (enemy != null) {
					Die(DieMode.Bubble);
					return;
				}
			}
			
			return;
		}

		if (m_isFrozen) {
			// A frozen body follows its ice cube; once the cube is gone, the enemy dies.
			if(m_moveTempTile != null && m_moveTempTile.m_cube != null)
				transform.position = m_moveTempTile.m_cube.transform.position;
			else
				Die(DieMode.Alone);
			return;
		}

		if (m_inShock) {
			// Reached 0.5 s after DoShock. This second Die(Shock) call passes the m_inShock check
			// and really kills.
			if (m_shockTimer <= 0) {
				Die(DieMode.Shock);
			}

			m_shockTimer -= dt;
			return;
		}
		
		//Cycle Left-Right
		if (transform.position.x < -4)
			transform.position += new Vector3(8f, 0, 0);
		else if (transform.position.x > 4)
			transform.position -= new Vector3(8f, 0, 0);
		
		//Update Timers
		if (m_world.m_endOfLevel || m_world.m_gameOver || m_world.m_endOfLevelActivated) {
			m_canGivePoints = false;
			m_isAnimDeathEnabled = false;
			Die(DieMode.Alone);
		}
		
		m_isAlertTimer -= dt;
		m_isZombieTimer -= dt;
		m_turnTimerH -= dt;
		m_turnTimerV -= dt;
		
		//validate enemy in water, if grid is water and its beachwave for deadly touch, supply fire and die!
		bool prevOnWater = m_onWater;

		// Water is sampled 0.15 below the centre, so the enemy counts as in water once its lower
		// part is submerged.
		m_onWater = (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position - new Vector3(0, 0.15f, 0))) ? true : false;
		m_waterAreaIsDeadly = (m_world.m_waterSim && m_world.m_waterSim.TestDeadlyAtPosition(transform.position - new Vector3(0, 0.15f, 0))) ? true : false;
		// Deadly water kills an enemy that is not burning. A burning one survives here, and
		// LateUpdate does not put out its fire in deadly water.
		if (m_onWater && (m_world.m_waterIsDeadly || m_waterAreaIsDeadly) && !m_hasFire) {
			Die(DieMode.Fire);
			return;
		}

		// Entering or leaving water spawns a splash, at most once every 0.5 s.
		if (prevOnWater != m_onWater && m_waterSplashFXTimer <= 0) {
			m_waterSplashFXTimer = 0.5f;
			Transform waterSplashPrefab = m_world.m_waterSim.GetWaterSplashTransform(transform.position); //Two differents splash waters, sewage and normal water
			if (waterSplashPrefab) {
				Transform fx = (Transform)Instantiate(waterSplashPrefab, transform.position + new Vector3(0, 0.25f,0), Quaternion.identity);
				Destroy(fx.gameObject, 5f);
			}
		}
		m_waterSplashFXTimer -= Time.fixedDeltaTime;
		
		//Update useGravity, grounded..
		rigidbody.useGravity = m_useGravity || (!m_onWater && m_underwaterOnly && m_attackJumpTotTime == 0);
		if (rigidbody.useGravity && m_onWater && !m_underwaterOnly) {
			rigidbody.AddForce(new Vector3(0, 50, 0));
		}
		
		if (m_underwaterMaxTime > 0f) {
			if (m_onWater) {
				m_onWaterTime += dt;
			} else {
				m_onWaterTime = 0f;
			}
			// By operator precedence this reads (not deadly and not area-deadly) or not burning.
			// Only a burning enemy in deadly water outlasts the limit.
			if(m_onWaterTime >= m_underwaterMaxTime) {
				if(!m_world.m_waterIsDeadly && !m_waterAreaIsDeadly || !m_hasFire) {
					Die(DieMode.Water);
					return;
				}
			}
		}
		
		//Only if your underwater must die if not on water
		if(m_underwaterOnly) {
			// A stranded underwater-only creature plays Drown and counts up time. Back in water it
			// plays Idle once and the count resets.
			if(!m_onWater && m_attackJumpTotTime == 0) {
				if(m_visual != null) {
					m_visual.animation.Play("Drown");
				}
				m_offWaterTime += dt;
			} else {
				if(!prevOnWater) {
					m_visual.animation.Play("Idle");
				}
				m_offWaterTime = 0.0f;
			}
			if(m_offWaterTime >= m_outsideWaterMaxTime) {
				Die(DieMode.Water);
				return;
			}
		}
		
		// AI runs only after m_stopTimer runs out and the shared stop time has passed; otherwise
		// the inputs are cleared and the enemy coasts.
		if (m_stopTimer <= 0 && Time.fixedTime > m_stopAllEnemiesTimeOut) {
			UpdateIA(dt);
		} else {
			m_stopTimer -= Time.deltaTime;
			m_currLeft = m_currRight = m_currUp = m_currDown = false;
		}
		
		if (m_useGravity) {
			bool prevOnGround = m_onGround;
			// Ground is any tile below other than the enemy's own temp tile, so another
			// character's temp tile counts too. Spikes below kill.
			GridTile deltaTile = GetDeltaTile(0, -1);
			if (deltaTile != null && deltaTile != m_moveTempTile) {
				m_onGround = true;
				if (deltaTile is GridTileSpikesUp) {
					Die(DieMode.GroundSpikes);
				}
			} else {
				m_onGround = false;
			}

			// Sound, Land clip and dust play only on the first grounded step outside water.
			if (m_onGround && !prevOnGround && !m_onWater) {
				SoundMan.Play(m_sound.m_landCharacter, transform.position);
				if (m_visual && m_visual.animation && m_visual.animation["Land"]) {
					m_visual.animation.Play("Land");
				}
				if (m_world.m_landFX != null) {
					Transform fx = (Transform)Instantiate(m_world.m_landFX, transform.position + new Vector3(0, -0.5f, 0), m_world.m_landFX.transform.rotation);
					Destroy(fx.gameObject, 3);
				}
			}
		}

		// The push follows cos(t/T*pi) squared with its sign kept: positive in the first half,
		// negative in the second. With T 1.5 and force 200, at t 0.375 the cosine is 0.707 and the
		// squared value 0.5, giving a push of 100 in the jump direction.
		if (m_attackJumpTotTime > 0) {
			m_attackJumpCurTime += dt;
			if (m_attackJumpCurTime <= m_attackJumpCutTime) {
				// If the cell ahead is solid during the first half of the first leg, the jump
				// restarts in the opposite direction and is cut off after the time already spent.
				// m_attackJumpSeqCount becomes 1, so only one reversal happens.
				if (m_attackJumpCurTime < m_attackJumpTotTime * 0.5f && m_attackJumpSeqCount == 0) {
					GridTile deltaTile = GetDeltaTile(0, (m_attackJumpDir > 0) ? 1 : -1);
					if (deltaTile != null && !(deltaTile is GridTileTemp)) {
						float bkTotTime = m_attackJumpTotTime;
						float bkCurTime = m_attackJumpCurTime;
						int bkCount = m_attackJumpSeqCount + 1;
						m_attackJumpCurTime = 0;
						m_attackJumpCutTime = 0;
						m_attackJumpTotTime = 0;
						AttackJump(bkTotTime, -m_attackJumpDir);
						m_attackJumpSeqCount = bkCount;
						m_attackJumpCutTime = bkCurTime;
					}
				}

				m_attackJumpAmount = Mathf.Cos(m_attackJumpCurTime / m_attackJumpTotTime * Mathf.PI);
				float an = (m_attackJumpAmount < 0) ? -m_attackJumpAmount * m_attackJumpAmount : m_attackJumpAmount * m_attackJumpAmount;

				rigidbody.AddForce(Vector3.up * m_attackJumpDir * an * m_attackJumpForce * (m_onWater ? m_underwaterMulForce : 1));
			} else {
				// Jump finished. The reset also lets gravity back on for underwater-only enemies
				// out of water, and AttackEnd plays if an attack clip was running.
				m_attackJumpCurTime = 0;
				m_attackJumpCutTime = 0;
				m_attackJumpTotTime = 0;
				m_attackJumpAmount = 0;

				if (m_visual && m_visual.animation && m_visual.animation["AttackEnd"]) {
					if (m_visual.animation.IsPlaying("AttackStart") || m_visual.animation.IsPlaying("AttackCycle")) {
						m_visual.animation.Play("AttackEnd");
					}
				}
			}
		}

		// Example: m_force 100, in water (×0.5) while a zombie rushes (×2), gives 100.
		float force = m_force * (m_onWater ? m_underwaterMulForce : 1f) * (m_isZombieTimer > 0 ? m_zombieMul : 1f);
		
		//New movement for PathMove, go ccw or cw, using rotation, also see LateUpdate()
		if(m_behavior == EnemyBehavior.PathMove || m_behavior == EnemyBehavior.PathMoveGhost)
		{
			if (m_behavior == EnemyBehavior.PathMove) {
				// PathMove rolls around z and a ghost yaws around y, each blending from the last
				// rotation to the next. With force 100 and a 0.02 s step, PathMove's blend grows
				// by 0.15 per step and reaches 1 after 7 steps.
				transform.rotation = Quaternion.Euler(new Vector3(0f,0f,   Mathf.LerpAngle(m_pathLastRotation.z, m_pathNextRotation.z, m_pathRotationAmount)    ));
				m_pathRotationAmount += dt * (force * 0.075f);
				if(m_pathRotationAmount > 1)
					m_pathRotationAmount = 1;
			} else {
				transform.rotation = Quaternion.Euler(new Vector3(0f, Mathf.LerpAngle(m_pathLastRotation.y, m_pathNextRotation.y, m_pathRotationAmount), 0));
				m_pathRotationAmount += dt * (force * 0.1f);
				if(m_pathRotationAmount > 1)
					m_pathRotationAmount = 1;
			}
			
			if(m_pathSteps.Count > 0)
			{
				// A looping index runs past either end; the modulo plus the negative fix map it
				// back, so -1 with 5 steps gives 4.
				int step = m_pathIndex % m_pathSteps.Count;
				if (step < 0) {
					step += m_pathSteps.Count;
				}
				
				
				Vector3 clampPos = ((GridPos)m_pathSteps[step]).GridToVector3();
				Vector3 dist = clampPos - transform.position;
				
				
				//Ghost dont collide, its just follow the path
				GridTile gt = m_world.GetTile(new GridPos(clampPos));
				
				// A PathMove enemy whose target cell holds any tile except its own or the player's
				// temp tile reverses along the route. The player's tile is ignored, so the contact
				// check below can kill the player.
				if((m_behavior == EnemyBehavior.PathMove) && gt != null && gt != m_moveTempTile)
				{
					//if player touch the path, dont change the path and kill the player! >:D
					if(!(gt is GridTileTemp) || !(((GridTileTemp)gt).m_owner is ControlPlayer))
					{
						//Dont kill me!!!! dont kill! I change the rotation
						m_pathDir *= -1;
						m_pathIndex += 1 * m_pathDir;
						
						int step2 = m_pathIndex % m_pathSteps.Count;
						if (step2 < 0) {
							step2 += m_pathSteps.Count;
						}
						
						RotateEnemy(clampPos,((GridPos)m_pathSteps[step2]).GridToVector3());
						
					}
					
					
				}
				
				
				//wrap

				if(m_pathWrap)
				{
					// While m_pathWrap is set, the body is shifted by the 8-unit world width.
					if(transform.position.x > 0)
						transform.position -= new Vector3(8f,0,0);
					else if(transform.position.x < 0)
						transform.position += new Vector3(8f,0,0);
				}
				
					

				//Move Game Object
				if (dist.magnitude > 0.1f) {
					// Steers toward the target cell until within 0.1 of it, then advances the
					// index.
					Vector3 dir = (clampPos - transform.position).normalized;
					rigidbody.AddForce(dir.x * force, dir.y * force, 0);
				}
				else{
					
					//If not a Loop, change the direction if enemy reach top or botton-most
					if(!m_isPathLoop && (m_pathIndex >= m_pathSteps.Count -1 || m_pathIndex <=0))
					{
						
						// An open route bounces at both ends: reaching index 0 or the last index
						// flips m_pathDir before stepping.
						m_pathDir *= -1; 
					}
					
					m_pathIndex += 1 * m_pathDir;
					
					int step2 = m_pathIndex % m_pathSteps.Count;
					if (step2 < 0) {
						step2 += m_pathSteps.Count;
					}

					RotateEnemy(clampPos,((GridPos)m_pathSteps[step2]).GridToVector3());

                    // The next cell being column 0 while the body is on the positive side, or
                    // column 8 while on the negative side, means the route crosses the wrap edge.
                    if ((((GridPos)m_pathSteps[step2]).x == 0) && transform.position.x > 0 || ((GridPos)m_pathSteps[step2]).x == 8 && transform.position.x < 0)
                        m_pathWrap = true;
                    else
                        m_pathWrap = false;

				}
				
					
				
			}                                         
		}
		else
		{
			// Other behaviours push along whichever inputs UpdateIA set; each push also records
			// its direction.
			if (m_currRight) {
				rigidbody.AddForce( 1 * force, 0, 0);
				m_dirH = 1;
			}
				
			if (m_currLeft){
				rigidbody.AddForce(-1 * force, 0, 0);
				m_dirH = -1;
			}
				
			if (m_currUp) {
				rigidbody.AddForce( 0, 1 * force, 0);
				m_dirV = 1;
			}
				
			if (m_currDown) {
				rigidbody.AddForce( 0,-1 * force, 0);
				m_dirV = -1;
			}
		
		}
		
		// Gravity enemies cap only horizontal speed, so falling is not limited; others cap the
		// whole velocity. A zombie rush multiplies the cap too.
		float maxVel = m_maxVel * (m_isZombieTimer > 0 ? m_zombieMul : 1f);
		if (m_useGravity) {
			if (Mathf.Abs(rigidbody.velocity.x) > maxVel) {
				if (rigidbody.velocity.x > 0) {
					rigidbody.velocity = new Vector3(maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
				} else {
					rigidbody.velocity = new Vector3(-maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
				}
			}
		} else {
			if (rigidbody.velocity.magnitude > maxVel) {
				rigidbody.velocity = rigidbody.velocity.normalized * maxVel;
			}
		}
		
		//Update tile position
			
		if (m_moveTempTile != null) {
			// Moves the occupancy marker with the body. When the cell changes, the old cell is
			// cleared only if this tile was placed there, and the tile is placed again once the
			// new cell is empty.
			GridPos gPos = new GridPos(transform.position);
			if (m_moveTempTile.m_gridPos.x != gPos.x || m_moveTempTile.m_gridPos.y != gPos.y) {
				if (m_moveTempOnGrid) {
					m_moveTempOnGrid = false;
					m_world.SetTile(null, m_moveTempTile.m_gridPos, SetTileFX.None);
				}
				m_moveTempTile.m_gridPos = gPos;
			}
			if (!m_moveTempOnGrid && m_world.GetTile(gPos) == null) {
				m_moveTempOnGrid = m_world.SetTile(m_moveTempTile, m_moveTempTile.m_gridPos, SetTileFX.None);
			}
		}


		// A sleeping zombie neither kills nor is killed by touch.
		if (m_behavior == EnemyBehavior.ZombieHoriz && !m_isZombieAwake) {
			//Dormant
			return;
		}

		

		//Verif player contact
		Collider[] hits = Physics.OverlapSphere(gameObject.transform.position, 0.25f, 1 << 10);
		// Radius 0.25 around the centre on layer 10 finds the player.
		for (int i = 0; i < hits.Length; i++) {
			ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
			if (player != null) {
				// A super-suit player kills an enemy that is not burning in two cases: flying into
				// it from more than 0.25 below with action held and speed at least 0.5, or while
				// the hook-jump kill timer runs.
				bool beatForward = !m_hasFire && player.m_isSuperSuit && player.m_isFlying && player.m_currVel >= 0.5f && player.m_currAction && player.transform.position.y < (transform.position.y - 0.25f);
				bool beatHookJump = !m_hasFire && player.m_isSuperSuit && player.m_hookJumpKillTimer >= 0f;
				
				// The enemy loses if: it is not burning (or the player has the Fire gadget), it is
				// not attack-jumping, and the player is more than 0.25 above; or the super timer
				// runs; or it is an underwater-only creature stranded on land; or one of the two
				// super-suit cases applies.
				if ( ((!m_hasFire || (m_hasFire && g_Globals.m_gadget == Gadget.Fire)) && m_attackJumpTotTime == 0 && player.transform.position.y > (transform.position.y + 0.25f)) || player.m_isSuperTimer >= 0f || (m_underwaterOnly && !m_onWater && m_attackJumpTotTime == 0) || beatForward || beatHookJump ) {
					SoundMan.Play(m_sound.m_beat, transform.position);
					// Only a plain stomp bounces the player up with force 1200.
					if (player.m_isSuperTimer < 0f && !beatForward && !beatHookJump) { //No uppercut for not-superheroes
						player.rigidbody.AddRelativeForce(new Vector3(0, 1200, 0));
					}
					Die(DieMode.SmashCharacter);
					return;
				} else {
					SoundMan.Play(m_sound.m_beat, transform.position);
					// Otherwise the player dies. A burning enemy burns the player unless it is
					// more than 0.5 above; in that case, as with an enemy that is not burning, it
					// smashes the player and is knocked upward.
					if(!m_hasFire || transform.position.y > player.transform.position.y + 0.5f)
					{
						rigidbody.AddRelativeForce(new Vector3(0, 1200, 0));
						player.Die(DieMode.SmashCharacter);
					}
					else
						player.Die(DieMode.Fire);		

				}
			}
		}
	}
	/// <summary>
	/// Sets up the turn toward the next route cell. PathMove picks a z angle from the move
	/// direction and plays a turn clip; a ghost picks a fixed yaw by its side of the screen.
	/// FixedUpdate then blends toward m_pathNextRotation.
	/// </summary>
	public void RotateEnemy(Vector3 fromPos, Vector3 toPos)
	{
		if(m_behavior == EnemyBehavior.PathMove)
		{
			Vector3 vector3 = fromPos - toPos;
			
			// atan2(-dx, dy) of from minus to, converted to 0..360: moving +x gives 90, +y gives
			// 180, -x gives 270, and -y gives 360 (the same as 0).
			float angle = Mathf.Atan2(vector3.x * -1f, vector3.y);
			
			
			
			// A change of heading plays Turn_CW or Turn_CCW, chosen by m_pathDir, with Idle queued
			// after it.
			if(angle != m_pathAngle)
			{
				if (m_pathDir == 1)
				{
					m_visual.animation.Play("Turn_CW");
					
				}
				else
				{
					m_visual.animation.Play("Turn_CCW");
					
				}
		
				m_visual.animation.PlayQueued("Idle");
				
			}
			
			m_pathAngle = angle;
			
			
			float deg = ((angle > 0) ? angle : (Mathf.PI * 2f) + angle) * 360 / (Mathf.PI * 2f);
			Vector3 vector3Rot = new Vector3(0f,0f, deg);
			
			m_pathLastRotation = transform.rotation.eulerAngles;
			m_pathNextRotation = vector3Rot;
			m_pathRotationAmount = 0;
		}
		else
		{
			Vector3 vector3RotA = fromPos - toPos;
			GridPos gp = new GridPos(transform.position);
			// Right of column 4 the ghost faces yaw 35, left of it -35, once per side; reaching
			// column 4 re-arms the turn. The shock effect's yaw is set to match.
			if(gp.x > 4){
				if(m_numberOfTurns > 0) return;
				
				m_pathLastRotation = transform.rotation.eulerAngles;
				m_pathNextRotation = new Vector3(0f, 35f,0f);
				if(m_shockRotationFX.y <= 0f){
					m_shockRotationFX = new Vector3(m_shockRotationFX.x, 180, m_shockRotationFX.z);
				}
				m_pathRotationAmount = 0;
				m_numberOfTurns++;
						
			}
			else if(gp.x < 4){
				if(m_numberOfTurns > 0) return;
				
				m_pathLastRotation = transform.rotation.eulerAngles;
				m_pathNextRotation = new Vector3(0f, -35f,0f);
				if(m_shockRotationFX.y > 0f) {
					m_shockRotationFX = new Vector3(m_shockRotationFX.x, 0, m_shockRotationFX.z);
				}
				m_pathRotationAmount = 0;
				m_numberOfTurns++;
				
			}
			else{
				m_numberOfTurns = 0;
			}
		}
	}
	

	/// <summary>
	/// If the enemy is heading toward fearPos, asks for an immediate turn and clears the horizontal
	/// turn cooldown. UpdateIA's horizontal turn logic reads the request.
	/// </summary>
	public void EscapeFrom(Vector3 fearPos){
		if (m_behavior == EnemyBehavior.SimpleHoriz || m_behavior == EnemyBehavior.StopHoriz || m_behavior == EnemyBehavior.SimpleBoth || m_behavior == EnemyBehavior.WallMove) {
			if ((m_dirH < 0 && fearPos.x < transform.position.x) || (m_dirH > 0 && fearPos.x > transform.position.x)) {
				m_wantsToTurnAround = true;
				m_turnTimerH = 0f;
			} 
		}
	}

	/// <summary>
	/// Turn request from EscapeFrom; the horizontal block of UpdateIA reads it once and clears it.
	/// </summary>
	bool m_wantsToTurnAround;
	/// <summary>
	/// Last route heading in radians; RotateEnemy compares against it to decide whether a turn clip
	/// plays.
	/// </summary>
	float m_pathAngle;

	float m_turnTimerH, m_turnTimerV;
	/// <summary>
	/// True when both horizontal sides are blocked. Horizontal input stays off, and a turn is
	/// retried every second.
	/// </summary>
	bool m_blockedH;
	float m_blockedHTimer;
	/// <summary>
	/// Wind-up countdown of the current shot. While positive, the enemy stands still and turn
	/// checks are skipped.
	/// </summary>
	float m_shootTriggerTimer;
	float m_shootWaitTimer;

	/// <summary>
	/// Decides the next move. It turns at walls, drops and spikes, but only when grounded or
	/// gravity-free and no shot is winding up. It then sets the four inputs that FixedUpdate turns
	/// into force, and runs the shot cycle: cool-down, target check, wind-up, then projectiles or
	/// an attack jump.
	/// </summary>
	void UpdateIA(float dt) {
		float prevAlert = m_isAlertTimer;
		
		//IA
		if (m_onGround || !m_useGravity) {
			
			if (m_shootTriggerTimer <= 0) {
				bool willTurnAround = false;

				if (m_behavior == EnemyBehavior.ZombieHoriz) {
					float prevZombieTimer = m_isZombieTimer;
					
					GridPos gPos = new GridPos(transform.position);
					// Zombie sight scans the row ahead, skipping its own tile. The first occupied
					// cell wakes the zombie only if it belongs to the player, so walls block its
					// view.
					for (int i = 0; i < m_world.m_gridW; i++) {
						GridPos zPos = new GridPos(gPos.x + i * (m_dirH - m_dirWall), gPos.y);
						GridTile newT = m_world.GetTile(zPos);
						if (newT != null) {
							if (newT == m_moveTempTile) {
								continue;
							} else if (newT is GridTileTemp && ((GridTileTemp)newT).m_owner && ((GridTileTemp)newT).m_owner.GetComponent<ControlPlayer>()) {
								m_wakeUpZombie = true;
							}
							break;
						}
					}
					
					if (m_wakeUpZombie) {
						// Topped up on every AI step while m_wakeUpZombie is set.
						m_isZombieTimer = Mathf.Max(m_isZombieTimer, 15f);
						m_isZombieAwake = true;
					}

					// At the moment of waking: a 0.25 s pause and the alert sound.
					if (prevZombieTimer <= 0 && m_isZombieTimer > 0) {
						m_stopTimer = 0.25f;
					if (m_sndAlert)
						SoundMan.Play(m_sndAlert, transform.position);
					}
				}

				// A zombie turns only while rushing or swimming.
				if (m_behavior == EnemyBehavior.SimpleHoriz || (m_behavior == EnemyBehavior.ZombieHoriz && (m_isZombieTimer > 0 || m_onWater)) || m_behavior == EnemyBehavior.StopHoriz || m_behavior == EnemyBehavior.SimpleBoth || m_behavior == EnemyBehavior.TowerHoriz) {
					bool turnAround = m_wantsToTurnAround;
					m_wantsToTurnAround = false;

					//Aux
					if (!turnAround) {
						switch (m_behavior) {
						case EnemyBehavior.SimpleHoriz:
						case EnemyBehavior.StopHoriz:
						case EnemyBehavior.SimpleBoth:
						case EnemyBehavior.ZombieHoriz:
							GridTile rTile = GetDeltaTile(m_dirH, 0);
							// Tiles ahead and behind block unless they are this enemy's or the
							// player's temp tile. For underwater-only enemies, a side without
							// water also counts as blocked.
							bool rBlocked = rTile != null && rTile != m_moveTempTile && rTile != m_world.m_playerInstance.m_moveTempTile;
							
							GridTile lTile = GetDeltaTile(-m_dirH, 0);
							bool lBlocked = lTile != null && lTile != m_moveTempTile && lTile != m_world.m_playerInstance.m_moveTempTile;
							
							bool rWater = (m_underwaterOnly) ? !GetDeltaWater(m_dirH, 0) : false;
							bool lWater = (m_underwaterOnly) ? !GetDeltaWater(-m_dirH, 0) : false;
							
							bool prevBlockedH = m_blockedH;
							// Stuck between two blocks: turn at once, then again every second, so
							// the enemy twitches in place.
							m_blockedH = (rWater && lWater) || (rBlocked && lBlocked);
							if (m_blockedH) {
								if (!prevBlockedH) {
									m_blockedHTimer = 1;
									turnAround = true;
								} else {
									m_blockedHTimer -= dt;
									if (m_blockedHTimer < 0) {
										m_blockedHTimer = 1;
										turnAround = true;
									}
								}
							}

							if (!turnAround) {
								// Blocked only ahead: turn.
								if ((!m_blockedH && (rBlocked || rWater))) {
									turnAround = true;
								}

								if (!turnAround) {
									// Checks the cell ahead and below. Spikes there turn gravity
									// walkers around; a gap turns enemies with m_avoidFalling,
									// unless a zombie is rushing.
									GridTile hTile = GetDeltaTile(m_dirH, -1);
									if (hTile != null) {
										if (hTile is GridTileSpikesUp && m_useGravity) {
											turnAround = true;
										}
									} else if (m_avoidFalling && m_isZombieTimer <= 0) {
										turnAround = true;
									}
								}
							}
							
							break;
						case EnemyBehavior.TowerHoriz:
							// A tower turns whenever the cell behind it is open or holds a temp
							// tile (its own or the player's) and it is not alert. With both sides
							// open, it keeps swinging at the m_turnWaitTimer pace.
							GridTile dTile = GetDeltaTile(-m_dirH, 0);
							if (dTile == null || dTile == m_moveTempTile || dTile == m_world.m_playerInstance.m_moveTempTile) {
								if (m_isAlertTimer <= 0) {
									turnAround = true;
								}
							}
							break;
						}
					}


					// A rushing zombie sets no cooldown, so it can reverse on every AI step.
					if (turnAround && m_turnTimerH <= 0) {
						if (m_isZombieTimer <= 0) {
							m_turnTimerH = m_turnWaitTimer;
						}
						willTurnAround = true;
						// Horizontal speed and spin are zeroed, so the reversal takes effect at
						// once.
						rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, rigidbody.velocity.z);
						rigidbody.angularVelocity = Vector3.zero;
						m_dirH = -m_dirH;
						if (m_behavior == EnemyBehavior.StopHoriz) {
							m_stopTimer = m_stopHorizTimer;
						}
						// Swimmers pause at least 0.5 s after a turn.
						if (m_onWater && !m_underwaterOnly && m_isZombieTimer <= 0) {
							m_stopTimer = Mathf.Max(m_stopTimer, 0.5f);
						}
					}
				}

				if (m_behavior == EnemyBehavior.SimpleVert || m_behavior == EnemyBehavior.StopVert || m_behavior == EnemyBehavior.SimpleBoth) {
					bool turnAround = false;

					// Vertical movers reverse when the cell in their vertical direction is
					// blocked; StopVert then pauses for m_stopHorizTimer.
					GridTile cTile = GetDeltaTile(0, m_dirV);
					if (cTile != null && cTile != m_moveTempTile && cTile != m_world.m_playerInstance.m_moveTempTile) {
						turnAround = true;
					}

					if (turnAround && m_turnTimerV <= 0) {
						m_turnTimerV = m_turnWaitTimer;
						willTurnAround = true;
						rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
						rigidbody.angularVelocity = Vector3.zero;
						m_dirV = -m_dirV;
						if (m_behavior == EnemyBehavior.StopVert) {
							m_stopTimer = m_stopHorizTimer;
						}
						if (m_onWater) {
							m_stopTimer = Mathf.Max(m_stopTimer, 0.5f);
						}
					}
				}

				if (m_behavior == EnemyBehavior.SimpleBoth || m_behavior == EnemyBehavior.WallMove) {
					bool turnAround = false;

					// Checks the cell ahead: diagonal when both signs are set, straight when one
					// of them is 0.
					GridTile cTile = GetDeltaTile(m_dirH, m_dirV);
					if (cTile != null && cTile != m_moveTempTile && cTile != m_world.m_playerInstance.m_moveTempTile) {
						turnAround = true;
					}

					if (m_behavior == EnemyBehavior.WallMove && !turnAround) {
						// WallMove also checks the wall cell beside the next step. No wall there,
						// spikes, or another character makes it reverse instead of leaving its
						// wall.
						GridTile oTile = (m_dirH != 0) ? GetDeltaTile(m_dirH, m_dirWall) : GetDeltaTile(m_dirWall, m_dirV);
						if (oTile != null)
						{
							if (oTile is GridTileSpikesUp || oTile is GridTileSpikesDown || oTile is GridTileSpikesDownFall || oTile is GridTileTemp) {
								turnAround = true;
							}
						}
						else
						{
							turnAround = true;
						}
					}

					// Needs both cooldowns expired and resets both; x and y velocity are zeroed.
					if (turnAround && m_turnTimerH <= 0 && m_turnTimerV <= 0) {
						m_turnTimerH = m_turnWaitTimer;
						m_turnTimerV = m_turnWaitTimer;
						willTurnAround = true;
						rigidbody.velocity = new Vector3(0, 0, rigidbody.velocity.z);
						rigidbody.angularVelocity = Vector3.zero;
						if (m_dirH != 0) {
							m_dirH = -m_dirH;
						}
						if (m_dirV != 0) {
							m_dirV = -m_dirV;
						}
						if (m_onWater || m_behavior == EnemyBehavior.WallMove) {
							m_stopTimer = Mathf.Max(m_stopTimer, 0.5f);
						}
					}
				}

				if (willTurnAround) {
					if (m_visual && m_visual.animation && m_visual.animation["Bounce"]) {
						m_visual.animation.Play("Bounce");
					}
				}
			}
		}

		// Inputs stay off while a shot winds up, for towers, and for a sleeping zombie out of
		// water. m_blockedH blocks only the horizontal input.
		if (m_shootTriggerTimer <= 0 && (m_behavior != EnemyBehavior.TowerHoriz) && (!(m_behavior == EnemyBehavior.ZombieHoriz && m_isZombieTimer<0) || m_onWater)) {
			if (!m_blockedH) {
				if (m_dirH == 1) {
					m_currLeft = false;
					m_currRight = true;
				} else if (m_dirH == -1) {
					m_currLeft = true;
					m_currRight = false;
				} else {
					m_currLeft = false;
					m_currRight = false;
				}
			} else {
				m_currLeft = false;
				m_currRight = false;
			}
			
			if (m_dirV == 1) {
				m_currUp = true;
				m_currDown = false;
			} else if (m_dirV == -1) {
				m_currUp = false;
				m_currDown = true;
			} else {
				m_currUp = false;
				m_currDown = false;
			}
		} else {
			m_currLeft = m_currRight = m_currUp = m_currDown = false;
		}
		
		if (m_shootTriggerTimer <= 0) {
			// Targets are checked only while a renderer under the visual is visible to a camera.
			bool onScreen = (m_visual) ? m_visual.GetComponentInChildren<Renderer>().isVisible : false;
			
			// Do attack + shoot	
			if (m_shootWaitTimer > 0) {
				m_shootWaitTimer -= dt;
				if (m_shootWaitTimer <= 0) {
					m_shootWaitTimer = 0;
				}
			}

			if (m_shootWaitTimer <= 0 && onScreen) {
				// Enemies other than wall crawlers shoot only once their turn has finished, with
				// m_rot within 0.1 of m_dirH.
				if (m_behavior == EnemyBehavior.WallMove || Mathf.Abs(m_rot - m_dirH) < 0.1f) {
					//Shoot Pre Phase
					bool makeShoot = false;
					switch (m_shootMode) {
					case EnemyShootMode.PlayerOnSightColumn:
						GridPos pos = new GridPos(transform.position);
						for (int i = 0; i < m_world.m_gridW; i++) {
							// Column scan steps along y by m_dirV + m_dirWall. For a horizontal
							// wall crawler, whose m_dirV is 0, that is m_dirWall.
							GridPos zPos = new GridPos(pos.x, pos.y + i * (m_dirV + m_dirWall));
							GridTile newT = m_world.GetTile(zPos);
							if (newT != null) {
								if (newT == m_moveTempTile) {
									continue;
								} else if (newT is GridTileTemp && ((GridTileTemp)newT).m_owner && ((GridTileTemp)newT).m_owner.GetComponent<ControlPlayer>()) {
									m_isAlertTimer = Mathf.Max(m_isAlertTimer, 5f);
									if (m_visual && m_visual.animation && m_visual.animation["Alert"]) {
										m_visual.animation.Play("Alert");
									}
									if (m_behavior == EnemyBehavior.WallMove)
									{
										// A wall crawler fires only within 0.05 of a whole
										// coordinate on its moving axis; otherwise the scan
										// continues past the player.
										if (Mathf.Abs(Mathf.Round(transform.position.x) - transform.position.x) > 0.05f)
											continue;
									}
									makeShoot = true;
								}
								break;
							}
						}
						break;
					case EnemyShootMode.PlayerOnSightLine:
					case EnemyShootMode.PlayerAtLine:
						GridPos pos2 = new GridPos(transform.position);
						for (int i = 0; i < m_world.m_gridW; i++) {
							// Row scan along m_dirH - m_dirWall. PlayerOnSightLine stops at the
							// first occupied cell; PlayerAtLine keeps scanning through walls, so
							// it finds the player anywhere ahead in the row.
							GridPos zPos = new GridPos(pos2.x + i * (m_dirH - m_dirWall), pos2.y);
							GridTile newT = m_world.GetTile(zPos);
							if (newT != null) {
								if (newT == m_moveTempTile) {
									continue;
								} else if (newT is GridTileTemp && ((GridTileTemp)newT).m_owner && ((GridTileTemp)newT).m_owner.GetComponent<ControlPlayer>()) {
									m_isAlertTimer = Mathf.Max(m_isAlertTimer, 5f);
									if (m_visual && m_visual.animation && m_visual.animation["Alert"]) {
										m_visual.animation.Play("Alert");
									}
									if (m_behavior == EnemyBehavior.WallMove)
									{
										if (Mathf.Abs(Mathf.Round(transform.position.y) - transform.position.y) > 0.05f)
											continue;
									}
									makeShoot = true;
								}
								if (m_shootMode == EnemyShootMode.PlayerOnSightLine) {
									break;
								}
							}
						}
						break;
					// Fires whenever the cool-down, visibility and facing allow.
					case EnemyShootMode.FireAtWill:
						makeShoot = true;
						m_isAlertTimer = Mathf.Max(m_isAlertTimer, 5f);
						if (m_visual && m_visual.animation && m_visual.animation["Alert"]) {
							m_visual.animation.Play("Alert");
						}
						break;
					case EnemyShootMode.AttackJump:
						GridPos pos3 = new GridPos(transform.position);
						// Looks down up to 8 cells, starting at its own cell, for the player. It
						// triggers only when aligned with a whole x.
						for (int i = 0; i < 8; i++) {
							GridPos zPos = new GridPos(pos3.x, pos3.y - i);
							GridTile newT = m_world.GetTile(zPos);
							if (newT != null) {
								if (newT == m_moveTempTile) {
									continue;
								} else if (newT is GridTileTemp && ((GridTileTemp)newT).m_owner && ((GridTileTemp)newT).m_owner.GetComponent<ControlPlayer>()) {
									m_isAlertTimer = Mathf.Max(m_isAlertTimer, 5f);
									if (m_visual && m_visual.animation && m_visual.animation["Alert"]) {
										m_visual.animation.Play("Alert");
									}

									if (Mathf.Abs(Mathf.Round(transform.position.x) - transform.position.x) > 0.05f)
										continue;

									makeShoot = true;
								}
								break;
							}
						}
						break;
					case EnemyShootMode.Shoot4AndRotate:
						makeShoot = true;
						m_isAlertTimer = Mathf.Max(m_isAlertTimer, 5f);

							if (m_visual && m_visual.animation && m_visual.animation["Alert"]) {
								m_visual.animation.Play("Alert");
							}
						break;
					}
					
					//Shoot Effect
					if (makeShoot) {
						// Starts the wind-up. The projectile or jump comes when
						// m_shootTriggerTimer runs out, in the branch below.
						m_shootTriggerTimer = m_shootTriggerSecs;
						if (m_visual && m_visual.animation && m_visual.animation["Shoot"]) {
							m_visual.animation.Play("Shoot");
						}
						if (m_shoot4RotateVisual && m_shoot4RotateVisual.animation && m_shoot4RotateVisual.animation["Shoot"]) {
							m_shoot4RotateVisual.animation.Play("Shoot");
						}
						
						if (m_visual && m_visual.animation && m_visual.animation["AttackStart"]) {
							m_visual.animation.Play("AttackStart");
						}

						if (m_shotSound) {
							SoundMan.Play(m_shotSound, transform.position);
						}
					}
				}
			}
		} else {
			m_shootTriggerTimer -= dt;
			
			//Shoot Effect
			if (m_shootTriggerTimer < 0) {
				
				
				// Wind-up over: the cool-down restarts and the shot is released.
				m_shootWaitTimer = m_shootWaitSecs;
				Vector3 shootPos = transform.position;
				if (m_shotPrefab != null) {
					//Fire!
					Quaternion shootRot = m_shotPrefab.transform.rotation;
					if (m_shootMode != EnemyShootMode.Shoot4AndRotate) {
						// Rotation from direction: left adds 180, down -90, up 90. Wall crawlers
						// turn 90*m_dirWall on horizontal runs, and 180 on vertical runs with the
						// wall on the right.
						if (m_behavior != EnemyBehavior.WallMove){
							if (m_dirH == -1)
								shootRot = shootRot * Quaternion.Euler(0, 0, 180);
							if (m_dirV == -1)
								shootRot = shootRot * Quaternion.Euler(0, 0, -90);
							if (m_dirV == 1)
								shootRot = shootRot * Quaternion.Euler(0, 0, 90);
						} else {
							if (m_dirH != 0) {
								shootRot = shootRot * Quaternion.Euler(0, 0, 90 * m_dirWall);
							}
							if (m_dirV != 0 && m_dirWall == 1) {
								shootRot = shootRot * Quaternion.Euler(0, 0, 180);
							}
						}

						Transform t = (Transform)Instantiate(m_shotPrefab, shootPos, shootRot);
						// The shot ignores its shooter's collider and receives the direction and
						// the shooter's velocity.
						Physics.IgnoreCollision(collider, t.collider, true);
						t.GetComponent<ControlProjectile>().Launch(m_dirH, m_dirV, this, m_world, rigidbody.velocity);
					} else {
						// Four shots 90 degrees apart, offset by 45 on odd volleys. Each one also
						// ignores the earlier ones, so they do not collide with each other.
						ArrayList shootColliders = new ArrayList();
						if ((m_shoot4AndRotateCounter & 1) == 1) {
							shootRot = shootRot * Quaternion.Euler(0, 0, 45);
						}
						for (int i = 0; i < 4; i++) {
							Transform t = (Transform)Instantiate(m_shotPrefab, shootPos, shootRot);
							Physics.IgnoreCollision(collider, t.collider, true);
							for (int j = 0; j < shootColliders.Count; j++) {
								Physics.IgnoreCollision((Collider)shootColliders[j], t.collider, true);
							}
							shootColliders.Add(t.collider);
							t.GetComponent<ControlProjectile>().Launch(m_dirH, m_dirV, this, m_world, rigidbody.velocity);
							shootRot = shootRot * Quaternion.Euler(0, 0, 90);
						}
					}
					// After a shot the enemy pauses at least 1 s; the Shoot4AndRotate counter
					// advances 1 s later.
					m_stopTimer = Mathf.Max(m_stopTimer, 1f);
					m_shoot4AndRotateTimer = 1f;
				} else if (m_shootMode == EnemyShootMode.AttackJump) {
					// AttackJump mode without a projectile jumps instead, pushing upward first
					// (dir 1).
					AttackJump(m_attackJumpTime, 1f);
				}
			}
		}

		// The alert sound plays only on the step the alert timer becomes positive.
		if (prevAlert <= 0 && m_isAlertTimer > 0 && m_sndAlert) {
			SoundMan.Play(m_sndAlert, transform.position);
		}

		if (m_shoot4AndRotateTimer > 0) {
			m_shoot4AndRotateTimer -= dt;
			if (m_shoot4AndRotateTimer <= 0) {
				m_shoot4AndRotateCounter += 1;
			}
		}
	}

	/// <summary>
	/// Time and running count of recent kills, across all enemies.
	/// </summary>
	static float m_enemyComboLastTime = -999f;
	static int m_enemyCombo = 0;

	/// <summary>
	/// Progress through the combo window, 0..1, but only while a combo of two or more is running.
	/// Example: 0.5 s after the last kill gives 0.5.
	/// </summary>
	public static float GetComboFX() {
		return (m_enemyCombo > 1) ? Mathf.Clamp((Time.time - m_enemyComboLastTime) / m_enemyComboMaxTime, 0, 1) : 0;
	}

	/// <summary>
	/// Awards points for a kill and updates the shared combo. Points double when there is no gadget
	/// and double again for SmashTile, SqueezeTile or Telefrag, so 100 becomes 400 with both. A
	/// kill more than m_enemyComboMaxTime after the previous one restarts the count.
	/// </summary>
	public static void EnemyGivePointsAndCombo(GridWorld world, Transform transform, DieMode mode, int givePoints) {
		Gadget myGadget = g_Globals.m_gadget;
		if (myGadget == Gadget.None) {
			givePoints *= 2;
		}
		if (mode == DieMode.SmashTile || mode == DieMode.SqueezeTile || mode == DieMode.Telefrag) {
			givePoints *= 2;
		}
		
		//Enemy Combo
		float delta = Time.time - m_enemyComboLastTime;
		if (delta > m_enemyComboMaxTime) m_enemyCombo = 0;
		m_enemyComboLastTime = Time.time;
		
		
		g_SaveData.m_curPlayer.AddKilledEnemy();
			
		m_enemyCombo++;

		// Special kill text takes precedence over COMBO!.
		string comboText = string.Empty;
		if (mode == DieMode.SmashTile) {
			comboText = "SMASH!";
		} else if (mode == DieMode.SqueezeTile) {
			comboText = "SQUEEZE!";
		} else if (mode == DieMode.Telefrag) {
			comboText = "TELEFRAG!";
		} else if (m_enemyCombo > 1) {
			comboText = "COMBO!";
		}

		world.GiveRewards(PlumeType.Points, givePoints, transform, m_enemyCombo, comboText);
	}

	public override bool IsFrozen() {
		return m_isFrozen;
	}

	/// <summary>
	/// Single entry point for harm. Returns 0 when the enemy survives or only changes state
	/// (frozen, trapped, sleeping zombie), and 1 when a shock starts or the enemy dies. A repeated
	/// Frozen, Bubble/Latern or Shock call, or any other mode, then performs the real death.
	/// </summary>
	public override int Die(DieMode mode) {
		if (!enabled) {
			return 0;
		}
		//die sarcophagus test
		if ((m_behavior == EnemyBehavior.ZombieHoriz) && (m_sarcophagus != null) && !m_isZombieAwake) {
			// A sleeping zombie bound to a sarcophagus cannot be killed; the hit wakes it instead.
			m_wakeUpZombie = true;
			return 0;
		}


		if (mode == DieMode.Frozen || mode == DieMode.FrozenPlayer) {
			// Freezing needs the temp tile to be on the grid, because that cell becomes the ice
			// tile.
			if (m_moveTempTile != null && m_moveTempOnGrid && !m_isFrozen) {
				Freeze(mode);
				return 0;
			}
		}

		// From here on, the enemy no longer occupies the grid, including in the trap and shock
		// states.
		DestroyTempTile();

		if (mode == DieMode.Bubble || mode == DieMode.Latern) {
			if (!m_inTrap) {
				DoTrap(mode);
				return 0;
			}
		}
		
		// A trapped enemy's bubble bursts with a sound.
		if (m_TrapCapturedFX) {
			SoundMan.Play(m_sound.m_bubbleExplode, transform.position);
			Destroy(m_TrapCapturedFX.gameObject);
			m_TrapCapturedFX = null;
		}
		
		if (mode == DieMode.Shock && !m_inShock) {
			DoShock();
			return 1;
		}

		if (m_shockFX) {
			Destroy(m_shockFX.gameObject);
			m_shockFX = null;
		}
		
		if (mode == DieMode.Water) {
			Transform fx = (Transform)Instantiate(m_world.m_bubblesFX, transform.position, Quaternion.identity);
			Destroy(fx.gameObject, 5f);
		}
			
		if (mode == DieMode.Shock && m_sound.m_dieShock != null) {
			SoundMan.Play(m_sound.m_dieShock, transform.position);
		} else {
			SoundMan.Play(m_sound.m_dieEnemy[Random.Range(0, m_sound.m_dieEnemy.Length)], transform.position);
		}
			
		//Give points for smash if player was not dead
		if (m_canGivePoints) {
			EnemyGivePointsAndCombo(m_world, transform, mode, m_givePoints);
		}

		if (m_dieFX != null) {
			Transform fx;
			// A death by level end (m_isAnimDeathEnabled off) shows the spawn effect instead of
			// m_dieFX.
			if (m_isAnimDeathEnabled) {
				fx = (Transform)Instantiate(m_dieFX, transform.position + new Vector3(0, 0, -1f), Quaternion.identity);
			} else {
				fx = (Transform)Instantiate(m_world.m_spawnPlayerFX, transform.position + new Vector3(0, 0, -1f), Quaternion.identity);
			}
			Destroy(fx.gameObject, 3f);
		}

		AnimDeath animDeath = gameObject.GetComponent<AnimDeath>();
		// With an AnimDeath component the body stays for it to animate: this script cleans up
		// through OnDestroy, disables itself, and hands over. Otherwise the object is destroyed.
		if (m_isAnimDeathEnabled && (animDeath != null)) {
			if (!PlayDieAnimation()) {
				if (m_visual && m_visual.animation && m_visual.animation["Fall"]) {
					m_visual.animation.Play("Fall");
				}
			}
			OnDestroy();
			enabled = false;
			animDeath.enabled = true;
		} else {
			Destroy(gameObject);
		}

		return 1;
	}
	
	/// <summary>
	/// Nulls the reference, so a second call (OnDestroy after Die) does nothing.
	/// </summary>
	void DestroyTempTile() {
		if (m_moveTempTile != null) {
			m_moveTempTile.Destroy();
			m_moveTempTile = null;
		}
	}
	
	/// <summary>
	/// Unregisters from the optimizer and the world's respawn list, and frees the temp tile. Die
	/// also calls it directly before handing over to AnimDeath.
	/// </summary>
	void OnDestroy() {
		m_world.OptimizerDel(gameObject);
		DestroyTempTile();
		m_world.UnrefInstanceFromRespawnListEntities(transform);
	}
	
	/// <summary>
	/// Being pushed sideways into an occupied cell squeezes the enemy to death and returns true. A
	/// ghost has no temp tile, so it always returns false.
	/// </summary>
	public override bool TryPush(TilePush dir) {
		if (m_moveTempTile != null) {
			// Only TilePush.Right checks the cell at +x; any other value checks -x.
			GridPos nextGridPos = (dir == TilePush.Right) ? new GridPos(m_moveTempTile.m_gridPos.x + 1, m_moveTempTile.m_gridPos.y) : new GridPos(m_moveTempTile.m_gridPos.x - 1, m_moveTempTile.m_gridPos.y);
			GridTile nextGridTile = m_world.GetTile(nextGridPos);
			if (nextGridTile != null) {
				Die(DieMode.SqueezeTile);
				return true;
			}
		}
		return false;
	}
}
