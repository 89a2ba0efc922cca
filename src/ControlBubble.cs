/*
 * Bubble projectile: Launch gives it the thrower's horizontal speed and an upward push, and its
 * first collision decides the effect before the bubble removes itself. Stone tiles that can die
 * take a hit, other ControlBase objects that are not frozen are sent to Die with DieMode.Bubble,
 * and the sound played depends on the outcome.
 */
using UnityEngine;

public class ControlBubble : ControlProjectile {

    /// <summary>
    /// Sounds to play
    /// </summary>
    public Transform m_hitFX;
    public AudioClip m_sndLaunch;
    public AudioClip m_sndHitEnemy;
    public AudioClip m_sndHitWall;
    public AudioClip m_sndBubble;
    
    /// <summary>
    /// Set by Launch and cleared by whichever of Update or a collision comes first, so the launch
    /// sound plays once.
    /// </summary>
    private bool m_playLaunchSound = false;

    public void Start() {
        base.Start();
    }
    public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel) {
        base.Launch(dirH, dirV, owner, world, initVel);
        
        
        // the player initial move was already captured in base function, so simply move ourself
        bool haveWater = (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position)) ? true : false;
        
        rigidbody.velocity = new Vector3(initVel.x, 0, 0);
        rigidbody.AddForce(transform.up * 500);

        m_playLaunchSound = true;
    }
    
    private void Update() {

        if (m_playLaunchSound) {
            m_playLaunchSound = false;
            SoundMan.Play(m_sndLaunch, transform.position);
        }
    }

    void OnCollisionEnter(Collision collision) {
        if (!enabled)
            return;
        
        if (m_playLaunchSound) {
            m_playLaunchSound = false;
            SoundMan.Play(m_sndLaunch, transform.position);
        }

        
        // hit stone
        ControlStone stone = collision.collider.GetComponent<ControlStone>();
        if (stone != null && stone.m_tile != null && stone.m_tile.CanDie()) {
            if (stone.m_tile.DoHit() == false) {
                SoundMan.Play(m_sndHitWall, transform.position);
            }
        } else {
            ControlBase cb = collision.collider.GetComponent<ControlBase>();
            if (cb != null) {
                // A frozen target is left untouched and only the enemy hit sound plays.
                if (cb.IsFrozen() == false) {
                    cb.Die(DieMode.Bubble);
                    // InBubble is read after Die, so the bubble sound marks a target that reports
                    // being in a bubble after the hit.
                    if (cb.InBubble()) {
                        SoundMan.Play(m_sndBubble, transform.position);
                    } else {
                        SoundMan.Play(m_sndHitEnemy, transform.position);
                    }
                } else {
                    SoundMan.Play(m_sndHitEnemy, transform.position);
                }
            } else {
                SoundMan.Play(m_sndHitWall, transform.position);
            }
        }
        
        // Every collision ends the bubble, whatever it hit.
        Die(DieMode.Alone);
    }
    
    /// <summary>
    /// Removes the bubble and plays the hit effect.
    /// </summary>
    /// <param name="mode"></param>
    public override int Die(DieMode mode) {
        
        // Destruction waits for the end of the frame, so transform.position is still valid for the
        // hit effect.
        Destroy(this.gameObject);
        
        // add effect...
        if (m_hitFX != null) {
            Transform fx = (Transform)Instantiate(m_hitFX, transform.position, Quaternion.identity);
            Destroy(fx.gameObject, 3);
        }
        
        return 1;
    }
    
    
}
