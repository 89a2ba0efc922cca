/*
 * When a player that is not flying enters the trigger, switches the world into the C2_Move
 * cutscene state, then disables itself so it fires only once.
 */
using UnityEngine;

public class EndingDetector : ControlBase
{



	void OnTriggerEnter(Collider other)
	{
		if (!enabled) return;
		
		ControlPlayer player = other.GetComponent<ControlPlayer>();
		if (player != null && !player.m_isFlying)
		{
			m_world.EnterCutsceneState(CutsceneState.C2_Move);
			enabled = false;
		}		
	}
}
