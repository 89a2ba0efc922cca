using UnityEngine;

/// <summary>
/// Star pickup that floats up in water, can hang in the air until water reaches it, and is also
/// tested against stones.
/// </summary>
public class ControlBonusStar : ControlBase {

    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    private Transform m_visual;
    public Transform m_catchFX;

    /// <summary>
    /// Points given upon grab
    /// </summary>
    public int m_givePoints;
    public bool m_isGolden = false;

    /// <summary>
    /// Star number in parent's star list. Set by map spawner
    /// </summary>
    [HideInInspector]
    public int m_starNum = 0;

    /// <summary>
    /// A star that is freely floating and can be moved up
    /// </summary>
    [HideInInspector]
    public bool m_isFloatingStar = false;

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

    private void FixedUpdate() {
        // The star, if not floating, will float in water, but will not rise up without water

        if (m_isFloatingStar == false) {
            // Float in water
            bool haveWater = (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, -0.25f, 0))) ? true : false;

            // Gravity turns off while water is 0.25 below the star, and an upward acceleration of
            // 20 lifts it until the probe leaves the water.
            rigidbody.useGravity = !haveWater;
            
            if (haveWater) {
                rigidbody.AddForce(0, 20, 0, ForceMode.Acceleration);
            }
        } else {

            // floating in air
            rigidbody.useGravity = false;
            
            bool haveWater = (m_world.m_waterSim && m_world.m_waterSim.TestWaterAtPosition(transform.position + new Vector3(0, -0.25f, 0))) ? true : false;

            // release float when in water
            if (haveWater) {
                // Floating in water is one-way: once wet, a floating star becomes an ordinary star
                // under the water rule above.
                m_isFloatingStar = false;
            }
        }
    }
    private void Update() {
        // rotate visual
        if (m_visual != null) {
            m_visual.transform.localRotation = Quaternion.Euler(-90, 0 , 0) * Quaternion.AngleAxis(Time.time * 360f * 0.25f, Vector3.forward);
        }
        
        // interation with player or hostile objects
        Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.45f, (1 << 0)|(1 << 10)|(1 << 21)|(1 << 22));
        for (int i = 0; i <  hits.Length; i++) {
            ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();


            // Only non-floating stars act on stones; the ControlStone found here has
            // Die(DieMode.Telefrag) called on it.
            if (m_isFloatingStar == false) {
                ControlStone cstone = hits[i].gameObject.GetComponent<ControlStone>();
                if (cstone != null) {
                    // crush the star.
                    cstone.Die(DieMode.Telefrag);
                }
            }

            if (player != null) {

                // play collect sound.
                SoundMan.Play(m_sound.m_starCollect, this.transform.position);

                if (m_catchFX != null) {
                    Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                    Destroy(fx.gameObject, 3);
                }

                Destroy(this.gameObject);
                
                string text = (m_isGolden == false) ? Localization.Localize("Plume_Star") : Localization.Localize("Plume_GoldenStar");
                m_world.GiveRewards(PlumeType.Points, m_givePoints, this.transform, 1, text);
                // m_starNum is set by the map spawner and identifies which star in the level was
                // collected.
                m_world.AddStar(m_starNum);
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
