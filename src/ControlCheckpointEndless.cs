/*
 * A checkpoint variant with no proximity check, animation or reward: it counts as reached once a
 * living player's grid y is at or above its own. It then registers with the world as the last
 * checkpoint. Its spawn only telefrags objects around its own position, and the empty OnEnable
 * stops the base class from replaying the active animation.
 */
using UnityEngine;

public class ControlCheckpointEndless : ControlCheckpoint
{
	public override void Start()
	{
		base.Start();

		m_checkpointReached = false;
	}

	protected override void OnEnable()
	{
	}

    public override void CheckpointSpawn()
    {
        int numOfDeaths = 0;
        
        Collider[] hitColliders = Physics.OverlapSphere(gameObject.transform.position, 0.5f /*radius*/, 6324993);
        foreach(Collider hit in hitColliders)
        {
            ControlBase otherControl = hit.GetComponent<ControlBase>();
            if(otherControl)
            {
                numOfDeaths += otherControl.Die( DieMode.Telefrag );
            }
        }
    }

    protected override void Update()
	{
		if(!m_checkpointReached)
		{	
			bool playerPassed = false;

			if(m_world.m_playerInstance != null && !m_world.m_playerInstance.GetComponent<ControlPlayer>().m_isDead)
			{	
				GridPos gridSpawn = new GridPos(transform.position);
				GridPos gridPlayer = new GridPos(m_world.m_playerInstance.transform.position);

				// Equal rows count as passed; for example, a checkpoint row of 10 and a player row
				// of 10 sets it reached.
				if(gridSpawn.y <= gridPlayer.y){
					playerPassed = true;
				}
			}

			if(playerPassed)
			{
				m_checkpointReached = true;
				m_world.SetLastCheckpoint(this);
			}
		}
	}
}
