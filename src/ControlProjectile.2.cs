using UnityEngine;

/// <summary>
/// Control projectile.
/// </summary>
public class ControlProjectile : ControlBase
{
    /// <summary>
    /// Gets or sets the owner the bullet.
    /// </summary>
    /// <value>The owner the bullet.</value>
    [HideInInspector] public ControlBase m_owner;
    /// <summary>
    /// Gets or sets the direction of horizontal launch.
    /// </summary>
    /// <value>The direction of horizontal launch.</value>
    [HideInInspector] public int m_dirH;
    /// <summary>
    /// Gets or sets the direction of vertical launch.
    /// </summary>
    /// <value>The direction of vertical launch.</value>
    [HideInInspector] public int m_dirV;
    /// <summary>
    /// Gets or sets the expire time. In seconds
    /// </summary>
    /// <value>The expire time.</value>
    [HideInInspector] public float m_lifeTime = 1.5f;
    /// <summary>
    /// Gets or sets the visual root.
    /// </summary>
    /// <value>The visual root.</value>
    public Transform m_visual;

    /// <summary>
    /// Init this instance. Calls Start().
    /// </summary>
    public override void Start()
    {
        /* default */
        m_lifeTime = 2.0f;

        // The default life is forced to 2 seconds here, replacing the 1.5 field value and any
        // inspector value.
        base.Start();
    }

    /// <summary>
    /// Launch the specified dirH, dirV, owner and world.
    /// </summary>
    /// <param name="dirH">Dir h.</param>
    /// <param name="dirV">Dir v.</param>
    /// <param name="owner">Owner.</param>
    /// <param name="world">World.</param>
    /// Base values: dirH: direction, -1 left, 1 right. dirV: direction, -1 up, 1 down. owner: to avoid hit self. world: common. initVel: projectile initial velocity.
    public virtual void Launch(int dirH, int dirV, ControlBase owner, GridWorld world, Vector3 initVel)
    {
        m_dirH = dirH;
        m_dirV = dirV;
        m_owner = owner;
        m_world = world;
    }

    /// <summary>
    /// Fixed the update. Counts down, process wrapping collide.
    /// </summary>
    public virtual void FixedUpdate()
    {
        // count down
        float SecondsPerUpdate = Time.fixedDeltaTime;
        // Life drops by one physics step per call, so it does not depend on frame rate.
        m_lifeTime -= SecondsPerUpdate;

        // blink visual while life time.
        if (m_lifeTime <= 0.9f && m_visual)
        {
            // The bit test flips every 1/16 second during the last 0.9 seconds. At 0.85 s it gives
            // 13, which is odd, so the visual is hidden; at 0.80 s it gives 12, which is even, so
            // it shows.
            m_visual.renderer.enabled = ((int)(m_lifeTime * 16) & 1) == 0;
        }

        // destoroy if dead
        if (m_lifeTime <= 0.0f) Die(DieMode.Alone);

        // wrap-around collide check
        bool wrapped = false;

        // The field wraps at x = ±4, so an 8 unit shift moves the projectile to the opposite edge:
        // x = -4.1 becomes 3.9.
        if (transform.position.x < -4.0f)
        {
            transform.position += new Vector3(8.0f, 0, 0);
            wrapped = true;
        }
        else if (transform.position.x > 4.0f)
        {
            transform.position -= new Vector3(8.0f, 0, 0);
            wrapped = true;
        }

        // After a wrap, collision with the owner is switched back on, so a projectile that went
        // round the screen can hit its shooter.
        if (wrapped && m_owner && collider && m_owner.collider && collider.enabled && m_owner.collider.enabled)
        {
            Physics.IgnoreCollision(collider, m_owner.collider, false);
        }
    }
}
