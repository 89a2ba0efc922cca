/*
 * Shows a drain tile as full or empty. On each physics step it finds its grid tile and that tile's
 * two drain visuals, draws water from the water simulation just above the drain, and keeps the
 * full visual active for 2.5 seconds after any step that drained more than 0.01.
 */
using UnityEngine;

public class ControlDrain : ControlBase
{
	[HideInInspector] public GridTile m_tile;

	Transform m_visualDrainFull;
	Transform m_visualDrainEmpty;

	float m_flowingTimer = 0;

	void FixedUpdate()
	{
		float fixedDt = Time.fixedDeltaTime;
			
		// The tile lookup is retried on every step until it succeeds; until then the early return
		// skips everything else.
		if (m_tile == null) {
			m_tile = m_world.FindTile (transform);
		}

		if (m_tile == null) {
			return;
		}

		if (m_visualDrainFull == null && m_tile.m_cube != null) {
			m_visualDrainFull = FindTransform ("Tile_DrainFull", m_tile.m_cube);
		}

		if (m_visualDrainEmpty == null && m_tile.m_cube != null) {
			m_visualDrainEmpty = FindTransform ("Tile_DrainEmpty", m_tile.m_cube);
		}

		if (m_world.m_waterSim) {
			float water = m_world.m_waterSim.DrainWater (transform.position + new Vector3 (0, 0.4f, 0));
			if (water > 0.01f) {
				// Any draw resets the timer to 2.5, so steady flow keeps the drain full and it
				// shows as empty 2.5 seconds after the flow stops.
				m_flowingTimer = 2.5f;
			}
		}

		if (m_flowingTimer <= 0) {
			// The activeSelf checks call SetActive only when the state actually changes.
			if (m_visualDrainFull.gameObject.activeSelf)
				m_visualDrainFull.gameObject.SetActive (false);

			if (!m_visualDrainEmpty.gameObject.activeSelf)
				m_visualDrainEmpty.gameObject.SetActive (true);
		} else {
			if (!m_visualDrainFull.gameObject.activeSelf)
				m_visualDrainFull.gameObject.SetActive (true);
			
			if (m_visualDrainEmpty.gameObject.activeSelf)
				m_visualDrainEmpty.gameObject.SetActive (false);
		}

		// The timer keeps falling below zero, and any value at or below zero shows the empty
		// visual.
		m_flowingTimer -= fixedDt;
	}
}
