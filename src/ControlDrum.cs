/*
 * Bounces the player off a drum tile. When no launch is running, it looks for a player at the
 * drum's top who is on ground or in water. It then plays the jump sound, a water effect if needed,
 * and the tile's "Jump" animation. After that it adds an upward impulse of m_jumpForce on every
 * physics step until m_jumpTime runs out, and then forgets the player.
 */
using UnityEngine;

public class ControlDrum : ControlBase
{
	public float m_jumpForce = 15f;
	/// <summary>
	/// Seconds the impulse is repeated; at a 0.02 s step, 0.25 gives about 13 impulses.
	/// </summary>
	public float m_jumpTime = 0.25f;
	public AudioClip m_sndJump;

	[HideInInspector] public GridTile m_tile;

	Transform m_visualDrum;

	ControlPlayer m_ctrlPlayer;
	float m_forceTimer;

	void FixedUpdate()
	{
		float fixedDt = Time.fixedDeltaTime;
			
		if (m_tile == null) {
			m_tile = m_world.FindTile (transform);
			// The tile animation is stopped once, when the tile is first found, so the drum stays
			// still until a jump.
			if (m_tile != null && m_tile.m_tile != null && m_tile.m_tile.animation != null) {
				m_tile.m_tile.animation.Stop ();
			}
		}

		// Detection is skipped while a launch is running, so a player still touching the top
		// cannot start a second one.
		if (m_forceTimer <= 0) {
			Vector3 playerHeight = transform.position + new Vector3 (0, 0.5f + 0.001f, 0); // a bit above drum 
			bool waterOnPlayer = m_world.m_waterSim ? m_world.m_waterSim.TestWaterAtPosition (playerHeight) : false;

			Vector3 openDrum = transform.position + new Vector3 (0, 0.5f - 0.025f, 0); // closer to the top

			// The sphere is widened from 0.05 to 0.1 when water is just above the drum.
			Collider[] hitColliders = Physics.OverlapSphere (openDrum, waterOnPlayer ? 0.1f : 0.05f, 1024);

			for (int i = 0; i < hitColliders.Length; i++) {
				ControlPlayer ctrl = hitColliders [i].gameObject.GetComponent<ControlPlayer> ();
				
				if (ctrl != null) {
					if(ctrl.m_onGround || ctrl.m_onWater)
					{   
						if(ctrl.m_onWater)
						{                           
                            Transform bubbles = (Transform) Instantiate (m_world.m_bubblesFX, ctrl.transform.position , Quaternion.identity);                        
							Destroy(bubbles.gameObject, 5.0f);

							SoundMan.Play(m_sound.m_waterDig, transform.position);
						}

						SoundMan.Play (m_sndJump, transform.position);

						m_ctrlPlayer = ctrl;
						m_forceTimer = m_jumpTime;

						if (m_tile != null && m_tile.m_tile != null && m_tile.m_tile.animation != null) {
							m_tile.m_tile.animation.Play ("Jump");
						}
						// Only the first player that qualifies is launched.
						break;
					}
				}
			}
		}

		if (m_forceTimer > 0) {
			m_forceTimer -= fixedDt;

			if (m_ctrlPlayer != null) {
				// The impulse is added on every step of the window, so the total push is
				// m_jumpForce times the number of steps.
				m_ctrlPlayer.rigidbody.AddForce (new Vector3 (0, m_jumpForce, 0), ForceMode.Impulse);
			}
		} else {
			m_ctrlPlayer = null;
		}
	}
}
