/*
 * A checkpoint that activates only after the player has stood inside a 0.45 radius around it and
 * then left. While the player is inside, Update keeps the "Get" animation playing. Once the player
 * leaves, ActivateCheckpoint marks the checkpoint reached, plays its animations, sound and effect,
 * gives points, and registers it with the world as the last checkpoint. CheckpointSpawn plays the
 * spawn animation and kills overlapping ControlBase objects by telefrag.
 */
using UnityEngine;

public class ControlCheckpoint : ControlBase
{
	public Transform m_visual;
	public Transform m_catchFX;
	public int m_givePoints;

	protected bool m_checkpointReached;
	/// <summary>
	/// Set on the first frame the player is inside the radius; the checkpoint activates on the
	/// first later frame the player is gone.
	/// </summary>
	protected bool m_activateOnLeave;

	public override void Start()
	{
		base.Start();

		m_checkpointReached = false;
	}

	protected virtual void OnEnable()
	{
		if(m_checkpointReached)
		{
			m_visual.animation.Play("ActiveCheckpoint");
		}
	}

	protected virtual void ActivateCheckpoint()
	{
		m_checkpointReached = true;

		if(m_visual && m_visual.animation)
		{
			m_visual.animation.Play("StepOff", PlayMode.StopAll);
			// Queued so the looping active animation starts only after "StepOff" ends.
			m_visual.animation.PlayQueued("ActiveCheckpoint");
		}

		SoundMan.Play(m_sound.m_checkpointActivate, transform.position);

		if(m_catchFX != null)
		{
			Transform fxInstance = (Transform) Instantiate(m_catchFX, transform.position + new Vector3(0,0,-1), Quaternion.identity);	
			// The effect object removes itself after 5 seconds.
			Destroy(fxInstance.gameObject, 5.0f);
		}

		m_world.GiveRewards(PlumeType.Points, m_givePoints, transform, 1, Localization.Localize("Plume_Checkpoint"));

		m_world.SetLastCheckpoint(this);
	}
	
	public virtual void CheckpointSpawn()
	{	
		if(m_visual && m_visual.animation)
		{
			m_visual.animation.Play("Spawn", PlayMode.StopAll);
			m_visual.animation.PlayQueued("ActiveCheckpoint");
		}
		
		int numOfDeaths = 0;

		// Every ControlBase found in a 0.5 sphere around the visual, within this layer mask, is
		// killed with DieMode.Telefrag.
		Collider[] hitColliders = Physics.OverlapSphere(m_visual.position, 0.5f /*radius*/, 6324993);
		foreach(Collider hit in hitColliders)
		{
			ControlBase otherControl = hit.GetComponent<ControlBase>();
			if(otherControl)
			{
                numOfDeaths += otherControl.Die( DieMode.Telefrag );
			}
		}
	}

	protected virtual void Update()
	{
		if(!m_checkpointReached)
		{	
			bool playerClose = false;

			Collider[] hitColliders = Physics.OverlapSphere(gameObject.transform.position, 0.45f, 1024);
			for (int i = 0; i < hitColliders.Length; i++) 
			{
				ControlPlayer ctrl = hitColliders[i].gameObject.GetComponent<ControlPlayer>();
				if(ctrl != null)
				{
					playerClose = true;
					break;
				}
			}

			if(playerClose)
			{
				m_activateOnLeave = true;

				// The IsPlaying check stops "Get" from restarting on every frame the player stays
				// inside.
				if(m_visual && m_visual.animation && !m_visual.animation.IsPlaying("Get"))
				{
					m_visual.animation.Play("Get", PlayMode.StopAll);
				}
			}

			if(!playerClose && m_activateOnLeave)
			{
				ActivateCheckpoint();
			}
		}
	}
}
