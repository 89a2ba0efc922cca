/*
 * Token pickup that spins its visual. When a player is within 0.45 units, it plays the star
 * collect sound and effect, destroys itself and reports a Token reward with an amount of 0 to the
 * world.
 */
using UnityEngine;

public class ControlBonusToken : ControlBase {

    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    private Transform m_visual;
    public Transform m_catchFX;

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
        // rotate visual
        if (m_visual != null) {
            // Tilted -90 on x, then turned 90 degrees per second around z, a full turn every four
            // seconds.
            m_visual.transform.localRotation = Quaternion.Euler(-90, 0 , 0) * Quaternion.AngleAxis(Time.time * 360f * 0.25f, Vector3.forward);
        }
        
        // interation with player or hostile objects
        Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.45f, (1 << 0)|(1 << 10)|(1 << 21)|(1 << 22));
        // The mask also covers layers 0, 21 and 22, but only a ControlPlayer hit leads to
        // collection.
        for (int i = 0; i <  hits.Length; i++) {
            ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
            if (player != null) {

                // play collect sound.
                SoundMan.Play(m_sound.m_starCollect, this.transform.position);
                
                if (m_catchFX != null) {
                    Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                    Destroy(fx.gameObject, 3);
                }
                
                // The object survives until the end of the frame, so its transform can still be
                // passed to GiveRewards.
                Destroy(this.gameObject);
                
                m_world.GiveRewards(PlumeType.Token, 0, this.transform, 1, Localization.Localize("Plume_Token"));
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
