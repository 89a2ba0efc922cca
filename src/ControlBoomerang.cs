/*
 * Projectile that is thrown, hits once and flies back. Launch sets horizontal speed and an upward
 * push, and the first collision damages a stone tile or kills a ControlBase. That collision then
 * disables the collider and switches FixedUpdate to a scripted return toward the player, after
 * which Die destroys the boomerang. The launch sound is deferred until the next Update or
 * collision.
 */
using UnityEngine;

public class ControlBoomerang : ControlProjectile {
    
    /// <summary>
    /// Sounds to play
    /// </summary>
    public AudioClip m_sndLaunch;
    public AudioClip m_sndHitEnemy;
    public AudioClip m_sndHitWall;

    private bool m_playLaunchSound = false;

    private bool m_goBack = false;
    private float m_rotationAmount = 0f;
    private float m_returnAmount = 0f;
    Vector3 m_hitPos = Vector3.zero;


    public override void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel) {
        base.Launch(dirH, dirV, owner, world, initVel);

        // The upward force is 750 in air and 375 when water is at the launch point.
        bool haveWater = (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position)) ? true : false;

        // the player initial move was already captured in base function, so simply move ourself
        rigidbody.velocity = new Vector3(initVel.x, 0, 0);
        
        // throw a little higher upwards
        rigidbody.AddForce(transform.up * 750 * ((haveWater) ? 0.5f : 1));

        m_playLaunchSound = true;
    }

    private void Start() {
        base.Start();
    }

    private void Update() {

        if (m_playLaunchSound) {
            m_playLaunchSound = false;
            SoundMan.Play(m_sndLaunch, transform.position);
        }
    }
    
    private void FixedUpdate() {
        float dt = Time.fixedDeltaTime;

        // override status and turn back
        if (m_goBack) {
            if (m_world.m_playerInstance) {
                // now as the player might be standing in the firepot top, do not shoot into player eyes
                float sx = Mathf.Lerp(m_hitPos.x, m_world.m_playerInstance.transform.position.x, m_returnAmount);
                float sy = Mathf.Lerp(m_hitPos.y, m_world.m_playerInstance.transform.position.y, m_returnAmount);
                // Depth swings out and back: at m_returnAmount 0.39 the sine is about 1 and z is
                // -6; past about 0.79 the sine is negative, Lerp clamps it and z is 0.
                float sz = Mathf.Lerp(0, -6, Mathf.Sin(m_returnAmount * 4));
                transform.position = new Vector3(sx, sy, sz);
                // Adding twice the step finishes the return in about half a second.
                m_returnAmount += dt * 2;
                if (m_returnAmount > 1) {
                    Die(DieMode.Alone);
                }
            } else {
                Die(DieMode.Alone);
            }
        }

        // rotate
        m_rotationAmount += dt * 3f;
        m_visual.transform.localRotation = Quaternion.Euler(0, 75, m_rotationAmount * 360f);
    }
    
    /// <summary>
    /// Check collision
    /// </summary>
    /// <param name="collision"></param>
    void OnCollisionEnter(Collision collision) {
        if (!enabled)
            return;

        if (m_playLaunchSound) {
            m_playLaunchSound = false;
            SoundMan.Play(m_sndLaunch, transform.position);
        }
        
        // hit stone
        ControlStone stone = collision.collider.GetComponent<ControlStone>();
        // A dying tile only plays a sound when DoHit returns false; anything else with ControlBase
        // is killed as by an arrow.
        if (stone != null && stone.m_tile != null && stone.m_tile.CanDie()) {
            if (stone.m_tile.DoHit() == false) {
                SoundMan.Play(m_sndHitWall, transform.position);
            } 
        } else {
            ControlBase cb = collision.collider.GetComponent<ControlBase>();
            if (cb != null) {
                cb.Die(DieMode.Arrow);
                SoundMan.Play(m_sndHitEnemy, transform.position);
            }  else {
                SoundMan.Play(m_sndHitWall, transform.position);
            }
        }
            

        // There is no collider on the way back, and m_hitPos anchors the return blend.
        collider.enabled = false;
        m_goBack = true;
        m_hitPos = transform.position;
    }
    
    /// <summary>
    /// Removes the boomerang.
    /// </summary>
    /// <param name="mode"></param>
    public override int Die(DieMode mode) {

        Destroy(this.gameObject);

        return 1;
    }
}
