using UnityEngine;

/// <summary>
/// Gem pickup that ignores a player already overlapping it on its first frame until that player
/// leaves.
/// </summary>
public class ControlBonusGem : ControlBase {


    /// <summary>
    /// References to the spawning visual elements.
    /// </summary>
    private Transform m_visual;
    public Transform m_catchFX;
    public AudioClip m_collectSound;

    /// <summary>
    /// Points given upon grab. 1 orig
    /// </summary>
    public int m_givePoints = 1;

    /// <summary>
    /// Should this iteam be visible from the start
    /// </summary>
    [HideInInspector]
    public bool m_discovered = true;

    private bool m_firstRun = true;

    private bool m_waitPlayerExit = false;

    /// <summary>
    /// Static counter shared by all gems in the session; each gem keeps its own index only to
    /// offset the spin phase.
    /// </summary>
    private static int m_gemCounter = 0;
    private int m_myGemNumber;
    /// <summary>
    /// Use this for initialization
    /// </summary>
    public override void Start () {
        base.Start();
        m_visual = FindTransform("Visual", this.transform);

        if (m_visual && m_visual.animation) {
            m_visual.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }
        // Example: the third gem started gets number 2 and spins 20 degrees ahead of the first.
        m_myGemNumber = m_gemCounter;
        m_gemCounter++;
    }
    
    private void Update() {

        // put a little force to the gem movement
        if (m_firstRun) {
            // Runs only on the first Update: a gem under gravity gets an upward push if
            // discovered, and a gem without gravity loses its rigidbody entirely.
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
            // One turn every 4 seconds (360 * 0.25 = 90 degrees per second), plus 10 degrees per
            // gem number.
            m_visual.transform.localRotation = Quaternion.AngleAxis(m_myGemNumber * 10 + Time.time * 360f * 0.25f, Vector3.up);
        }

        // interation with player
        bool playerStandingOn = false;
        Collider[] hits = Physics.OverlapSphere(this.gameObject.transform.position, 0.25f, (1 << 10));
        for (int i = 0; i < hits.Length; i++) {
            ControlPlayer player = hits[i].gameObject.GetComponent<ControlPlayer>();
            if (player != null) {
                playerStandingOn = true;
                break;
            }
        }

        // hack - in some cases, the gem will be spawned on the player, so if there is no player exit test, the gem will disappear.

        if (m_waitPlayerExit) {
            if (!playerStandingOn) {
                m_waitPlayerExit = false;
            }
        } else {
            if (playerStandingOn && m_firstRun) {
                // A player overlapping on the first frame arms the wait, so the gem is not
                // collected until the player has left and returned.
                m_waitPlayerExit = true;

            } else if (playerStandingOn) {
                
                // play collect sound.
                SoundMan.Play(m_collectSound, this.transform.position);
                
                if (m_catchFX != null) {
                    Transform fx = (Transform)Instantiate(m_catchFX, this.transform.position + new Vector3(0, 0, -1), Quaternion.identity);
                    Destroy(fx.gameObject, 3);
                }
                
                Destroy(this.gameObject);
                
                // Runs after Destroy in the same frame; Unity destroys at the end of the frame, so
                // this.transform is still valid here.
                m_world.GiveRewards(PlumeType.Gems, m_givePoints, this.transform, 1, string.Empty);

                return;
            }
        }
        
        m_firstRun = false;
    }

    private void OnDestroy() {
        // make sure optimizer is collected
        if (m_world) {
            m_world.OptimizerDel(this.gameObject);
        }
    }
}
