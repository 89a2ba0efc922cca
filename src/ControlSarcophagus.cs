using UnityEngine;

/// <summary>
/// Control class for the sarcophagus.
/// </summary>
public class ControlSarcophagus : ControlBase
{
    /// <summary>
    /// Gets or sets the prefab, which is the real mummy object placed in the level hierarchy but not in the scene
    /// </summary>
    /// <value>The m_mummy prefab.</value>
    public ControlEnemy m_mummy;
    /// <summary>
    /// Gets or sets the sarcophagus prefab, which is the prefab to check which sarcophagus models needs to be instantiated, it is used also for the mesh asembly
    /// </summary>
    /// <value>The sarcophagus prefab.</value>
    public Transform m_prefab;
    private Transform m_visualFront;
    private Transform m_visualBack;
    private Transform m_particles;
    public Quaternion m_initRot = Quaternion.identity;
    public Vector3 m_deltaPos = Vector3.zero;
	private Vector3 m_initialPos = Vector3.zero;
	
    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Start()
    {	
        base.Start();

        // Both halves are found by name inside m_prefab and copied, so the prefab must contain
        // these two children.
        Transform originalFront = FindTransform("Enemy_MangoMummy_SarcFront", m_prefab);
        Transform originalBack = FindTransform("Enemy_MangoMummy_SarcBack", m_prefab);

        // Setup the sarcophagus front visual model and position
        m_visualFront = (Transform)Instantiate(originalFront, transform.position + m_deltaPos, m_initRot);
        // Each copy is parented under the world entities and registered with the optimizer. It
        // must be removed with OptimizerDel before it goes away, as ExplodeSarcophagus and
        // OnDestroy do.
        m_visualFront.transform.parent = m_world.m_entitiesRoot.transform;
        m_world.OptimizerAdd(m_visualFront.gameObject);

        // Keeps the sarcophagus collider from hitting its own front model.
        if (collider.enabled && m_visualFront.collider.enabled)
        {
            Physics.IgnoreCollision(collider, m_visualFront.collider);
        }

        m_visualBack = (Transform)Instantiate(originalBack, transform.position + m_deltaPos, m_initRot);
        m_visualBack.transform.parent = m_world.m_entitiesRoot.transform;
        m_world.OptimizerAdd(m_visualBack.gameObject);

        // The mummy stays invisible until the sarcophagus breaks.
        EnableMummyRender(false);
		m_initialPos = transform.position + m_deltaPos;
		
		m_mummy.m_sarcophagus = this;
		// Overrides m_initRot. The Z angle follows the mummy direction, for example 160° for 1 and
		// -160° for -1.
		float rot = 160.0f * m_mummy.m_zombieDir; 
		m_visualFront.transform.rotation = Quaternion.Euler(new Vector3(-90.0f, 0.0f, rot));
		m_visualBack.transform.rotation = Quaternion.Euler(new Vector3(-90.0f, 0.0f, rot));		
    }

    /// <summary>
    /// Enables/Disables the mummy visual side
    /// </summary>
    /// <param name="isRendered"></param>
    private void EnableMummyRender(bool isRendered)
    {
        if (m_mummy.m_visual)
        {
            Renderer[] rs = m_mummy.m_visual.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in rs) r.enabled = isRendered;
        }
    }

    /// <summary>
    /// Update this instance, called every FixedUpdate().
    /// </summary>
    void FixedUpdate()
    {
        if (enabled == false) return;
        // Polled every physics step; the mummy waking is the only trigger here.
        if (m_mummy.m_isZombieAwake) { ExplodeSarcophagus(); }
    }
    /// <summary>
    /// Raises the mummy zombie event.
    /// </summary>
    public void ExplodeSarcophagus()
    {
        // The front is set to null below, so the death animation and optimizer removal run only
        // once even if this is called again. The back is assumed to exist whenever the front does.
        if (m_visualFront != null)
        {
            AnimDeath ad1 = m_visualFront.gameObject.GetComponent<AnimDeath>();
            ad1.enabled = true;

            AnimDeath ad2 = m_visualBack.gameObject.GetComponent<AnimDeath>();
            ad2.enabled = true;
            m_visualBack.transform.localPosition = new Vector3(m_visualBack.transform.localPosition.x, m_visualBack.transform.localPosition.y, m_visualBack.transform.localPosition.z + 1f);

            // The copies are not destroyed here; they are only taken off the optimizer and left to
            // AnimDeath. Clearing the fields also keeps OnDestroy from touching them.
            m_world.OptimizerDel(m_visualFront.gameObject);
            m_world.OptimizerDel(m_visualBack.gameObject);

            m_visualFront = null;
            m_visualBack = null;
        }

        Transform originalPart = FindTransform("Particle_DustSarcophagus", m_prefab);

        // Dust appears 0.4 above the base and is destroyed after 4 seconds.
        Transform dustParticle = (Transform)Instantiate(originalPart, transform.position + m_deltaPos + new Vector3(0f, 0.4f, 0f), m_initRot);
        Destroy(dustParticle.gameObject, 4.0f);

        EnableMummyRender(true);
	    // Disabling keeps FixedUpdate from exploding again.
	    base.enabled = false;
	}

 
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        // m_world can be unset during teardown, so it is checked before deregistering.
        if (m_world && m_visualFront != null)
        {
            m_world.OptimizerDel(m_visualFront.gameObject);
            Destroy(m_visualFront.gameObject);
            m_visualFront = null;
        }

        if (m_world && m_visualBack != null)
        {
         m_world.OptimizerDel(m_visualBack.gameObject);
         Destroy(m_visualBack.gameObject);
         m_visualBack = null;
        }

    }
}
