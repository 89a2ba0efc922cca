using UnityEngine;

/// <summary>
/// Key pickup; touching it calls GiveKey, which is what allows a chest to open.
/// </summary>
public class ControlBonusKey : ControlBase {
    
    
    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    public Transform m_visual;
    public Transform m_catchFX;
    public AudioClip m_collectSound;

    /// <summary>
    /// Should this iteam be visible from the start
    /// </summary>
    [HideInInspector]
    public bool m_discovered = true;

    private Quaternion m_visualPivotRot;

    private bool m_firstRun = true;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override void Start () {
        base.Start();
        
        // cull the animation to make sure they do not update until visible
        if (m_visual && m_visual.animation) {
            m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }

        // calculate visual transform
        if (m_visual) {
            m_visualPivotRot = m_visual.localRotation;
        }
    }

    private void Update() {

        // put a little force to the gem movement
        if (m_firstRun) {
            // Cleared immediately, so the push or rigidbody removal runs exactly once.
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
            // Rocks plus or minus 5 degrees around the pivot rotation saved in Start; Sin(t * pi)
            // gives a 2 second period.
            m_visual.transform.localRotation = m_visualPivotRot * Quaternion.Euler(0, 0, 5f * Mathf.Sin(Time.time * 3.1415927f));
        }

        // interation with player
        Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.25f, (1 << 10));
        // Stops at the first player found, so one touch grants one key.
        for (int i = 0; i <  hits.Length; i++) {
            ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
            if (player != null) {

                // play collect sound.
                SoundMan.Play(m_collectSound, this.transform.position);
                
                if (m_catchFX != null) {
                    Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                    Destroy(fx.gameObject, 3);
                }
                
                Destroy(this.gameObject);

                // Called after Destroy; the object still exists until the end of the frame, so its
                // transform is usable.
                m_world.GiveKey(this.transform);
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
