/*
 * Stamp pickup: on its first Update it gets an upward push when gravity is on and it is
 * discovered, or loses its rigidbody when gravity is off. After that it rocks its visual and waits
 * for a player on layer 10 within 0.25 units. Touching the player plays a sound and effect,
 * destroys the pickup and passes m_giveStamps to the world.
 */
using UnityEngine;

public class ControlBonusStamps : ControlBase {


    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    private Transform m_visual;
    public Transform m_catchFX;
    public AudioClip m_collectSound;
    public int m_giveStamps = 3;

    /// <summary>
    /// Should this iteam be visible from the start
    /// </summary>
    [HideInInspector]
    public bool m_discovered = true;
    
    private bool m_firstRun = true;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override void Start () {
        base.Start();
        m_visual = FindTransform("Visual", this.transform);
        
        if (m_visual && m_visual.animation) {
            m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }
    }

    private void Update() {

        // put a little force to the gem movement
        if (m_firstRun) {
            // Cleared at once so the push or rigidbody removal happens only on the first frame.
            m_firstRun = false;
            if (this.rigidbody.useGravity) {
                if (m_discovered) {
                    this.rigidbody.AddForce(new Vector3(0, 100, 0));
                }
            } else {
                Destroy(this.rigidbody);
            }
        }
        
        // rotate visual
        if (m_visual != null) {
            // Rocks ±5 degrees around z with a two second period: at Time.time 0.5 the sine is 1,
            // giving 5 degrees.
            m_visual.transform.localRotation = Quaternion.Euler(-90, 0 , 5f * Mathf.Sin(Time.time * 3.1415927f));
        }
        
        // interation with player
        Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.25f, (1 << 10));
        for (int i = 0; i <  hits.Length; i++) {
            ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
            if (player != null) {

                // play collect sound.
                SoundMan.Play(m_collectSound, this.transform.position);
                
                if (m_catchFX != null) {
                    Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                    Destroy(fx.gameObject, 3);
                }
                
                // Destroy is deferred to the end of the frame, so this.transform is still valid
                // for GiveStamps below, and the return stops any further hit from paying again.
                Destroy(this.gameObject);

                m_world.GiveStamps(m_giveStamps, this.transform);
                return;
            }
        }
        
        
    }
    
    private void OnDestroy() {
        if (m_world) {
            m_world.OptimizerDel(this.gameObject);
        }
    }
}
