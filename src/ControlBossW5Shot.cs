/*
 * A projectile fired by the boss turret. Launch pushes it along its own up axis, each frame it
 * kills any player within a small radius, and its first collision damages a stone or an entity
 * before the shot destroys itself and spawns a hit effect.
 */
using UnityEngine;

public class ControlBossW5Shot : ControlProjectile {
	public Transform m_hitFX;
	public float m_force = 150;
	
	public AudioClip m_sndLaunch;
	public AudioClip m_sndHitEnemy;
	public AudioClip m_sndHitWall;
	
	/// <summary>
	/// The launch sound is put off until the first Update or collision and plays once.
	/// </summary>
	bool m_playLaunchSound;
	
	public void Start () {
		base.Start ();
	}
	
	public override void Launch (int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel) {
		base.Launch(dirH, dirV, owner, world, initVel);
		
		// Only initVel.x is kept; with the zero vector the boss passes, the direction comes from
		// the spawn rotation through transform.up.
		rigidbody.velocity = new Vector3(initVel.x, 0, 0);
		rigidbody.AddForce(transform.up * m_force);
		m_playLaunchSound = true;
	}
	
	void Update () {
		
		if(m_playLaunchSound) {
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);	
		}
		
		// check if player got hit
		Collider[] nearObjects = Physics.OverlapSphere(gameObject.transform.position, 0.15f, 1024);
		for(int i = 0; i < nearObjects.Length; i++) {
			ControlPlayer otherCtrlPlayer = nearObjects[i].gameObject.GetComponent<ControlPlayer>();
			
			if(otherCtrlPlayer != null) {
				SoundMan.Play(m_sound.m_beat, transform.position);	
				otherCtrlPlayer.Die(DieMode.Shot);
			}
		}
	}	
	
	void OnCollisionEnter(Collision collision) {		
		if(!enabled) return;
		
		if(m_playLaunchSound) {
			m_playLaunchSound = false;
			SoundMan.Play(m_sndLaunch, transform.position);	
		}
		
		// try to destroy a stone
		ControlStone stone = collision.collider.GetComponent<ControlStone>();
		
		// A breakable stone takes a hit, and the wall sound plays when DoHit returns false; any
		// other ControlBase is killed with DieMode.Shot.
		if(stone != null && stone.m_tile != null && stone.m_tile.CanDie()) {
			if(!stone.m_tile.DoHit()) {
				SoundMan.Play(m_sndHitWall, transform.position);	
			}
		} else {
			ControlBase otherCtrlBase = collision.collider.GetComponent<ControlBase>();
			if(otherCtrlBase != null) {
				otherCtrlBase.Die(DieMode.Shot);
				SoundMan.Play(m_sndHitEnemy, transform.position);	
			} else {
				SoundMan.Play(m_sndHitWall, transform.position);	
			}
		}
		
		// Any collision ends the shot.
		Die(DieMode.Alone);
	}
	
	public override int Die(DieMode mode) {
		
		// Destroy takes effect after the current frame, so transform.position still places the hit
		// effect, which removes itself after 3 s.
		Destroy(gameObject);
		
		if(m_hitFX != null) {
			Transform hitFXTr = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
			Destroy(hitFXTr.gameObject, 3.0f);
		}
		return 1;
	}
}
