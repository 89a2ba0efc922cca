/*
 * Runs a boss that walks tile by tile over a grid, chooses turns at junctions by leaning toward
 * the player, and drags a chain of segments that replay its earlier positions from a ring buffer.
 * Start makes the segment objects. FixedUpdate runs the states (SceneStart, Running, GotHit): it
 * steps the movement, records positions, grows the tail and checks overlaps with bombs and the
 * player. LateUpdate places, turns and pulses the segments along the recorded path. Die takes one
 * energy per hit while the boss is not invulnerable and moves it to GotHit, and Update blinks the
 * renderers during invulnerability. All state changes go through EnterBossState, which calls
 * LeaveBossState first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlBossW4 : ControlBoss
{
	/// <summary>
	/// Null is only the value held before the first EnterBossState call, so LeaveBossState has no
	/// cleanup to run for it.
	/// </summary>
	enum BossState
	{
		Null,

		SceneStart,
		Running,
		GotHit
	}
	
	/// <summary>
	/// Max is not a real direction: it bounds the loop in GetPossibleDirections and marks "no
	/// direction chosen yet" in the FixedUpdate AI.
	/// </summary>
	enum BossDir
	{
		Left, 
		Right,
		Up,
		Down,
		Max
	}

	/// <summary>
	/// Number of segment objects, and how many recorded trail entries separate one segment from the
	/// next.
	/// </summary>
	const int m_trailSegments = 10;
	const int m_trailDistance = 30;

	public float m_speed = 2.0f;
	private GridPos m_curPos = new GridPos();
	private GridPos m_tgtPos = new GridPos();
	private BossDir m_dir = BossDir.Up;

	public AudioClip m_sndLaugh;
	public AudioClip m_sndTurn;
	float m_laughTimer = 4.0f;
	
	float m_doubleSpeedTimer = 0.0f;
    
    public Transform m_trailPrefab;
    public Transform m_trailFxPrefab;
	int m_trailInitialActiveSegments = 4;

    /// <summary>
    /// Ring buffer of head positions, 30 * (10 + 1) + 1 = 331 entries. The farthest segment reads
    /// 10 * 30 = 300 entries back, so it always reads inside the kept history.
    /// </summary>
    Vector3[] m_trail = new Vector3[m_trailDistance * (m_trailSegments + 1) + 1];
	private List<Transform> m_trailObjects = new List<Transform>();

	int m_difficulty = 1;

	BossState m_bossState;
	float m_stateTimer;
	/// <summary>
	/// Positive while hits are ignored and the boss blinks. It counts down every fixed step and
	/// keeps going below zero.
	/// </summary>
	float m_bossInvulnerableTime = 0.0f;
	
    /// <summary>
    /// Null means movement has not been set up yet. The first Running step fills it, and afterwards
    /// it holds the last set of open exits.
    /// </summary>
    private List<BossDir> m_possibleDir = null;
	
	/// <summary>
	/// With value n, segment objects 0..n-1 show their body, object n shows the tail, and the rest
	/// are hidden.
	/// </summary>
	int m_trailActiveSegments;

	float m_trailInitialActiveSegmentsTimer;
	/// <summary>
	/// Counts every trail write without wrapping. Readers apply the modulo against m_trail.Length.
	/// </summary>
	int m_trailPos;
	float m_scaleTime;
	Vector3 m_tailPosition;

	public override void Start()
    {
        base.Start();
        // Setting Null first means the LeaveBossState call inside EnterBossState matches no case.
        m_bossState = BossState.Null;
        EnterBossState(BossState.SceneStart);

        // All ten segments are made up front. UpdateActiveTrailSegments decides later which of
        // them are visible.
        for (int i = 0; i < m_trailSegments; i++)
        {
            Transform trail = (Transform)Instantiate(m_trailPrefab);
            trail.parent = transform;
            trail.gameObject.SetActive(true);
            m_trailObjects.Add(trail);
        }
	}
	
	/// <summary>
	/// Leaves the old state, then sets the animations and timers for the new one. GotHit lasts 2 s
	/// and extends invulnerability to at least 2.5 s (Die sets 2.0, and max(2.0, 2.5) = 2.5), so
	/// the boss stays protected for 0.5 s after it returns to Running.
	/// </summary>
	void EnterBossState(BossState newState)
	{
		LeaveBossState(m_bossState);
		m_bossState = newState;
		switch(m_bossState)
		{
		case BossState.SceneStart:
			PlayAnim("Walk", false);
			m_difficulty = 1;
			m_trailInitialActiveSegmentsTimer = 1.0f;
			break;
		case BossState.Running:
			PlayAnim("Walk", false);
			SetVunerableFX(true);
			break;
		case BossState.GotHit:
			PlayAnim("Hit", false);
			PlayAnim("Walk", true);
			m_stateTimer = 2.0f;
			m_bossInvulnerableTime = Mathf.Max(m_bossInvulnerableTime, m_stateTimer + 0.5f);
			m_laughTimer = Random.Range(5.0f, 10.0f);
			break;
		}
	}
	
	/// <summary>
	/// Switches on m_bossState, which still holds the old state when EnterBossState calls it. Only
	/// leaving Running needs cleanup, which turns the vulnerable effect off.
	/// </summary>
	void LeaveBossState(BossState newState)
	{
		switch(m_bossState)
		{
		case BossState.SceneStart:
			break;
		case BossState.Running:
			SetVunerableFX(false);
			break;
		case BossState.GotHit:
			break;
		}
	}
	
	/// <summary>
	/// Compares element by element, so order matters. GetPossibleDirections always builds its list
	/// in Left, Right, Up, Down order, so equal sets give equal lists. FixedUpdate uses this to
	/// re-choose direction only when the set of open exits changes, so in a straight corridor the
	/// boss keeps going.
	/// </summary>
	bool AreSameDirections(List<BossDir> test)
	{
		if (test.Count == m_possibleDir.Count)
		{
			for (int i = 0; i < test.Count; i++)
			{
				if (test[i] != m_possibleDir[i])
				{
					return false;
				}
			}
		}
		else
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// True when any segment object lies within 0.5 units of p.
	/// </summary>
	bool TestTailAtPos(Vector3 p)
	{
		foreach (Transform trail in m_trailObjects)
		{
			if (Vector3.Distance(p, trail.position) < 0.5f)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when t is among the exits stored in m_possibleDir.
	/// </summary>
	bool TryDir(BossDir t)
	{
		foreach (BossDir dir in m_possibleDir)
		{
			if (dir == t)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A tile is open when the world has nothing there or only a bomb or temp tile, when (if asked)
	/// no segment sits on it, and when the entities layer does not mark it StarGoal. The layer is
	/// indexed [y, x], and both indices are clamped, so coordinates off the grid read the nearest
	/// edge cell instead of throwing.
	/// </summary>
	bool CheckValidTile(GridPos p, bool checkTail)
	{
		LevelData l = g_AllLevels.GetSelLevel();
		LevelLayer ly = l.GetEntitiesLayer();

		GridTile tile = m_world.GetTile(p);

		// Check if a valid tile
		return
			(
				(tile == null) ||
				(tile is GridTileBomb) ||
				(tile is GridTileTemp)
			) &&
		
			(checkTail == false || (checkTail && TestTailAtPos(p.GridToVector3()) == false)) &&
			ly.m_tiles[Mathf.Clamp(p.y, 0, ly.m_tiles.GetLength(0) - 1), Mathf.Clamp(p.x, 0, ly.m_tiles.GetLength(1) - 1)] != LevelEditorCategoryID.StarGoal;
	}
	
	/// <summary>
	/// Makes up to two passes and never allows reversing. Pass 0 treats tail-occupied tiles as
	/// blocked. Pass 1 runs only if pass 0 found nothing, and it ignores the tail. Example: heading
	/// Up with the tail above and walls left and right, pass 0 is empty and pass 1 returns [Up].
	/// The list is empty only at a true dead end.
	/// </summary>
	List<BossDir> GetPossibleDirections()
	{
		List<BossDir> returnList = new List<BossDir>();
		for (int j = 0; j <= 1; j++)
		{
			for (int i = 0; i < (int)BossDir.Max; i++)
			{
				switch ((BossDir)i)
				{
				case BossDir.Left:
					if (m_dir != BossDir.Right)
					{
						if (CheckValidTile(new GridPos(m_curPos.x - 1, m_curPos.y), j == 0))
						{
							returnList.Add(BossDir.Left);
						}
					}
					break;
				case BossDir.Right:
					if (m_dir != BossDir.Left)
					{
						if (CheckValidTile(new GridPos(m_curPos.x + 1, m_curPos.y), j == 0))
						{
							returnList.Add(BossDir.Right);
						}
					}
					break;
				case BossDir.Up:
					if (m_dir != BossDir.Down)
					{
						if (CheckValidTile(new GridPos(m_curPos.x, m_curPos.y - 1), j == 0))
						{
							returnList.Add(BossDir.Up);
						}
					}
					break;
				case BossDir.Down:
					if (m_dir != BossDir.Up)
					{
						if (CheckValidTile(new GridPos(m_curPos.x, m_curPos.y + 1), j == 0))
						{
							returnList.Add(BossDir.Down);
						}
					}
					break;
				}
			}
			// Stops after the first pass that finds any exit.
			if (returnList.Count > 0)
			{
				break;
			}
		}
		return returnList;
	}
	
	/// <summary>
	/// Plays the clip on the head under m_visual and on the body and tail of every segment, hidden
	/// ones included, so the whole chain stays in step.
	/// </summary>
	void PlayAnim(string anim, bool queued)
	{
		Transform head = m_visual.FindChild("W04_Boss_Head");
		Animation a = head.GetComponentInChildren<Animation>();
		if (a)
		{
			if (queued)
			{
				a.PlayQueued(anim);
			}
			else
			{
				a.Play(anim);
			}
		}
		for (int i = 0; i < m_trailObjects.Count; i++ ) {
            Transform body = m_trailObjects[i].FindChild("W04_Boss_Body");
            Transform tail = m_trailObjects[i].FindChild("W04_Boss_Tail");
            // body
            Animation b = body.GetComponentInChildren<Animation>();
			if (b)
			{
				if (queued)
				{
					b.PlayQueued(anim);
				}
				else
				{
					b.Play(anim);
				}
			}
            // tail
            Animation t = tail.GetComponentInChildren<Animation>();
			if (t)
			{
				if (queued)
				{
					t.PlayQueued(anim);
				}
				else
				{
					t.Play(anim);
				}
			}
        }
	}
	
	/// <summary>
	/// Refreshes visibility before spawning the effect, so m_tailPosition already points at the new
	/// tail end. The effect object removes itself after 5 s.
	/// </summary>
	void IncreaseTail()
	{
		m_trailActiveSegments++;
		UpdateActiveTrailSegments();
        Transform fx = (Transform)Instantiate(m_trailFxPrefab, m_tailPosition + new Vector3(0, 0, -1), Quaternion.identity);
		Destroy(fx.gameObject, 5.0f);

	}
	
	void UpdateActiveTrailSegments()
	{
        // The counter starts at the active count and drops by one per object, reaching 0 at the
        // tail object and going negative for the hidden ones.
        for (int i = 0, currentActiveTrailSegments = m_trailActiveSegments; i < m_trailObjects.Count; i++, currentActiveTrailSegments--)
        {
            Transform body = m_trailObjects[i].FindChild("W04_Boss_Body");
            Transform tail = m_trailObjects[i].FindChild("W04_Boss_Tail");
            if (currentActiveTrailSegments >= 0)
            {
                if (m_trailObjects[i].gameObject.activeSelf == false)
                {
                    NGUITools.SetActive(m_trailObjects[i].gameObject, true);
                }
                if (currentActiveTrailSegments == 0)
                {
                    // at the end or there are no segments active
                    if (body.gameObject.activeSelf)
                    {
                        NGUITools.SetActive(body.gameObject, false);
                    }
                    if (tail.gameObject.activeSelf == false)
                    {
                        NGUITools.SetActive(tail.gameObject, true);
                    }
                    // If every object shows a body (count of 10 or more), this line never runs and
                    // the effect position keeps its last value.
                    m_tailPosition = m_trailObjects[i].transform.position;
                }
                else
                {
                    if (body.gameObject.activeSelf == false)
                    {
                        NGUITools.SetActive(body.gameObject, true);
                    }
                    if (tail.gameObject.activeSelf)
                    {
                        NGUITools.SetActive(tail.gameObject, false);
                    }
                }
            }
            else
            {
                if (m_trailObjects[i].gameObject.activeSelf)
                {
                    NGUITools.SetActive(m_trailObjects[i].gameObject, false);
                }
            }
        }
	}
	
	void FixedUpdate()
	{
        //*** move it
		float delta = Time.fixedDeltaTime;
        // Visibility is refreshed every step, so segment changes from any path show up at once.
        UpdateActiveTrailSegments();
		switch (m_bossState)
		{
		case BossState.Running:
			m_laughTimer -= delta;
			if (m_laughTimer <= 0.0f)
			{
				SoundMan.Play(m_sndLaugh, transform.position);
				m_laughTimer = Random.Range(5.0f, 10.0f);
			}
			if (m_possibleDir != null)
			{
				// A new choice is made only once both axes have reached the target tile.
				if (m_curPos.x == m_tgtPos.x && m_curPos.y == m_tgtPos.y)
				{
					// choose a new random direction
					List<BossDir> pd = GetPossibleDirections();
					if (pd.Count > 0)
					{
						if (AreSameDirections(pd) == false)
						{
							m_possibleDir = pd;
							BossDir lastDir = m_dir;
							// Max marks the AI as undecided, so the random fallback can tell
							// whether the AI picked anything.
							m_dir = BossDir.Max;
							
							//*** simple AI
							if (m_world.m_playerInstance)
							{
								// The axis with the larger distance to the player is preferred.
								// Because each group is an else-if chain, only the first rounded
								// coordinate that differs picks the single direction to try. If
								// that exit is not open, m_dir stays Max; for example, the player
								// is to the right but Right is blocked, so the other axis is never
								// tried.
								if (Mathf.Abs(transform.position.x - m_world.m_playerInstance.transform.position.x) > Mathf.Abs(transform.position.y - m_world.m_playerInstance.transform.position.y))
								{
									// prefer left & right
									if (Mathf.RoundToInt(transform.position.x) < Mathf.RoundToInt(m_world.m_playerInstance.transform.position.x))
									{
										// we are left
										if (TryDir(BossDir.Right))
										{
											m_dir = BossDir.Right;
										}
									}
									else if (Mathf.RoundToInt(transform.position.x) > Mathf.RoundToInt(m_world.m_playerInstance.transform.position.x))
									{
										// we are right
										if (TryDir(BossDir.Left))
										{
											m_dir = BossDir.Left;
										}
									}
									else if (Mathf.RoundToInt(transform.position.y) < Mathf.RoundToInt(m_world.m_playerInstance.transform.position.y))
									{
										// we are above
										if (TryDir(BossDir.Up))
										{
											m_dir = BossDir.Up;
										}
									}
									else if (Mathf.RoundToInt(transform.position.y) > Mathf.RoundToInt(m_world.m_playerInstance.transform.position.y))
									{
										// we are below
										if (TryDir(BossDir.Down))
										{
											m_dir = BossDir.Down;
										}
									}
								}
								else
								{
									// prefer up & down
									if (Mathf.RoundToInt(transform.position.y) < Mathf.RoundToInt(m_world.m_playerInstance.transform.position.y))
									{
										// we are above
										if (TryDir(BossDir.Up))
										{
											m_dir = BossDir.Up;
										}
									}
									else if (Mathf.RoundToInt(transform.position.y) > Mathf.RoundToInt(m_world.m_playerInstance.transform.position.y))
									{
										// we are below
										if (TryDir(BossDir.Down))
										{
											m_dir = BossDir.Down;
										}
									}
									else if (Mathf.RoundToInt(transform.position.x) < Mathf.RoundToInt(m_world.m_playerInstance.transform.position.x))
									{
										// we are left
										if (TryDir(BossDir.Right))
										{
											m_dir = BossDir.Right;
										}
									}
									else if (Mathf.RoundToInt(transform.position.x) > Mathf.RoundToInt(m_world.m_playerInstance.transform.position.x))
									{
										// we are right
										if (TryDir(BossDir.Left))
										{
											m_dir = BossDir.Left;
										}
									}
								}
							}
							if (m_dir == BossDir.Max)
							{
								// Random fallback among the open exits. pd is non-empty here, so
								// m_dir always ends up a real direction.
								m_dir = m_possibleDir[Random.Range(0, m_possibleDir.Count)];
							}
							if (lastDir != m_dir)
							{
								SoundMan.Play(m_sndTurn, transform.position);
							}
						}
					}
					else
					{
						// Dead end: m_dir is kept and the target is still set one tile ahead in
						// it.
						Console.LogWarning("Boss04 without moves!");
					}
					m_tgtPos = new GridPos(m_curPos.x, m_curPos.y);
					switch (m_dir)
					{
					case BossDir.Left:
						m_tgtPos.x -= 1;
						break;
					case BossDir.Right:
						m_tgtPos.x += 1;
						break;
					case BossDir.Up:
						m_tgtPos.y -= 1;
						break;
					case BossDir.Down:
						m_tgtPos.y += 1;
						break;
					}
				}
			}
			else
			{
				// initial direction setup
				m_possibleDir = GetPossibleDirections();
				// The first move is straight up without checking exits. Filling the whole ring
				// with the start position stacks the segments on the boss instead of at the
				// origin.
				m_dir = BossDir.Up;
				m_curPos = new GridPos(transform.position);
				m_tgtPos = new GridPos(m_curPos.x, m_curPos.y - 1);
                for (int i = 0; i < m_trail.Length; i++)
                {
					m_trail[i] = transform.position;
                }
			}
			
			// double the speed, if needed
			int loops = m_doubleSpeedTimer > 0.00f ? 2 : 1;
			for (int l = 0; l < loops; l++)
			{
				// interpol. to next goal
				Vector3 tgt = m_tgtPos.GridToVector3();
				// Each axis moves on its own and snaps to the target if it overshoots, setting
				// m_curPos for that axis. Arrival is detected when both axes match.
				if (transform.position.x < tgt.x)
				{
					transform.position = new Vector3(transform.position.x + m_speed * delta, transform.position.y, transform.position.z);
					if (transform.position.x >= tgt.x)
					{
						transform.position = new Vector3(tgt.x, transform.position.y, transform.position.z);
						m_curPos.x = m_tgtPos.x;
					}
				}
				else if (transform.position.x > tgt.x)
				{
					transform.position = new Vector3(transform.position.x - m_speed * delta, transform.position.y, transform.position.z);
					if (transform.position.x <= tgt.x)
					{
						transform.position = new Vector3(tgt.x, transform.position.y, transform.position.z);
						m_curPos.x = m_tgtPos.x;
					}
				}
				if (transform.position.y < tgt.y)
				{
					transform.position = new Vector3(transform.position.x, transform.position.y + m_speed * delta, transform.position.z);
					if (transform.position.y >= tgt.y)
					{
						transform.position = new Vector3(transform.position.x, tgt.y, transform.position.z);
						m_curPos.y = m_tgtPos.y;
					}
				}
				else if (transform.position.y > tgt.y)
				{
					transform.position = new Vector3(transform.position.x, transform.position.y - m_speed * delta, transform.position.z);
					if (transform.position.y <= tgt.y)
					{
						transform.position = new Vector3(transform.position.x, tgt.y, transform.position.z);
						m_curPos.y = m_tgtPos.y;
					}
				}
				
				// store the current position in the trail
				m_trail[m_trailPos % m_trail.Length] = transform.position;
				m_trailPos++;
			}
			// When the burst runs out, Walk replaces the Dash clip started when the boss left
			// GotHit.
			if (m_doubleSpeedTimer > 0.0f)
			{
				m_doubleSpeedTimer -= delta;
				if (m_doubleSpeedTimer <= 0.0f)
				{
					PlayAnim("Walk", false);
				}
			}
			break;
		// Keeps the camera rumbling for the whole stun.
		case BossState.GotHit:
			m_world.m_camRumbleAmountLF = Mathf.Max(m_world.m_camRumbleAmountLF, 1.0f);
			m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, 1.0f);
			m_stateTimer -= delta;
			if (m_stateTimer <= 0.0f)
			{
				// Grows the tail, returns to Running (which turns the vulnerable effect back on),
				// then Dash overrides the Walk clip that Running starts.
				IncreaseTail();
				EnterBossState(BossState.Running);
				PlayAnim("Dash", false);
			}
			// The burst length is rewritten every GotHit step from the current difficulty, and
			// difficulty rises only after the last write. Example: the first hit at difficulty 1
			// gives a 1.0 s burst, then difficulty becomes 2, so the next hit gives 1.5 s.
			// Difficulty 4 and above all give 2.5 s.
			if (m_difficulty == 1)
			{
				m_doubleSpeedTimer = 1.0f;
			}
			else if (m_difficulty == 2)
			{
				m_doubleSpeedTimer = 1.5f;
			}
			else if (m_difficulty == 3)
			{
				m_doubleSpeedTimer = 2.0f;
			}
			else
			{
				m_doubleSpeedTimer = 2.5f;
			}
			if (m_stateTimer <= 0.0f)
			{
				m_difficulty++;
			}
			break;
		}

		// Add a new trail segment?
		if (m_trailActiveSegments < m_trailInitialActiveSegments && m_trailInitialActiveSegmentsTimer > 0.0f)
		{
			m_trailInitialActiveSegmentsTimer -= delta;
			if (m_trailInitialActiveSegmentsTimer <= 0.0)
			{
				m_trailInitialActiveSegmentsTimer = 1.0f;
				IncreaseTail();
			}
		}
		
		if (m_bossInvulnerableTime <= 0.0f)
		{
			// Only checked while the boss is not invulnerable. Radius 0.45 around the head,
			// filtered by the given layer mask.
			Collider[] allbombs = Physics.OverlapSphere(gameObject.transform.position, 0.45f, 1280);
			for (int i = 0; i < allbombs.Length; i++)
			{
				ControlBomb ctrlBomb = allbombs[i].gameObject.GetComponent<ControlBomb>();
				if (ctrlBomb)
				{
					// Bombs in the boss's path are squeezed.
					ctrlBomb.Die(DieMode.SqueezeTile);
				}
				ControlPlayer ctrlPlayer = allbombs[i].gameObject.GetComponent<ControlPlayer>();
				if (ctrlPlayer != null)
				{
					Console.Log("K0");
					// A player who is airborne and more than 0.5 units above the boss stomps it:
					// the player is pushed upward and the boss takes a hit through Die. Any other
					// touch kills the player.
					if ((ctrlPlayer.m_onGround == false) && (ctrlPlayer.transform.position.y > transform.position.y + 0.5f))
					{
						Console.Log("K1");
						SoundMan.Play(m_sound.m_beat, transform.position);
						ctrlPlayer.rigidbody.AddRelativeForce(new Vector3(0, 1200.0f, 0));
						Die(DieMode.Bomb);
					}
					else
					{
						Console.Log("K2");
						SoundMan.Play(m_sound.m_beat, transform.position);
						ctrlPlayer.Die(DieMode.SmashCharacter);
					}
				}
			}
		}
		// Decremented every step whatever the state, which ends both the Die and the GotHit
		// invulnerability windows.
		m_bossInvulnerableTime -= delta;
	}
	
	/// <summary>
	/// Blinks by toggling every child renderer each 1/16 s of remaining invulnerability. Example:
	/// 1.0 s gives 16, which is even, so the renderer is shown; 0.97 s gives 15, so it is hidden.
	/// With zero energy the boss stays fully visible.
	/// </summary>
	void Update()
	{
		//*** blinking when rgession
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
			if (renderer != null)
			{
				if (m_bossInvulnerableTime <= 0.0f || m_curEnergy == 0)
				{
					renderer.enabled = true;
				}
				else
				{
					renderer.enabled = ((((int)(m_bossInvulnerableTime * 16)) & 1) == 0 ? true : false);
				}
			}
		}
	}
	
	/// <summary>
	/// A trigger touch kills the player unless the boss is invulnerable. Unlike the FixedUpdate
	/// overlap check, there is no stomp test here.
	/// </summary>
	void PlayerHit(ControlPlayer ctrlPlayer)
	{
		if (m_bossInvulnerableTime <= 0.0f)
		{
			ctrlPlayer.Die(DieMode.SmashCharacter);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer>();
		if (ctrlPlayer)
		{
			PlayerHit(ctrlPlayer);
		}
		
	}
	
	/// <summary>
	/// Same handling as OnTriggerEnter.
	/// </summary>
	void OnTriggerEnter_PlayerHit(Collider other)
	{
		ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer>();
		if (ctrlPlayer)
		{
			PlayerHit(ctrlPlayer);
		}
		
	}
	
	void LateUpdate()
	{
		float delta = Time.deltaTime;
		
		m_scaleTime += delta;
		
		// The intro ends when the world's cutscene reaches its boss-focus step. Running then
		// starts the movement setup on the next fixed step.
		if ((m_bossState == BossState.SceneStart) && (m_world.m_cutsceneState == CutsceneState.C4_FocusBoss))
		{
			if (m_sndCutscene)
			{
				SoundMan.Play(m_sndCutscene, transform.position);
			}
			EnterBossState(BossState.Running);
		}
		if (m_bossState == BossState.Running)
		{
            for (int i = 0; i < m_trailObjects.Count; i++)
            {
                // Segment i reads (i + 1) * 30 entries behind the write counter. C# % keeps the
                // sign, so a negative result is wrapped. Example: m_trailPos 100 and i = 5 give
                // -80, and -80 + 331 = 251, a slot still holding the start position.
                int trailPos = (m_trailPos - (i + 1) * m_trailDistance) % m_trail.Length;
                if (trailPos < 0)
                {
                    trailPos += m_trail.Length;
                }
                m_trailObjects[i].transform.position = m_trail[trailPos];
            }
			for (int i = 0; i < m_trailObjects.Count; i++)
			{
				// Each segment turns toward the one ahead of it, and the first turns toward the
				// head. Nearly equal positions are skipped because their direction is undefined.
				Vector3 lookAt = i > 0 ? m_trailObjects[i - 1].position : transform.position;
				Vector3 e = lookAt - m_trailObjects[i].position;
				if (e.magnitude > 0.001f)
				{
					m_trailObjects[i].localRotation = g_Misc.InterpolQuaternionWithTime(m_trailObjects[i].localRotation, Quaternion.LookRotation(e), 4);
				}
			}

			// The head faces from its current tile toward the target tile. Once it arrives the
			// difference is zero and the facing is kept.
			Vector3 d = m_tgtPos.GridToVector3() - m_curPos.GridToVector3();
			if (d.magnitude > 0.001f)
			{
				m_visual.localRotation = g_Misc.InterpolQuaternionWithTime(m_visual.localRotation, Quaternion.LookRotation(d), 4);
			}

			for (int i = 0; i < m_trailObjects.Count; i++ )
			{
				// Scale pulses between 0.90 and 1.00 with a 1 s period, and each segment lags the
				// one before by 0.15 s, giving a ripple along the body.
				m_trailObjects[i].localScale = Vector3.one * (0.95f + 0.05f * Mathf.Sin(Mathf.PI * (m_scaleTime + (float)i * 0.15f) * 2.0f));
			}
		}
	}
	
	/// <summary>
	/// Returns 1 when the hit counts and 0 when it is ignored, either because the boss is
	/// invulnerable or because its energy is already 0. Each counted hit starts 2 s of
	/// invulnerability.
	/// </summary>
	public override int Die(DieMode mode)
	{
		if (m_bossInvulnerableTime <= 0.0f && m_curEnergy != 0)
		{
			m_bossInvulnerableTime = 2.00f;
			
			if (m_curEnergy > 0)
			{
				m_curEnergy--;
			}
			
			if (mode == DieMode.Shock)
			{
				SoundMan.Play(m_sound.m_shockHit, transform.position);
			}
			
			
			// Defeat awards 1000 points times the selected world number and wins the fight at the
			// star position. It then hands the object to AnimDeath if present, disabling this
			// script so the state machine stops; otherwise the object is destroyed.
			if (m_curEnergy == 0)
			{
				//*** defeated
				SoundMan.Play(m_sndDeath, transform.position);
				//*** give bonus reward
				m_world.GiveRewards(PlumeType.Points, 1000 * g_AllWorlds.GetSelWorldNum(), transform, 1, Localization.Localize("Plume_Victory"));
				m_world.WinBossFight(m_world.m_bossFight.m_giveStarPosition.transform.position);
				
				PlayAnim("Die", false);
				
				AnimDeath ctrlAnimDeath = gameObject.GetComponent<AnimDeath>();
				if (ctrlAnimDeath != null)
				{
					enabled = false;
					ctrlAnimDeath.enabled = true;
				}
				else
				{
					Destroy(gameObject);
				}
			}
			else
			{
				// A non-fatal hit plays the hit animation and sound and starts the GotHit stun.
				if (m_visual.animation)
				{
					m_visual.animation.Play("Hit");
				}
				SoundMan.Play(m_sndHit, transform.position);
				EnterBossState(BossState.GotHit);
			}
			return 1;
		}
		
		return 0;
	}

}
