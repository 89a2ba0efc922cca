using UnityEngine;

/// <summary>
/// Pickup that opens only when the player touches it while GridWorld.m_keysCounter is above zero;
/// it opens at most once per instance.
/// </summary>
public class ControlBonusChest : ControlBase {

    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    public Transform m_visual;
    public Transform m_catchFX;
    public AudioClip m_collectSound;
    bool m_opened = false;

    /// <summary>
    /// Should this iteam be visible from the start
    /// </summary>
    [HideInInspector]
    public bool m_discovered = true;
    
    /// <summary>
    /// visual transform stuff
    /// </summary>
    private Quaternion m_visualPivotRot;
    
    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override void Start () {
        base.Start();

        // cull the animation to make sure they do not update until visible
        if (m_visual && m_visual.animation) {
            m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
            m_visual.animation.Play("Idle");
        }

        // calculate visual transform
        if (m_visual) {
            m_visualPivotRot = m_visual.localRotation;
        }
    }

    // restore the animation that matches the chest state when it gets enabled again
    private void OnEnable() {
        // Reads m_visual.animation without the null checks Start uses, so the chest relies on a
        // visual with an Animation being assigned.
        if (m_opened) {
            m_visual.animation.Play("Opened");
        } else {
            m_visual.animation.Play("Idle");
        }
    }

    private void Update() {

        // interation with player
        if (m_opened == false && GridWorld.m_keysCounter > 0) {
            // Radius 0.25 around the chest, masked to layer 10 only; the player is found by its
            // ControlPlayer component among those hits.
            Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.25f, (1 << 10));
            for (int i = 0; i < hits.Length; i++) {
                ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
                if (player != null) {

                    // play collect sound.
                    SoundMan.Play(m_collectSound, this.transform.position);

                    if (m_catchFX != null) {
                        Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                        Destroy(fx.gameObject, 3);
                    }

                    m_world.OpenChest(this.gameObject);
                    // Set right after OpenChest so the key check in Update stops running and
                    // OnEnable restores the "Opened" pose.
                    m_opened = true;
                    if (m_visual && m_visual.animation) {
                        m_visual.animation.Play("Open");
                    }

                    return;
                }
            }
        }

        
    }
    private void OnDestroy() {
        // make sure optimizer is collected
        
        if (m_world) {
            m_world.OptimizerDel(this.gameObject);
        }
    }

}
