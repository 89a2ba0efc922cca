/*
 * Runs a flower through four states, one step per Update: Idle until enough water is drained at
 * its position, Growing for a single frame that plays effects and sounds, Ready while it waits for
 * the player, and Taken after collection. MakeFlowerReady sets the Ready state and starts the
 * looping animation, and Start, OnEnable and the Growing step all go through it. Collecting the
 * flower calls the player's StartSuper, gives points through the world and destroys the visual,
 * while the colour and light effects are left to fade out.
 */
using UnityEngine;

public class ControlBonusFlower : ControlBase {
    
    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    public Transform m_visual;
    public Transform m_catchFX;
    public Transform m_colorFX;
    public Transform m_lightFX;
    public AudioClip m_readySound;
    public AudioClip m_collectSound;

    /// <summary>
    /// If flower is spawned as ready after being created (spawn hard)
    /// </summary>
    [HideInInspector]
    public bool m_startActive = false;
    
    /// <summary>
    /// How many points player receives after collecting.
    /// </summary>
    public int m_givePoints;

    /// <summary>
    /// Own state.
    /// </summary>
    private FlowerState m_state = FlowerState.Idle;
    private float m_waterSplashTimer = 0f;
    private float m_waterDrainTime = 0f;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override void Start () {
        base.Start();
        if (m_visual) {
            m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }

        // check if we are spawning as ready.
        if (m_state == FlowerState.Ready) {
            MakeFlowerReady();
        }
    }

    /// <summary>
    /// True only during the first Update, so the Ready branch can restart the ready loop once; it
    /// is cleared at the end of every Update whatever the state.
    /// </summary>
    private bool m_firstUpdate = true;

    /// <summary>
    /// When the object is enabled again in the Ready state, the looping clip is started again here.
    /// </summary>
    private void OnEnable() {
        if (m_state == FlowerState.Ready) {
            MakeFlowerReady();
        }
    }
    public void MakeFlowerReady() {
        m_state = FlowerState.Ready;
        // The IsPlaying check keeps repeated calls from restarting the loop from its first frame.
        if (m_visual && !m_visual.animation.IsPlaying("FlowerReadyLoop")) {
            m_visual.animation.Play("FlowerReadyLoop", PlayMode.StopAll);
        }
    }
    private void Update() {

        switch(m_state) {
        case FlowerState.Idle:
            // Check if water reached the flow
            if (m_world.m_waterSim && m_world.m_waterSim.DrainWater(this.transform.position) > 0.25f) {
                // A drain above 0.25 starts growth; smaller amounts leave the flower idle, and it
                // tries again next frame.
                m_state = FlowerState.Growing;

                SoundMan.Play(m_sound.m_bonusDiscover, this.transform.position);
                if (m_visual) {
                    m_visual.animation.Play("FlowerGrow", PlayMode.StopAll);
                    m_visual.animation.PlayQueued("FlowerGrowLoop");
                }
            }
            break;
        case FlowerState.Growing:

            // Growing lasts one Update: it spawns a copy of the splash effect if one is returned,
            // plays the ready sound and catch effect, then MakeFlowerReady moves the flower to
            // Ready.
            Transform fx = m_world.m_waterSim.GetWaterSplashTransform(this.transform.position);
            if(fx) {
                Transform fx2 = (Transform)Instantiate(fx, this.transform.position, Quaternion.identity);
                Destroy(fx2.gameObject, 3);
            }

            m_world.m_waterFlowSound = true;
            SoundMan.Play(m_readySound, this.transform.position);

            // FX.
            if (m_catchFX != null) {
                Transform fx2 = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                Destroy(fx2.gameObject, 5);
            }

            MakeFlowerReady();
            break;
        case FlowerState.Ready:
            
            if (m_firstUpdate && m_visual) {
                m_visual.animation.Play("FlowerReadyLoop", PlayMode.StopAll);
            }

            // While the flower is ready, water at its position keeps being drained every frame,
            // and the returned amount is ignored.
            if (m_world.m_waterSim) {
                m_world.m_waterSim.DrainWater(this.transform.position);
            }
             
            // Check collect
            Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.45f, (1 << 10));
            for (int i = 0; i < hits.Length; i++) {
                ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
                if (player != null) {
                    // activate super power
                    player.StartSuper();

                    // play collect sound.
                    SoundMan.Play(m_collectSound, this.transform.position);
                    
                    // FX.
                    if (m_catchFX != null) {
                        Transform catchFx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                        Destroy(catchFx.gameObject, 5);
                    }
                    
                    // Taken is set before the reward, and the visual is destroyed and nulled so
                    // later m_visual checks skip it.
                    m_state = FlowerState.Taken;
                    m_world.GiveRewards(PlumeType.Points, m_givePoints, this.transform, 1, Localization.Localize("Plume_Flower"));

                    if (m_visual) {
                        Destroy(m_visual.gameObject);
                        m_visual = null;
                    }
                }
            }
            break;
        case FlowerState.Taken:
            // Looping is turned off so the emitters stop spawning, and the objects are removed ten
            // seconds later, leaving existing particles to fade.
            if (m_colorFX) {
                m_colorFX.particleSystem.loop = false;
                Destroy(m_colorFX.gameObject, 10);
            }
            if (m_lightFX) {
                m_lightFX.particleSystem.loop = false;
                Destroy(m_lightFX.gameObject, 10);
            }
            if (m_world.m_waterSim) {
                m_world.m_waterSim.DrainWater(this.transform.position);
            }
            break;
        }

        m_firstUpdate = false;
    }

    private void OnDestroy() {
        // make sure optimizer is collected
        
        if (m_world) {
            m_world.OptimizerDel(this.gameObject);
        }
    }
}
