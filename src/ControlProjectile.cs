/*
 * A shot fired by ControlEnemy. Launch sets its world, direction and inherited velocity. Update
 * moves it straight, or as a Ball along a turning curve; entering an occupied grid cell, or any
 * collision or trigger contact, ends it. It kills the player on contact and passes through
 * enemies.
 */
using UnityEngine;

public enum ProjectileType
{
	Projectile,
	Ball
}

public class ControlProjectile : ControlBase 
{

	public ProjectileType m_type;
	public float m_DirH;
	public float m_DirV;
	public float m_RotZ;
	public float m_speed = 0.5f;
	public int m_updateGrid;
	public Vector3 m_inheritVelocity;

	// Use this for initialization
	public override void Start () {
		base.Start();

		// Physics-driven shots get a push of m_speed*500 along the direction, plus their current
		// velocity added as force.
		if(rigidbody.isKinematic == false)
		{
			Vector3 shootDir = ((new Vector3(m_DirH, m_DirV, 0)).normalized) * (m_speed * 500f);
			rigidbody.AddRelativeForce(new Vector3(shootDir.x, shootDir.y, 0));
			m_inheritVelocity = rigidbody.velocity;
			rigidbody.AddForce(m_inheritVelocity);
		}
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		// Launch sets this to 2, so the first two Update calls after launch skip movement and grid
		// checks.
		if(m_updateGrid > 0)
		{
			m_updateGrid--;
			return;
		}

		if (m_type != ProjectileType.Ball) {
			transform.localPosition += (Vector3.right * m_DirH + Vector3.up * m_DirV).normalized * m_speed * Time.deltaTime;
		}
		else
		{	
			//Rotation
			transform.Rotate(0,0, (m_DirH * m_speed * 150) * Time.deltaTime);
			// A Ball turns m_DirH*m_speed*150 degrees per second while moving along its own x
			// axis, so it curves.
			transform.Translate(Vector3.right * m_speed * Time.deltaTime, Space.Self);
		}

		GridPos pPos = new GridPos(transform.position);

		if (m_type == ProjectileType.Projectile)
			m_world.OptimizerAdd(GetComponentInChildren<Renderer>().gameObject);
		
		// Entering any occupied grid cell ends the projectile.
		GridTile t = m_world.GetTile(pPos);
		if (t != null) {
			Die(DieMode.Alone);
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		ContactPoint cp = collision.contacts[0];
		
		// The player is killed and the shot then dies too; enemies are ignored; anything else ends
		// the shot.
		ControlPlayer[] colliderController = cp.otherCollider.GetComponents<ControlPlayer>();
		ControlEnemy[] colliderControlEn   = cp.otherCollider.GetComponents<ControlEnemy>();
		
		//Projectile collide on player, need to kill the player
		if(colliderController.Length > 0)
			cp.otherCollider.GetComponent<ControlPlayer>().Die(DieMode.Projectile);
		//The enemies dont interact with each other
		else if(colliderControlEn.Length > 0)
		{
			return;
		}
		
			
		Die(DieMode.Alone);
	}
	
	void OnTriggerEnter(Collider other) 
	{
		ControlPlayer[] colliderController = other.GetComponents<ControlPlayer>();
		ControlEnemy[]  colliderControlEn  = other.GetComponents<ControlEnemy>();
		
		//Projectile collide on player, need to kill the player
		if(colliderController.Length > 0)
			other.GetComponent<ControlPlayer>().Die(DieMode.Projectile);
		//The enemies dont interact with each other
		else if(colliderControlEn.Length > 0)
		{
			return;
		}
		
		Die(DieMode.Alone);
	}

	
	
	public void Launch(int dirH, int dirV, ControlEnemy owner, GridWorld world, Vector3 vel) {
		m_world = world;
		
		m_updateGrid = 2;
		
		m_DirH = dirH;
		m_DirV = dirV;
		m_inheritVelocity = vel;
		
		// Angle from direction: right 0, left -180, up 90, down -90. The horizontal sign wins when
		// both are set.
		if (dirH == 1)
			m_RotZ = 0;
		else if (dirH == -1)
			m_RotZ = -180;
		else if (dirV == 1)
			m_RotZ = 90;
		else if (dirV == -1)
			m_RotZ = -90;
	}
}
