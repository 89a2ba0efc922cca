using UnityEngine;

/// <summary>
/// Patrols left and right alone, turning at tiles. A falling player lands on it, steers it, and can
/// hop off or break it.
/// </summary>
public class ControlCloud : ControlBase
{
	const float m_snapDeltaY = 0.85f;
	
	ControlPlayer m_ctrlPlayer;
	public Transform m_cloudLandFX;
	public Transform m_cloudDestroyFX;
	public AudioClip m_sndStep;
	public AudioClip m_sndLeave;
	public AudioClip m_sndDestroy;

	public ParticleSystem[] m_visual;
	float m_ignoreTriggerTimer = 0f;
	float m_stopMoveTimer = 0f;
	int m_dir;

	public float m_forcePlayerOn = 100f; // allow correction
	public float m_forceAlone = 50f; // moving by itself
	public float m_maxVel = 4f; // default max velocity
	
	// Remember to respawn position
	public Vector3 m_originalPos;
	public int m_originalDir;
	int m_wrapDir = 0;

	/// <summary>
	/// A null dir picks -1 or 1 at random. The direction and position are kept so Respawn can
	/// restore them.
	/// </summary>
	public void InitCloud (int? dir)
	{
		if (dir == null)
			m_dir = Random.Range (0,2) == 0? -1 : 1;
		else
			m_dir = (int) dir;
		
		m_originalPos = transform.position;
		m_originalDir = m_dir;
	}
	
	void Start ()
	{
		base.Start ();
	}
	
	public void Respawn()
	{
		// Only position and direction are restored; EnableCloud resets the timers, rider and
		// enabled state.
		transform.position = m_originalPos;
		m_dir = m_originalDir;
	}

	public void EnableCloud ()
	{
		enabled = true;
		foreach (ParticleSystem pSys in m_visual) {
			pSys.Stop ();
			pSys.loop = true;
			pSys.playbackSpeed = 1;
			pSys.Play ();
		}
		m_ignoreTriggerTimer = 0f;
		m_stopMoveTimer = 0f;
		m_ctrlPlayer = null;
	}

	public void DestroyCloud ()
	{
		// Set before release so the player is not re-snapped for 0.5 s and the cloud holds still
		// for 2 s.
		m_ignoreTriggerTimer = 0.5f;
		m_stopMoveTimer = 2f;
		if (m_ctrlPlayer != null) {
			m_ctrlPlayer.m_prevCloud = true;
			m_ctrlPlayer.ReleaseFromObject (new Vector3 (0, m_forcePlayerOn * 5, 0));
		}
		DisableCloud (true);
	}

	/// <summary>
	/// With forever false the cloud only drops its rider and plays the break effect. With true the
	/// particles stop looping, finish at 20x speed, and updates stop.
	/// </summary>
	void DisableCloud (bool forever)
	{
		m_ctrlPlayer = null;
		if (forever) {
			foreach (ParticleSystem pSys in m_visual) {
				pSys.loop = false;
				pSys.playbackSpeed = 20;
			}
		}
		CreateCloudDestroyFX ();
		if (m_sndDestroy) {
			SoundMan.Play (m_sndDestroy, transform.position);
		}
		if (forever)
			enabled = false;
	}

	void TryCloudSnapping (Collider other)
	{
		// do not snap cloud again if player just escaped 
		if (m_ignoreTriggerTimer <= 0 && m_ctrlPlayer == null) {
			ControlPlayer ctrlPlayer = other.GetComponent<ControlPlayer> ();
			if (ctrlPlayer != null && !ctrlPlayer.IsSnappedToObject ()) {
				// do not snap cloud if player on ground and close to it
				if (ctrlPlayer.transform.position.y > transform.position.y - 0.45f && !ctrlPlayer.m_prevCloud) {
					// only snap if player is falling
					if (ctrlPlayer.rigidbody.velocity.y < 0) {
						m_ctrlPlayer = ctrlPlayer;
						m_ctrlPlayer.SnapToObject (transform, new Vector3 (0, m_snapDeltaY, 0), 30f);
						CreateCloudLandFX ();
						if (m_sndStep) {
							SoundMan.Play (m_sndStep, transform.position);
						}
					}
				}
			}
		}
	}

	void OnTriggerEnter_Cloud (Collider other)
	{
		TryCloudSnapping (other);
	}
	
	/// <summary>
	/// Stay also snaps, so a player who enters while rising is caught once they start falling.
	/// </summary>
	void OnTriggerStay_Cloud (Collider other)
	{
		TryCloudSnapping (other);
	}

	void OnTriggerExit_Cloud (Collider other)
	{
		// ignore for now
	}

	void PlayerReleased (ControlPlayer ctrlPlayer)
	{
		m_ctrlPlayer = null;
	}

	void CreateCloudLandFX ()
	{
		if (m_cloudLandFX) {
			Transform fxInstance = (Transform)Instantiate (m_cloudLandFX, transform.position, m_cloudLandFX.transform.rotation);
			Destroy (fxInstance.gameObject, 3);
		}
	}

	void CreateCloudDestroyFX ()
	{
		if (m_cloudDestroyFX) {
			Transform fxInstance = (Transform)Instantiate (m_cloudDestroyFX, transform.position, m_cloudDestroyFX.transform.rotation);
			Destroy (fxInstance.gameObject, 3);
		}
	}
	
	void FixedUpdate ()
	{
		// Playfield spans x -4 to 4. For example x = -4.02 becomes 3.98, and m_wrapDir stays -1
		// until x drops below 3, so a ridden cloud keeps being pushed away from the edge it
		// reappeared at.
		if (transform.position.x <= -4f) // wrapping left
		{
			transform.position += new Vector3 (8f, 0, 0);
			m_wrapDir = -1;
		} 
		else if (transform.position.x >= 4f) 
		{ // wrapping right
			transform.position -= new Vector3 (8f, 0, 0);
			m_wrapDir = 1;
		}
		if (m_wrapDir == 1) { // disable wrapping (or it will loop!) a little outside rangeLeft
			if (transform.position.x > -3f)
				m_wrapDir = 0;
		}
		if (m_wrapDir == -1) { // disable wrapping (or it will loop!) a little outside rangeRight
			if (transform.position.x < 3f)
				m_wrapDir = 0;
		}
		
		// Timers keep decreasing below zero; checks only test <= 0.
		m_ignoreTriggerTimer -= Time.fixedDeltaTime;
		m_stopMoveTimer -= Time.fixedDeltaTime;

		// no player on it, is there a tile on it's way?
		if (m_ctrlPlayer == null) {
			if (m_dir != 0) {
				bool checkForward = false;
				
				// visual detection
				GridPos gridForward = new GridPos (transform.position + new Vector3 (m_dir * 0.501f, 0, 0));
				GridTile tile = m_world.GetTile (gridForward);
				if (tile != null && !(tile is GridTileTemp) && !(tile is GridTileIce)) {
					checkForward = true;
				}
				
				// if not, real detection
				RaycastHit hit;
				// Colliders that are not grid tiles are caught by this ray.
				if (checkForward == false && 
					Physics.Raycast (gameObject.transform.position, new Vector3 (1 * m_dir, 0, 0), out hit, 0.501f, 65536)) {
					checkForward = true;
				}
				
				if (checkForward) {
					m_dir = -m_dir;
					m_stopMoveTimer = 0.5f; // give a break to avoid sliding bug
				}
				if (m_stopMoveTimer <= 0) {
					rigidbody.AddForce (m_dir * m_forceAlone, 0, 0);
				}
			}
			return;
		}

		// Steering waits until the landing snap has finished.
		if (!m_ctrlPlayer.m_snapFinished)
			return;

		// Bobs the rider 0.05 above and below 0.85, with one cycle per second.
		m_ctrlPlayer.m_snapObjectOffset = new Vector3 (0, m_snapDeltaY + 0.05f * Mathf.Sin (Time.fixedTime * Mathf.PI * 2), 0);

		int lastPlayerDir = m_ctrlPlayer.m_dir;
	
		// pushing on each other is necessary, because forces on A and B together affect MORE than A or B apart
		// this was mainly visible on the corrector method, and it produces unpleasant effects anyway
		if (m_ctrlPlayer.m_currRight) {
			rigidbody.AddForce (m_forcePlayerOn, 0, 0);
		}
		if (m_ctrlPlayer.m_currLeft) {
			rigidbody.AddForce (-m_forcePlayerOn, 0, 0);
		}

		bool applyCorrection = false;

		// real movement:
		if (m_ctrlPlayer.m_currRight || m_wrapDir == 1) {
			if (!m_ctrlPlayer.m_blockRight) {
				rigidbody.AddForce (m_ctrlPlayer.m_rot * m_forcePlayerOn, 0, 0);
				m_ctrlPlayer.m_dir = 1;
				applyCorrection = true;
			}
		}
		if (m_ctrlPlayer.m_currLeft || m_wrapDir == -1) {
			if (!m_ctrlPlayer.m_blockLeft) {
				rigidbody.AddForce (m_ctrlPlayer.m_rot * m_forcePlayerOn, 0, 0);
				m_ctrlPlayer.m_dir = -1;
				applyCorrection = true;
			}
		}

		// auto-correcting the player position when pushing to a side (RIGID CLOUD)
		if (!applyCorrection) {
			float offsetCorr = 0;
			
			// check if last pressed key was right, and it is nearest than the others
			if (m_ctrlPlayer.m_lastPressDir == 1 &&
			    m_ctrlPlayer.m_lastTimePressRight > m_ctrlPlayer.m_lastTimePressLeft &&
			    Time.time - m_ctrlPlayer.m_lastTimePressRight < m_ctrlPlayer.m_autoKeyTime)
				offsetCorr++;
			// check if last pressed key was left, and it is nearest than the others
			if (m_ctrlPlayer.m_lastPressDir == -1 &&
			    m_ctrlPlayer.m_lastTimePressLeft > m_ctrlPlayer.m_lastTimePressRight &&
			    Time.time - m_ctrlPlayer.m_lastTimePressLeft < m_ctrlPlayer.m_autoKeyTime)
				offsetCorr--;

			// keep away of grid lines
			float offset = Mathf.Round (transform.position.x) + offsetCorr - transform.position.x;
			if (offset > 0.01f)
					rigidbody.AddForce (Mathf.Pow (Mathf.Abs (offset), 1.5f) * 1.25f * m_forcePlayerOn, 0, 0);
			else if (offset < -0.01f)
					rigidbody.AddForce (-Mathf.Pow (Mathf.Abs (offset), 1.5f) * 1.25f * m_forcePlayerOn, 0, 0);
		}

		// The patrol direction follows the rider's facing, so the cloud keeps going that way after
		// the rider leaves.
		m_dir = m_ctrlPlayer.m_dir;

		Transform blockObject = null;
		TilePush pushDirection = TilePush.None;
		
		// check blocking right
		if (m_ctrlPlayer.m_currRight) {
			Vector3 posRight = new Vector3 (1, 0, 0);
			RaycastHit hitRight;
			if (Physics.Raycast (m_ctrlPlayer.transform.position, posRight, out hitRight, 0.501f, 6291713)) {
				blockObject = hitRight.transform;
				pushDirection = TilePush.Right;
			}
		}
	
		// check blocking left
		if (m_ctrlPlayer.m_currLeft) {
			Vector3 posLeft = new Vector3 (-1, 0, 0);
			RaycastHit hitLeft;
			if (Physics.Raycast (m_ctrlPlayer.transform.position, posLeft, out hitLeft, 0.501f, 6291713)) {
				blockObject = hitLeft.transform;
				pushDirection = TilePush.Left;
			}
		}

		if (blockObject != null) {
			GridTile gridTile = m_world.FindTile (blockObject);
			
			if (gridTile != null) {
				bool tryDig = false;
				if (m_ctrlPlayer.m_isSuperTimer >= 0 && gridTile.CanDie ()) {
					gridTile.DoExplode (); // totally not interruptable

					if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
						if (pushDirection == TilePush.None)
							m_ctrlPlayer.m_visual.animation.Play ("DigDown");
						else
							m_ctrlPlayer.m_visual.animation.Play ("DigSide");
					}

				} else if (pushDirection != TilePush.None && gridTile.CanPush ()) { // ALWAYS need to check this BEFORE dig (climbing cubes goes way faster that way)
					TilePushResult pushResult = gridTile.DoPush (pushDirection, true);

					if (pushResult == TilePushResult.Ok) {
						if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
							m_ctrlPlayer.m_visual.animation.Play ("DigSide");
						}
					} else if (pushResult == TilePushResult.TryDig) {
						tryDig = true;
					}
				} else if (gridTile.CanDig ()) {
					tryDig = true;
				}
				
				if (tryDig) {
					if (gridTile.DoDig ()) {
						if (m_ctrlPlayer.m_visual && m_ctrlPlayer.m_visual.animation) {
							if (pushDirection == TilePush.None)
								m_ctrlPlayer.m_visual.animation.Play ("DigDown");
							else
								m_ctrlPlayer.m_visual.animation.Play ("DigSide");
						}
					}
				}
			}
		}

		// correction end here
		if (applyCorrection) {

			// Hopping off needs m_rot above 0.95 in magnitude and a facing unchanged this step.
			bool correctedAndProximity = Mathf.Abs (m_ctrlPlayer.m_rot) > 0.95f && m_ctrlPlayer.m_dir == lastPlayerDir;
			
			Vector3 forward = new Vector3 (m_ctrlPlayer.m_dir, 0, 0);
			RaycastHit raycastTile;
			// cover player only
			bool playerInFront = Physics.Raycast (gameObject.transform.position + new Vector3 (0, 0.75f, 0), forward, out raycastTile, 0.501f, 6291457);
			// grid tiles AND cloud walls
			// ignore ice tiles as it does not matter here (player will be able to pass through, but cloud will not try to push it, so the game gets stuck)
			RaycastHit raycastTile2;
			bool isInFront = Physics.Raycast (gameObject.transform.position - new Vector3 (0, 0.0f, 0), forward, out raycastTile2, 0.501f, 6356993);

			if (isInFront && raycastTile2.collider && raycastTile2.collider.name.Contains ("CubeIce"))
				isInFront = false;
			
			// corrected the position and the cloud was valid
			if (correctedAndProximity && !playerInFront && isInFront) {
				m_stopMoveTimer = 2f; // stop if player pass over cloud or if player pass left/righ something
				m_ctrlPlayer.ReleaseFromObject (new Vector3 (m_forcePlayerOn * m_ctrlPlayer.m_dir * 10, m_forcePlayerOn * 15, 0));
				CreateCloudLandFX ();
				if(m_sndLeave)
				{
					SoundMan.Play(m_sndLeave, transform.position);
				}
				return;
			// if player in front of cloud
			} else if (playerInFront && !isInFront) {
				m_ignoreTriggerTimer = 2f; // don't snap cloud again
				m_stopMoveTimer = 2f;
				m_ctrlPlayer.ReleaseFromObject (new Vector3 (0, m_forcePlayerOn * 5, 0));
				CreateCloudLandFX ();
				if (m_sndLeave) {
					SoundMan.Play (m_sndLeave, transform.position);
				}
				return;
			}
		}

		// break cloud early
		if (m_ctrlPlayer.m_currDig && !m_ctrlPlayer.m_prevDig) {
			m_ignoreTriggerTimer = 0.5f; // don't snap again
			m_stopMoveTimer = 2f;
			m_ctrlPlayer.m_prevCloud = true;
			m_ctrlPlayer.ReleaseFromObject (new Vector3 (0, m_forcePlayerOn * 5, 0));
			DisableCloud (false);
			return;
		} else if (g_Globals.m_gadget == Gadget.Wings && m_ctrlPlayer.m_currAction && !m_ctrlPlayer.m_prevAction) {
			m_ignoreTriggerTimer = 0.5f; // don't snap again
			m_stopMoveTimer = 2f;
			m_ctrlPlayer.m_prevCloud = true;
			m_ctrlPlayer.ReleaseFromObject (new Vector3 (0, m_forcePlayerOn * 5, 0));
			DisableCloud (false);
			return;
		}

		// max velocity on any directions
		if ( Mathf.Abs (rigidbody.velocity.x) > m_maxVel) {
			if (rigidbody.velocity.x > 0)
				rigidbody.velocity = new Vector3 (m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
			else
				rigidbody.velocity = new Vector3 (-m_maxVel, rigidbody.velocity.y, rigidbody.velocity.z);
		}
	}
}
