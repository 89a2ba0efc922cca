/*
 * A physics-driven platform shuttles along one axis, reverses when the grid cell ahead is blocked,
 * and can carry one player. Start reads the level's IA layer at the platform's cell to choose axis
 * and direction, then freezes the other axis. FixedUpdate wraps x, counts down timers, and pushes
 * the body while m_stopMoveTimer has run out. It then caps speed and, only once a snapped player's
 * snap has finished, handles that player's input, tile breaking and leaving. OnTriggerEnter_Plat
 * attaches the rider; ReleaseFromObject plus DisablePlat detach it, and m_ignoreTriggerTimer
 * blocks an immediate re-attach.
 */
using System;
using UnityEngine;

public class ControlPlat : ControlBase {
	
	const float m_snapDeltaY = 0.1f;

	ControlPlayer m_ctrlPlayer;
	public Transform m_platLandFX;
	public Transform m_platDestroyFX;
	public AudioClip m_sndStep;
	public AudioClip m_sndLeave;
	public AudioClip m_sndOpen;
	public ParticleSystem[] m_visual;
	public Animation m_animCogs;
	public Animation m_animBody;
	public Animation m_animBase;

	float m_ignoreTriggerTimer;
	float m_ignoreJumpOutTimer;
	float m_stopMoveTimer;

	int m_dir;
	PlatformAxis m_axis;

	public float m_forcePlayerOn = 100;
	public float m_forceAlone = 50;
	public float m_maxVel = 4;	

	void Start() {
		base.Start();
		
		//
		// Set direction
		//
		
		if (m_world.m_grid != null && g_AllLevels.GetSelLevel() != null) {
			GridPos iaGridPos = new GridPos(transform.position);
			
			LevelLayer iaLayer = g_AllLevels.GetSelLevel().GetIALayer();
			// Indices are clamped, so a platform outside the layer reads the nearest edge tile;
			// the tiles array is indexed [y, x].
			int iaType = iaLayer != null ? iaLayer.m_tiles[Mathf.Clamp(iaGridPos.y, 0, iaLayer.m_tiles.GetLength(0) - 1), Mathf.Clamp(iaGridPos.x, 0, iaLayer.m_tiles.GetLength(1) - 1)] : 0;
			switch (iaType) {
			case 47: 
				m_dir = 1;
				m_axis = PlatformAxis.Horiz;
				break;
			
			case 48: 
				m_dir = -1;
				m_axis = PlatformAxis.Horiz;
				break;
				
			case 55: 
				m_dir = 1;
				m_axis = PlatformAxis.Vert;
				break;
			
			case 56: 
				m_dir = -1;
				m_axis = PlatformAxis.Vert;
				break;
			}
		}
		
		// With no matching IA tile, m_dir is still 0 here, and m_axis keeps the enum's default
		// value.
		if (m_dir == 0) {
			m_dir = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
		}

		//
		// Freeze depending on type
		//

		if (m_axis == PlatformAxis.Horiz) {
			// Freezing the cross axis keeps the forces in FixedUpdate from drifting the body off
			// its track.
			rigidbody.constraints = rigidbody.constraints | RigidbodyConstraints.FreezePositionY;
		} else {
			rigidbody.constraints = rigidbody.constraints | RigidbodyConstraints.FreezePositionX;
		}
	}
	
	/// <summary>
	/// Restarts the looping particles at normal speed and zeroes the timers, so the platform moves
	/// and accepts a rider on the next physics step.
	/// </summary>
	public void EnablePlat() {
		enabled = true;

		foreach (var visual in m_visual) {
			visual.Stop();
			visual.loop = true;
			visual.playbackSpeed = 1;
			visual.Play();
		}

		m_ignoreTriggerTimer = 0;
		m_stopMoveTimer = 0;
		
		m_ctrlPlayer = null;
	}
	
	/// <summary>
	/// With forever, particles stop looping and play at 20x so they run out fast, and disabling the
	/// component stops FixedUpdate; with false the platform keeps moving.
	/// </summary>
	void DisablePlat(bool forever) {
		m_ctrlPlayer = null;

		if (forever) {
			foreach (var visual in m_visual) {
				visual.loop = false;
				visual.playbackSpeed = 20;
			}
		}

		CreatePlatDestroyFX();
		
		if (m_sndOpen) {
			SoundMan.Play(m_sndOpen, transform.position);
		}

		if (forever) {
			enabled = false;
		}
	}			
	
	void OnTriggerEnter_Plat(Collider other) {
		if (m_ignoreTriggerTimer > 0) {
			return;
		}

		if (m_ctrlPlayer != null) {
			return;
		}

		ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer>();
		if (ctrlPlayer != null) {
			// A player already attached to another object, or flying upward faster than 0.5, is
			// not captured.
			if (ctrlPlayer.IsSnappedToObject()) {
				return;
			}
			
			if (ctrlPlayer.m_isFlying && ctrlPlayer.rigidbody.velocity.y > 0.5f) {
				return;
			}
			
			m_ctrlPlayer = ctrlPlayer;
			m_ctrlPlayer.SnapToObject(transform, new Vector3(0, m_snapDeltaY, 0), 10);
			m_ignoreJumpOutTimer = 0;
						
			CreatePlatLandFX();
			
			if (m_sndStep != null) {
				SoundMan.Play(m_sndStep, transform.position);
			}
		}
	}

	void OnTriggerExit_Plat(Collider other) {
	}	
	
	/// <summary>
	/// Clearing the rider lets the next trigger entry attach a new player.
	/// </summary>
	void PlayerReleased(ControlPlayer ctrlPlayer) {
		m_ctrlPlayer = null;
	}
	
	void CreatePlatLandFX() {
		if (m_world.m_landFX != null) {
			Transform landFX = (Transform) Instantiate(m_world.m_landFX, transform.position + new Vector3(0, -0.5f, 0), m_world.m_landFX.transform.rotation);
			Destroy(landFX.gameObject, 3);
		}
	}	
	
	void CreatePlatDestroyFX() {
		if (m_world.m_landFX != null) {
			Transform landFX = (Transform) Instantiate(m_world.m_landFX, transform.position + new Vector3(0, -0.5f, 0), m_world.m_landFX.transform.rotation);
			Destroy(landFX.gameObject, 3);
		}
	}

	void FixedUpdate() {
        // Wrap around horizontally
        if (transform.position.x < -4f)
        {
            // Positions leave the range [-4, 4] by wrapping 8 units, e.g. x = 4.2 becomes -3.8.
            transform.position = transform.position + new Vector3(8f, 0, 0);
        }
        else if (transform.position.x > 4f)
        {
            transform.position = transform.position - new Vector3(8f, 0, 0);
        }

		//
		// Update timers
		//
		
		float deltaTime = Time.fixedDeltaTime;
		
		m_ignoreTriggerTimer -= deltaTime;
		m_stopMoveTimer -= deltaTime;
		m_ignoreJumpOutTimer -= deltaTime;
		
		//
		// Force
		//
		
		if (m_stopMoveTimer <= 0) {
			// Closing
			if (m_animBody && !m_animBody.IsPlaying("Closing")) {
				m_animBody.Play("Closing");
			}
			
			// See if we should change direction
			bool shouldTurn = false;

			// The probe sits 0.501 units ahead along the axis, just over half a unit, so it
			// samples the neighbouring cell.
			GridPos testPos = new GridPos(transform.position + (m_axis == PlatformAxis.Horiz ? new Vector3(m_dir * 0.501f, 0, 0) : new Vector3(0, m_dir * 0.501f, 0)));
			GridTile testTile = m_world.GetTile(testPos);
			
			if (testTile != null && testTile is GridTileIce) {
				// Ice ahead is exploded and then treated as empty, so the platform runs through it
				// instead of turning.
				testTile.DoExplode();
				testTile = null;
			}
			
			// Any other non-temporary tile blocks the way; an empty or temporary cell turns the
			// platform only if its IA value is 80.
			if (testTile != null && !(testTile is GridTileTemp)) {
				shouldTurn = true;
			} else {
				LevelLayer iaLayer = g_AllLevels.GetSelLevel().GetIALayer();
				int iaType = iaLayer != null ? iaLayer.m_tiles[Mathf.Clamp(testPos.y, 0, iaLayer.m_tiles.GetLength(0) - 1), Mathf.Clamp(testPos.x, 0, iaLayer.m_tiles.GetLength(1) - 1)] : 0;
				if (iaType == 80) {
					shouldTurn = true;
				}
			}
			
			// Turn around
			if (shouldTurn) {
				m_dir = -m_dir;
				m_stopMoveTimer = 0.5f;
				// Zeroing velocity stops the old motion at once, and the 0.5 s pause starts.
				rigidbody.velocity = Vector3.zero;
			}
			
			// Force!
			if (m_axis == PlatformAxis.Horiz) {
				rigidbody.AddForce(m_dir * m_forceAlone, 0, 0);
			} else {
				rigidbody.AddForce(0, m_dir * m_forceAlone, 0);
			}
		} else {
			// Opening
			if (m_animBody && !m_animBody.IsPlaying("Opening")) {
				m_animBody.Play("Opening");
			}				
		}
		
		//
		// Velocity limiter
		//
		
		float vel = 0;
		
		if (m_axis == PlatformAxis.Horiz) {
			vel = Mathf.Abs(rigidbody.velocity.x);
			// E.g. m_maxVel 4 and velocity.x -6.2 give -4, with vel set to 4 for the cog speed.
			if (vel > m_maxVel) {
				if (rigidbody.velocity.x > 0) {
					rigidbody.velocity = new Vector3(m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
				} else {
					rigidbody.velocity = new Vector3(-m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
				}
				vel = m_maxVel;
			}
		} else {
			vel = Mathf.Abs(rigidbody.velocity.y);
			if (vel > m_maxVel) {
				if (rigidbody.velocity.y > 0) {
					rigidbody.velocity = new Vector3(rigidbody.velocity.x, m_maxVel, rigidbody.velocity.z);
				} else {
					rigidbody.velocity = new Vector3(rigidbody.velocity.x, -m_maxVel, rigidbody.velocity.z);
				}
				vel = m_maxVel;
			}
		}
		
		//
		// Update visual
		//

		if (m_animCogs) {
			foreach (AnimationState state in m_animCogs.animation) {
				// Cog speed follows the fraction of top speed, signed by direction: vel 2, max 4,
				// dir -1 gives -0.5.
				state.speed = (vel / m_maxVel) * m_dir;
			}
		}
		
		//
		// No player? Finish
		//

		if (m_ctrlPlayer == null) {
			return;
		}

		if (!m_ctrlPlayer.m_snapFinished) {
			return;
		}

		//
		// Set player dir
		//
		
		int playerLastDir = m_ctrlPlayer.m_dir;
		bool dirSet = false;
		// Left is checked last, so it wins when both are held; dirSet records that a direction was
		// applied this step.
		if (m_ctrlPlayer.m_currRight && !m_ctrlPlayer.m_blockRight) {
			m_ctrlPlayer.m_dir = 1;
			dirSet = true;
		}
		if (m_ctrlPlayer.m_currLeft && !m_ctrlPlayer.m_blockLeft) {
			m_ctrlPlayer.m_dir = -1;
			dirSet = true;
		}
		
		//
		// Destroy tiles
		//
		
		if (m_stopMoveTimer > 0) {
			Transform blockTransform = null;
			TilePush pushDir = TilePush.None;
			
			if (m_ctrlPlayer.m_currRight) {
				Vector3 pushVec = new Vector3(1, 0, 0);
				RaycastHit hit;
				if (Physics.Raycast(m_ctrlPlayer.transform.position, pushVec, out hit, 0.501f, 6291713)) {
					blockTransform = hit.transform;
					pushDir = TilePush.Right;
				}
			}		
			if (m_ctrlPlayer.m_currLeft) {
				Vector3 pushVec = new Vector3(-1, 0, 0);
				RaycastHit hit;
				// When both keys are held, a hit on the left replaces any hit on the right.
				if (Physics.Raycast(m_ctrlPlayer.transform.position, pushVec, out hit, 0.501f, 6291713)) {
					blockTransform = hit.transform;
					pushDir = TilePush.Left;
				}
			}			
			
			if (blockTransform != null) {
				GridTile tile = m_world.FindTile(blockTransform);
				if (tile != null) {
					bool tryDig = false;
					
					// Without a running super timer, or on a tile that cannot die, pushing is
					// tried first and digging is the fallback; otherwise the tile is exploded
					// outright.
					if (m_ctrlPlayer.m_isSuperTimer < 0 || !tile.CanDie()) {
						if (pushDir != TilePush.None && tile.CanPush()) {
							TilePushResult pushResult = tile.DoPush(pushDir, true);
							if (pushResult == TilePushResult.Ok) {
								if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
									m_ctrlPlayer.m_visual.animation.Play("DigSide");
								}
							} else if (pushResult == TilePushResult.TryDig) {
								tryDig = true;
							}
						} else if (tile.CanDig()) {
							tryDig = true;
						}
					} else {
						tile.DoExplode();
						if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
							if (pushDir == TilePush.None) {
								m_ctrlPlayer.m_visual.animation.Play("DigDown");
							} else {
								m_ctrlPlayer.m_visual.animation.Play("DigSide");
							}
						}
					}
					
					if (tryDig && tile.DoDig()) {
						if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
							if (pushDir == TilePush.None) {
								m_ctrlPlayer.m_visual.animation.Play("DigDown");
							} else {
								m_ctrlPlayer.m_visual.animation.Play("DigSide");
							}
						}
					}			
				}
			}			
		}		

		//
		// Possibly release from plat
		//

		if (dirSet && m_ignoreJumpOutTimer <= 0 && m_stopMoveTimer > 0) {
			// Leaving sideways needs the rider turned almost fully (|m_rot| above 0.95) and facing
			// the same way as before this step's input.
			bool allowLeave = Mathf.Abs(m_ctrlPlayer.m_rot) > 0.95f && m_ctrlPlayer.m_dir == playerLastDir;
			
			if (allowLeave) {
				// Only release if wall, else slight delay
				Vector3 side = new Vector3(m_ctrlPlayer.m_dir, 0, 0);
				RaycastHit hit;
				bool rayHit = Physics.Raycast(gameObject.transform.position, side, out hit, 0.5f + 0.05f, 6291457);
				if (!rayHit) {
					// With the default m_forcePlayerOn of 100, the player is thrown with (500 *
					// dir, 500).
					m_ctrlPlayer.ReleaseFromObject(new Vector3(m_forcePlayerOn * m_ctrlPlayer.m_dir * 5, m_forcePlayerOn * 5, 0));
					CreatePlatLandFX();
					if (m_sndLeave) {
						SoundMan.Play(m_sndLeave, transform.position);
					}
					return;
				}
			}
		}
		
		//
		// Press action (leave plat)
		//
				
		if (m_ctrlPlayer.m_currDig && !m_ctrlPlayer.m_prevDig) {
			// The half-second trigger block keeps the jumping player from being captured again at
			// once.
			m_ignoreTriggerTimer = 0.5f;
			m_ctrlPlayer.ReleaseFromObject(new Vector3(0, m_forcePlayerOn * 5, 0));
			DisablePlat(false);
			
			// Play animation
			if (m_animBase) {
				m_animBase.Play();
			}
			return;
		}
		
		// Unlike the dig press, this check reads the held state, and it needs the Wings gadget.
		if (g_Globals.m_gadget == Gadget.Wings && m_ctrlPlayer.m_currAction) {
			m_ignoreTriggerTimer = 0.5f;
			m_ctrlPlayer.ReleaseFromObject(new Vector3(0, m_forcePlayerOn * 5, 0));
			DisablePlat(false);
		}
	}
}
