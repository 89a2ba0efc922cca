/*
 * Drives the third phase of a boss fight, in which an eye moves cell by cell across a horizontally
 * wrapping grid toward the player. StartFight must follow Start, which reads the start and stop
 * cells from the level's layers and takes the eye from m_main. FixedUpdate runs a state machine:
 * after the intro animation the eye chases the player with its fire on for about fifteen seconds,
 * then sits vulnerable for up to six, and during that time an airborne player landing on it from
 * above calls Die. Each hit costs m_main one energy, makes the boss blink for two seconds and
 * restarts the chase, until energy reaches zero and m_main.PartEnd is called.
 */
using UnityEngine;
using System.Collections.Generic;

class ControlBossW8Part3 : ControlBase
{
	public enum EyeDir
	{
		Left,
		Right,
		Up,
		Down,
		Max
	}

	public ControlBossW8Main m_main = null;

	public enum PartState
	{
		Null,
		Start,
		Throw,
		WaitHit,
		Hit,
		Die
	}
	/// <summary>
	/// Only changed inside EnterPartState, so the leave actions of the old state run before every
	/// change.
	/// </summary>
	public PartState m_currentState = PartState.Null;
	public int m_stateMaxEnergy;
	
	public GridPos m_startPosition;
	public List<GridPos> m_stopPositions;
	
	/// <summary>
	/// Current travel direction; while a direction is being chosen, EyeDir.Max marks "not chosen
	/// yet".
	/// </summary>
	private EyeDir m_dir = EyeDir.Up;
	/// <summary>
	/// Open directions found at the last decision cell; null until the first Throw frame, which
	/// fills it together with the eye's grid position.
	/// </summary>
	private List<EyeDir> m_possibleDir;
	/// <summary>
	/// m_curPos is the cell the eye last reached and m_tgtPos the neighbouring cell it is heading
	/// to; their x values can fall outside the grid and are passed through WrapX before they are
	/// compared or used to place the eye.
	/// </summary>
	private GridPos m_curPos = new GridPos();
	private GridPos m_tgtPos = new GridPos();
	
	/// <summary>
	/// Speed applied while throwing; eased toward m_speed and reset to zero when Throw ends.
	/// </summary>
	private float m_currentSpeed;
	public float m_speed = 1f;
	/// <summary>
	/// Counts down from m_throwTime; after it reaches zero the eye waits for a stop cell, and
	/// m_throwTimerMax, four seconds longer, forces WaitHit if none is reached.
	/// </summary>
	private float m_throwTimer;
	private float m_throwTimerMax;
	public float m_scaleTime;

	private float m_waitTimer;
	private float m_invincibleTimer;
	/// <summary>
	/// Phase accumulator for the pulsing scale in Throw and WaitHit.
	/// </summary>
	private float m_sizeAmount;

	/// <summary>
	/// Cells with y at or below this row are rejected by CheckValidTile, keeping the eye in rows
	/// with a larger index.
	/// </summary>
	private const int m_lastValidRowForEye = 72;
	private const float m_throwTime = 15;
	private const float m_waitTime = 6;
	private const float m_invincibleTime = 2;

	[HideInInspector]
	public ControlBossW8WeakPoint m_eye;

	
	/// <summary>
	/// Maps any column into 0..gridW-1, so a move across either edge comes out on the other side;
	/// with a width of 9, -1 becomes 8 and 9 becomes 0. C# % keeps the sign of x, hence the
	/// correction for negatives.
	/// </summary>
	public int WrapX(int x)
	{
		int wrapXSize = m_world.m_gridW;
		x = x % wrapXSize;
		if(x < 0)
			x += wrapXSize;
		return x;
	}

	/// <summary>
	/// Scans every column of rows 1 to gridH-2 of the AI layer for two marker values: the last cell
	/// found with the first value becomes the start cell, and every cell with the second is added
	/// as a stop cell. If no start marker exists, m_startPosition keeps its inspector value.
	/// </summary>
	void findPartPositions()
	{
		LevelData		level = g_AllLevels.GetSelLevel();
		LevelLayer		iaLayer = level.GetIALayer();
		LevelLayer		scLayer = level.GetSceneryLayer();

		m_stopPositions = new List<GridPos>();
		
		for(int h = 1; h < m_world.m_gridH-1; ++h)
		{
			for (int w = 0; w < m_world.m_gridW; ++w)
			{
				if (iaLayer.m_tiles[h, w] == 64)
				{
					m_startPosition = new GridPos(w, h);
				}
				if (iaLayer.m_tiles[h, w] == 70)
				{
					m_stopPositions.Add(new GridPos(w, h));
				}
			}	
		}
	}
	
	/// <summary>
	/// Returns the stop cell whose world position is nearest the eye and closer than minDistance;
	/// when none qualifies it returns false and nearest is (-1,-1). Throw calls it with 0.1 to test
	/// whether the eye is sitting on a stop cell.
	/// </summary>
	bool getNearestStopPos(float minDistance, out GridPos nearest)
	{
		float distance  = float.MaxValue;
		nearest = new GridPos(-1,-1);
		bool result		= false;
		foreach(GridPos v in m_stopPositions)
		{
			float d = Vector3.Distance(m_eye.transform.position, v.GridToVector3());
			if(d < minDistance && d < distance)
			{
				nearest = v;
				distance = d;
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Order-sensitive comparison with m_possibleDir; it holds up because GetPossibleDirections
	/// always lists directions in Left, Right, Up, Down order.
	/// </summary>
	bool AreSameDirections(List<EyeDir> test)
	{
		if(test.Count == m_possibleDir.Count)
		{
			for(int i = 0; i < test.Count; i++)
			{
				if(test[i] != m_possibleDir[i])
					return false;
			}
		}
		else
			return false;
		return true;
	}

	/// <summary>
	/// Membership test on the directions open at the last decision.
	/// </summary>
	bool TryDir(EyeDir t)
	{
		foreach(EyeDir d in m_possibleDir)
		{
			if(d == t)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A cell is walkable only past the row limit, when the world holds no tile there or only a
	/// bomb or temp tile, and when the entities layer at that cell, clamped into the array bounds,
	/// does not hold the excluded value.
	/// </summary>
	bool CheckValidTile(GridPos p)
	{
		if(p.y <= m_lastValidRowForEye)
			return false;

		LevelData		level = g_AllLevels.GetSelLevel();
		LevelLayer		entitiesLayer = level.GetEntitiesLayer();

		GridTile tile = m_world.GetTile(p);
		return  ((tile == null || tile is GridTileBomb || tile is GridTileTemp) 
		         && entitiesLayer.m_tiles[Mathf.Clamp(p.y,0,entitiesLayer.m_tiles.GetLength(0) - 1), Mathf.Clamp(p.x, 0, entitiesLayer.m_tiles.GetLength(1) - 1)] != 14
		         );
	}

	/// <summary>
	/// Lists the walkable neighbours in Left, Right, Up, Down order and never includes the reverse
	/// of m_dir. Up is y-1 and Down is y+1; x is wrapped, y is not.
	/// </summary>
	List<EyeDir> GetPossibleDirections()
	{
		List<EyeDir> p = new List<EyeDir>();
		for(int i = 0; i < (int)EyeDir.Max; i++)
		{
			switch(i)
			{
				case (int)EyeDir.Left:
				{
					if(m_dir != EyeDir.Right && CheckValidTile(new GridPos(WrapX(m_curPos.x -1), m_curPos.y)))
						p.Add(EyeDir.Left);
				} break;
				case (int)EyeDir.Right:
				{
					if(m_dir != EyeDir.Left && CheckValidTile(new GridPos(WrapX(m_curPos.x +1), m_curPos.y)))
						p.Add(EyeDir.Right);
				} break;
				case (int)EyeDir.Up:
				{
					if(m_dir != EyeDir.Down && CheckValidTile(new GridPos(WrapX(m_curPos.x ), m_curPos.y - 1)))
						p.Add(EyeDir.Up);
				} break;
				case (int)EyeDir.Down:
				{
					if(m_dir != EyeDir.Up &&  CheckValidTile(new GridPos(WrapX(m_curPos.x ), m_curPos.y + 1)))
						p.Add(EyeDir.Down);
				} break;
			}
		}
		return p;
	}

    /// <summary>
    /// Takes the eye from m_main, links it back to m_main, switches its fire off and puts it on the
    /// Boss layer; findPartPositions must run here before StartFight places the eye.
    /// </summary>
    public override void Start()
    {
		base.Start();

		findPartPositions();

		m_main.m_isVulnerable = true;

		m_eye = m_main.m_eye;
		m_eye.GetComponent<ControlBossW8WeakPoint>().m_main=m_main;
		m_eye.GetComponent<ControlBossW8WeakPoint>().SetFire(false);
		m_eye.gameObject.layer = LayerMask.NameToLayer("Boss");
    }

	/// <summary>
	/// Needs Start to have run, so that m_eye and m_startPosition are set; FixedUpdate then holds
	/// in Start until the intro animation ends.
	/// </summary>
	public void StartFight()
	{
		EnterPartState(PartState.Start);

		m_eye.transform.position = m_startPosition.GridToVector3();
		
		m_currentSpeed = m_speed;
	}

	/// <summary>
	/// Eases this object toward a point three units below the player, using dt as the lerp
	/// fraction, while keeping its own z.
	/// </summary>
	void FollowPlayer(float dt)
	{
		float z = transform.position.z;
		Vector3 offset = new Vector3(0,-3,0);
		if (m_world.m_playerInstance != null) {
			transform.position = Vector3.Lerp(transform.position, m_world.m_playerInstance.transform.position + offset, dt);
			transform.position = new Vector3(transform.position.x, transform.position.y, z);
		}
	}

	/// <summary>
	/// Throw starts the attack animation and the fire and makes the boss invulnerable; WaitHit
	/// makes it vulnerable; Hit removes one energy and, at zero, calls m_main.PartEnd and parks
	/// this part in Null, whose entry does nothing.
	/// </summary>
	void EnterPartState(PartState newState)
	{
		Console.Log("EnterPartState: "+newState.ToString());
		// Must come before the assignment below, because LeavePartState switches on
		// m_currentState, which still holds the old state here.
		LeavePartState(m_currentState);
		
		m_currentState = newState;

		switch (m_currentState) 
		{
			case PartState.Throw:
			{
				m_main.m_visual.animation.Play("Phase03_Attack");
				m_throwTimer = m_throwTime;
				m_throwTimerMax = m_throwTimer + 4;
				m_eye.GetComponent<ControlBossW8WeakPoint>().SetFire(true);
				m_main.m_isVulnerable = false;
			}break;
			case PartState.WaitHit:
			{
				m_main.m_visual.animation.Play("Phase03_OpenGuard");
				SoundMan.Play(m_main.m_sndTired, transform.position);
				m_waitTimer = 0;
				m_main.m_isVulnerable = true;
				m_main.m_eye.SetVunerableFX(true);
			}break;
			case PartState.Hit:
			{
				m_main.m_visual.animation.Play("Phase03_Hit");
				m_main.m_curEnergy --;
				m_main.m_isVulnerable = false;
				m_invincibleTimer = 0;
				if(m_main.m_curEnergy <= 0)
				{
					m_main.PartEnd();
					EnterPartState(PartState.Null);
				}
			}break;
		}
	}
	
	/// <summary>
	/// Leaving Throw stops the fire and zeroes m_currentSpeed, so each new Throw accelerates from
	/// rest; leaving WaitHit stops the vulnerable effects.
	/// </summary>
	void LeavePartState(PartState newState)
	{
		switch (m_currentState) 
		{
		case PartState.Throw:
		{
			m_currentSpeed = 0;
			m_eye.GetComponent<ControlBossW8WeakPoint>().SetFire(false);
		}break;
		case PartState.WaitHit:
		{
			m_main.m_eye.SetVunerableFX(false);
		}break;
		}
	}
	
	void FixedUpdate() 
	{
		float dt = Time.fixedDeltaTime;
		
		switch (m_currentState) 
		{
		case PartState.Start:
		{
			// Leaves Start only once the intro animation has stopped playing.
			if(!m_main.m_visual.animation.IsPlaying("Phase03_Intro"))
			EnterPartState(PartState.Throw);
			
		}break;
		case PartState.Throw:
		{
			m_throwTimer -= dt;
			m_throwTimerMax -= dt;
			FollowPlayer(dt);
			
			// Once the main timer runs out, WaitHit is entered as soon as the eye is within 0.1 of
			// a stop cell, or regardless of position once the four extra seconds of
			// m_throwTimerMax are also gone.
			if(m_throwTimer <= 0 )
			{
				GridPos nearest;
				if(getNearestStopPos(0.1f, out nearest) || m_throwTimerMax <= 0)
				{
					EnterPartState(PartState.WaitHit);
				}
			}

			// In the last m_speed seconds of the timer the eye slows by one unit per second down
			// to a floor of 1; before that it speeds up at the same rate until it reaches m_speed.
			if(m_throwTimer < m_speed)
			{
				m_currentSpeed -= dt;
				if(m_currentSpeed <= 1)
					m_currentSpeed = 1;
			}
			else if(m_currentSpeed < m_speed)
			{
				m_currentSpeed += dt;
				if(m_currentSpeed >= m_speed)
					m_currentSpeed = m_speed;
			}
			
			
			GridPos tgtIndex = new GridPos(WrapX(m_tgtPos.x), m_tgtPos.y);
			GridPos curIndex = new GridPos(WrapX(m_curPos.x), m_curPos.y);
			
			// World x of columns 0 and 8, used as the edges for the wrap-around distance tests.
			Vector3 leftLimit  = new GridPos(0, 1).GridToVector3();
			Vector3 rightLimit = new GridPos(8, 1).GridToVector3();
			
			m_sizeAmount += dt;
			
			// Pulse whose amplitude shrinks with the remaining time: at 15 s it is 0.15, so the
			// scale swings between 1.85 and 2.15.
			float s = 2.0f + Mathf.Sin(m_sizeAmount * 14) * (m_throwTimer * 0.01f);
			m_eye.transform.localScale = new Vector3(s,s,s);

			if(m_possibleDir != null)
			{
				// Directions are only decided again once the eye has reached its target cell on
				// both axes.
				if(curIndex.x == tgtIndex.x && curIndex.y == tgtIndex.y)
				{

					List<EyeDir> res = GetPossibleDirections();
					if(res.Count > 0)
					{
						// When the open directions match those of the last decision, m_dir is kept
						// unchanged; a new choice is made only where the set differs.
						if(!AreSameDirections(res))
						{
							m_possibleDir = res;

							EyeDir prevDir = m_dir;
							// Each candidate below is taken only while m_dir is still Max, so the
							// first match in order wins.
							m_dir = EyeDir.Max;

							// ai
							if(m_world.m_playerInstance)
							{
								// Edges widened by one unit for the player distance tests.
								leftLimit  = new GridPos(0, 1).GridToVector3();
								rightLimit = new GridPos(8, 1).GridToVector3();
								leftLimit.x-=1.0f;
								rightLimit.x+=1.0f;
								float playerX = m_world.m_playerInstance.transform.position.x;
								float playerY = m_world.m_playerInstance.transform.position.y;

								// Horizontal gap to the player, measured directly and through each
								// wrap edge; the smallest decides the route.
								float normDist			= Mathf.Abs(m_eye.transform.position.x -playerX);
								float normDistWrapRight	= Mathf.Abs(m_eye.transform.position.x - rightLimit.x + (leftLimit.x-playerX));
								float normDistWrapLeft	= Mathf.Abs(leftLimit.x - m_eye.transform.position.x + (playerX-rightLimit.x));
								float playerDistance;
								bool shouldContinueMoving = false;
								if(normDist < normDistWrapLeft && normDist < normDistWrapRight)
								{
									playerDistance = normDist;
								}
								else if(normDistWrapLeft < normDistWrapRight && normDistWrapLeft < normDist)
								{
									playerDistance = normDistWrapLeft;
									// When the shortest route crosses an edge and the previous
									// direction matches, the flag sends the choice to the
									// vertical-first branch below.
									if(prevDir == EyeDir.Right)
										shouldContinueMoving = true;
								}
								else
								{
									playerDistance = normDistWrapRight;
									if(prevDir == EyeDir.Left)
										shouldContinueMoving = true;
								}

								// Horizontal moves are tried first when the horizontal gap exceeds
								// the vertical gap and the flag is not set; otherwise vertical
								// moves are tried first. For example, a gap of 3 across and 1
								// vertically tries Left or Right before Up or Down.
								if(shouldContinueMoving == false && playerDistance > Mathf.Abs(m_eye.transform.position.y - playerY))
								{
									// test axis X
									if(playerDistance == normDist)
									{
										if(Mathf.Round(m_eye.transform.position.x) < Mathf.Round(playerX)) {
											if(TryDir(EyeDir.Right) && m_dir == EyeDir.Max)
											{
												m_dir = EyeDir.Right;
											}
										}
										if(Mathf.Round(m_eye.transform.position.x) > Mathf.Round(playerX)) {
											if(TryDir(EyeDir.Left) && m_dir == EyeDir.Max)
											{
												m_dir = EyeDir.Left;
											}
										}
									}
									else if(playerDistance == normDistWrapLeft)
									{
										if(TryDir(EyeDir.Left) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Left;
										}
										if(TryDir(EyeDir.Right) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Right;
										}
									}
									else
									{
										if(TryDir(EyeDir.Right) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Right;
										}
										if(TryDir(EyeDir.Left) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Left;
										}
									}

									if(Mathf.Round(m_eye.transform.position.y) < Mathf.Round(playerY)) {
										if(TryDir(EyeDir.Up) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Up;
										}
									}

									if(Mathf.Round(m_eye.transform.position.y) > Mathf.Round(playerY)) {
										if(TryDir(EyeDir.Down) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Down;
										}
									}
								}
								else
								{
									// Y first
									if(Mathf.Round(m_eye.transform.position.y) < Mathf.Round(playerY)) {
										if(TryDir(EyeDir.Up) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Up;
										}
									}
									
									if(Mathf.Round(m_eye.transform.position.y) > Mathf.Round(playerY)) {
										if(TryDir(EyeDir.Down) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Down;
										}
									}

									if(Mathf.Round(m_eye.transform.position.x) < Mathf.Round(playerX)) {
										if(TryDir(EyeDir.Right) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Right;
										}
									}
									if(Mathf.Round(m_eye.transform.position.x) > Mathf.Round(playerX)) {
										if(TryDir(EyeDir.Left) && m_dir == EyeDir.Max)
										{
											m_dir = EyeDir.Left;
										}
									}
								}
							}

							// Falls back to a random open direction when no preferred one is open
							// or there is no player.
							if(m_dir == EyeDir.Max)
							{
								m_dir = m_possibleDir[Random.Range(0, m_possibleDir.Count)];
							}
						}
					}
					else
					{
						// With no open direction, m_dir is kept and the target is still set one
						// step that way.
						Console.LogWarning("Boss04 without moves!");
					}

					// The new target is one cell from the current cell along m_dir; its x may
					// leave the grid range here and is wrapped when used.
					m_tgtPos = new GridPos(m_curPos.x, m_curPos.y);
					switch(m_dir)
					{
					case EyeDir.Left:
					{
						m_tgtPos.x --;
					}break;
					case EyeDir.Right:
					{
						m_tgtPos.x ++;
					}break;
					case EyeDir.Up:
					{
						m_tgtPos.y --;
					}break;
					case EyeDir.Down:
					{
						m_tgtPos.y ++;
					}break;
					}
				}
			}
			else
			{
				m_possibleDir = GetPossibleDirections();
				m_dir = EyeDir.Up;
				m_curPos = new GridPos(m_eye.transform.position);
				m_tgtPos = new GridPos(m_curPos.x, m_curPos.y-1);
			}
			
			// World position of the target cell, used for both axes of the move.
			Vector3 newPos = new GridPos(WrapX(m_tgtPos.x), m_tgtPos.y).GridToVector3();
		
			// test Distances
			float normalDistance			= Mathf.Abs(m_eye.transform.position.x - newPos.x);
			float normalDistanceWrapRight	= Mathf.Abs(m_eye.transform.position.x - rightLimit.x + (leftLimit.x-newPos.x));
			float normalDistanceWrapLeft	= Mathf.Abs(leftLimit.x - m_eye.transform.position.x + (newPos.x-rightLimit.x));
			float distance;

			// Horizontal route: direct or across one of the wrap edges, whichever is shortest;
			// ties fall to the last branch.
			if(normalDistance < normalDistanceWrapLeft && normalDistance < normalDistanceWrapRight)
			{
				distance = normalDistance;
			}
			else if(normalDistanceWrapLeft < normalDistanceWrapRight && normalDistanceWrapLeft < normalDistance)
			{
				distance = normalDistanceWrapLeft;
			}
			else
			{
				distance = normalDistanceWrapRight;
			}
			// Both axes use the same step; on arrival each axis snaps to the target, resets z to 0
			// and records that coordinate in m_curPos.
			float step = dt * m_currentSpeed;
			if(distance == normalDistance)
			{
				if(m_eye.transform.position.x < newPos.x)
				{
					m_eye.transform.position = new Vector3(m_eye.transform.position.x + step,
					                                       m_eye.transform.position.y,
					                                       m_eye.transform.position.z);
					if(m_eye.transform.position.x >= newPos.x)
					{
						m_eye.transform.position = new Vector3(newPos.x,
						                                       m_eye.transform.position.y,
						                                       0);
						m_curPos.x = m_tgtPos.x;
					}
				}
				else if(m_eye.transform.position.x > newPos.x)
				{
					m_eye.transform.position = new Vector3(m_eye.transform.position.x - step,
					                                       m_eye.transform.position.y,
					                                       m_eye.transform.position.z);
					if(m_eye.transform.position.x <= newPos.x)
					{
						m_eye.transform.position = new Vector3(newPos.x,
						                                       m_eye.transform.position.y,
						                                       0);
						m_curPos.x = m_tgtPos.x;
					}
				}
			}
			else if(distance == normalDistanceWrapLeft)
			{
				// Across the left edge the eye keeps moving left and relies on the teleport below
				// to reappear on the right.
				m_eye.transform.position = new Vector3(m_eye.transform.position.x - step,
				                                       m_eye.transform.position.y,
				                                       m_eye.transform.position.z);
				if(m_eye.transform.position.x >= newPos.x)
				{
					m_eye.transform.position = new Vector3(newPos.x,
					                                       m_eye.transform.position.y,
					                                       0);
					m_curPos.x = m_tgtPos.x;
				}
			}
			else
			{
				m_eye.transform.position = new Vector3(m_eye.transform.position.x + step,
				                                       m_eye.transform.position.y,
				                                       m_eye.transform.position.z);
				if(m_eye.transform.position.x <= newPos.x)
				{
					m_eye.transform.position = new Vector3(newPos.x,
					                                       m_eye.transform.position.y,
					                                       0);
					m_curPos.x = m_tgtPos.x;
				}
			}

			if(m_eye.transform.position.y < newPos.y)
			{
				m_eye.transform.position = new Vector3(m_eye.transform.position.x,
				                                       m_eye.transform.position.y + step,
				                                       m_eye.transform.position.z);
				if(m_eye.transform.position.y >= newPos.y)
				{
					m_eye.transform.position = new Vector3(m_eye.transform.position.x,
					                                       newPos.y,
					                                       0);
					m_curPos.y = m_tgtPos.y;
				}
			}
			else if(m_eye.transform.position.y > newPos.y)
			{
				m_eye.transform.position = new Vector3(m_eye.transform.position.x,
				                                       m_eye.transform.position.y - step,
				                                       m_eye.transform.position.z);
				if(m_eye.transform.position.y <= newPos.y)
				{
					m_eye.transform.position = new Vector3(m_eye.transform.position.x,
					                                       newPos.y,
					                                       0);
					m_curPos.y = m_tgtPos.y;
				}
			}


			// Moves the eye by 8 units once it is more than 4 units from the origin on either
			// side, which completes the wrap-around movement.
			if(m_eye.transform.position.x < (-3.0f - 1.0f) )
			{
				m_eye.transform.position += new Vector3(8.0f, 0, 0);
			}
			else if(m_eye.transform.position.x > (3.0f+ 1.0f) )
			{
				m_eye.transform.position -= new Vector3(8.0f, 0, 0);
			}

		}break;
		
		case PartState.WaitHit:
		{
			// After six seconds without a hit, the guard closes and the chase restarts.
			m_waitTimer += dt;
			if(m_waitTimer >= m_waitTime)
			{
				EnterPartState(PartState.Throw);
				m_main.m_visual.animation.Play("Phase03_CloseGuard");
			}

			// Checks colliders within 0.85 of the eye on the given layer mask for an airborne
			// player more than half a unit above its centre; such a player is pushed upward and
			// Die registers the hit.
			Collider[] cols		= Physics.OverlapSphere(m_eye.transform.position, 0.85f, 1280);
			for(int i = 0; i < cols.Length; i++)
			{
				ControlPlayer pl = cols[i].gameObject.GetComponent<ControlPlayer>();
				if(pl != null && !pl.m_onGround)
				{
					if(pl.transform.position.y > m_eye.transform.position.y + 0.5f )
					{
						pl.rigidbody.AddRelativeForce(new Vector3(0,2500,0));
						Die(DieMode.SmashCharacter);
					}
				}
			}
			
			m_sizeAmount += dt;
			
			// Slower pulse than in Throw, with the scale between 1.75 and 2.25.
			float s = 2.0f + Mathf.Sin(m_sizeAmount * 3) * 0.25f;
			m_eye.transform.localScale = new Vector3(s,s,s);

		}break;

		case PartState.Hit:
		{
			m_invincibleTimer += dt;
			// Blinks both eye and body: (int)(t*16) changes parity every 1/16 s, so at t = 0.07 it
			// is 1 and both are hidden.
			m_eye.SetVisible(((int)(m_invincibleTimer * 16f) & 0x1) == 0);
			m_main.SetVisible(((int)(m_invincibleTimer * 16f) & 0x1) == 0);

			// m_sizeAmount does not advance in this state, so the scale stays fixed during the
			// blink.
			float s = 1.9f + Mathf.Sin(m_sizeAmount * 1) * 0.15f;
			m_eye.transform.localScale = new Vector3(s,s,s);
			// After two seconds the chase resumes, with the fire back on and the boss
			// invulnerable.
			if(m_invincibleTimer >= m_invincibleTime)
			{
				EnterPartState(PartState.Throw);
			}
		}break;
		}
	}
	
	void LateUpdate() 
	{
		float dt = Time.deltaTime;
		m_scaleTime += dt;
		
		
		if(m_currentState == PartState.Throw)
		{
			// Turns the eye toward its direction of travel between cells; the length test skips a
			// zero vector, which LookRotation cannot use.
			Vector3 lkat = m_tgtPos.GridToVector3() - m_curPos.GridToVector3();
			const float rotSpeed = 4.0f;
			if(lkat.magnitude > 0.001f)
				m_eye.transform.localRotation = g_Misc.InterpolQuaternionWithTime(m_eye.transform.localRotation, Quaternion.LookRotation(lkat), rotSpeed);
		}
	}
	
	/// <summary>
	/// Whatever the mode, each call enters Hit, which is where energy is removed; returns 1.
	/// </summary>
	public override int Die(DieMode mode)
	{
		Console.Log("Part3 DIE");

		EnterPartState(PartState.Hit);
		m_main.m_particleHit.Play();
		return 1;
	}

	/// <summary>
	/// The eye object is destroyed along with this part.
	/// </summary>
	void OnDestroy()
	{
		if(m_eye != null)
		{
			Destroy(m_eye.gameObject);
			m_eye = null;
		}
	}
}
