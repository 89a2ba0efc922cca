/*
 * Fireball projectile that flies horizontally, blows up on its first collision and blasts a
 * plus-shaped set of grid cells. Launch sets the velocity and push, and arms a launch sound that
 * plays once, in whichever comes first: the next Update or a collision. OnCollisionEnter calls
 * Die. Die disables the component, plays the hit sound, runs the static BombExplosion around its
 * position with players spared, destroys itself and raises the world's camera rumble by the kill
 * count.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class ControlFireball : ControlProjectile
{
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHit;
	
	bool m_playLaunchSound = false;
	
	//////////////////////////////////////////////////////////////////////////////

	void Start()
	{
		base.Start();		
		m_lifeTime = 5;
	}

	//////////////////////////////////////////////////////////////////////////////

	public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
	{
		base.Launch(dirH, dirV, owner, world, initVel);
		
		bool inWater;
		if (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position))
			inWater = true;
		else
			inWater = false;
		
		// Only the x part of initVel is kept. The push is opposite dirH at 500 units, halved to
		// 250 when the launch point is in water.
		rigidbody.velocity = new Vector3(initVel.x, 0, 0);
		rigidbody.AddForce(new Vector3(-dirH * 500.0f * (inWater ? 0.5f : 1.0f), 0, 0));
		
		m_visual.rotation = Quaternion.Euler(0, dirH * 90, dirH * 90);
		
		// The sound is deferred rather than played here; the flag is cleared by whichever of
		// Update or OnCollisionEnter runs first, so it plays once.
		m_playLaunchSound = true;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	void Update()
	{
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////

	void OnCollisionEnter(Collision collision)
	{
		if (!enabled)
			return;
		
		if (m_playLaunchSound)
		{
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);
		}
		
		Die(DieMode.Alone);
	}
	
	//////////////////////////////////////////////////////////////////////////////
	
	public static int BombExplosion(GridWorld world, Vector3 centerPos, bool explodePlayer, Collider fireballCollider)
	{
		// Starts at 1, so the result is one more than the tiles and bodies destroyed. For example,
		// two breakable neighbour tiles and no bodies give 3.
		int killedAmt = 1;
		// Passes 0 to 3 visit the four neighbours. Pass 4 matches no case, so it handles the
		// centre cell with a zero offset. World +y maps to grid y - 1.
		for (int i = 0; i < 5; i++)
		{
			GridPos gridPos = new GridPos(centerPos);
			Vector3 dirVec = Vector3.zero;
			bool fxSpawned = true;
			switch (i)
			{
			case 0: dirVec = new Vector3(1, 0, 0); gridPos.x += 1; break;
			case 1: dirVec = new Vector3(-1, 0, 0); gridPos.x -= 1; break;
			case 2: dirVec = new Vector3(0, 1, 0); gridPos.y -= 1; break;
			case 3: dirVec = new Vector3(0, -1, 0); gridPos.y += 1; break;
			}
			
			Vector3 spawnPos = centerPos + dirVec;
			
			GridTile gridTile = world.GetTile(gridPos);
			if (gridTile != null)
			{
				if (gridTile.CanDie())
				{
					gridTile.DoExplode();
					gridTile = null;
					killedAmt += 1;
				}
				else
				{
					// An unbreakable tile suppresses this cell's effect unless a body is killed
					// below.
					fxSpawned = false;				
				}
			}
			
			foreach (Collider collider in Physics.OverlapSphere(spawnPos, 0.4f))
			{
				// The fireball's own collider sits in the centre cell and is skipped so it is not
				// struck by its own blast.
				if (collider == fireballCollider)
					continue;
				
				ControlBase ctrlBase = collider.gameObject.GetComponent<ControlBase>();
				if (ctrlBase != null)
				{
					// Players are spared unless explodePlayer is set and they stand within 0.5 of
					// the cell centre.
					if (ctrlBase is ControlPlayer && (!explodePlayer || Vector3.Distance(spawnPos, ctrlBase.transform.position) > 0.5f))
						continue;
										
					int killed = ctrlBase.Die(DieMode.Bomb);
					if (killed > 0)
						fxSpawned = true;
					killedAmt += killed;
				}				
			}
			
			if (fxSpawned)
			{
				// The explosion effect lasts 4 seconds. Bubbles, lasting 5 seconds, are added only
				// where the cell is in water.
				Transform trans = (Transform)Instantiate(world.m_explosionFX, spawnPos, Quaternion.identity);
				Destroy(trans.gameObject, 4);
				
				if (world.m_waterSim && world.m_waterSim.TestWaterAtPosition(spawnPos))
				{
					trans = (Transform)Instantiate(world.m_bubblesFX, spawnPos, Quaternion.identity);
					Destroy(trans.gameObject, 5);
				}
			}
		}
		
		return killedAmt;
	}
	
	//////////////////////////////////////////////////////////////////////////////

	public override int Die(DieMode mode)
	{
		if (!enabled)
			return 0;
		// Disabling before the blast makes repeat calls return 0 and makes OnCollisionEnter ignore
		// later contacts.
		enabled = false;
		
		SoundMan.Play(m_sndHit, transform.position);
		
		int killedAmt = 0;
		
		killedAmt = BombExplosion(m_world, transform.position, false, gameObject.collider);
		
		Destroy(gameObject);
		
		// The rumble only grows here, to killedAmt * 0.35: a blast counting 3 asks for 1.05.
		m_world.m_camRumbleAmountHF = Mathf.Max(m_world.m_camRumbleAmountHF, killedAmt * 0.35f);
		
		return killedAmt;
	}
}
