using UnityEngine;

/// <summary>
/// Control class for the ShockFX special effect.
/// </summary>
public class ControlShockFX : MonoBehaviour
{
    public Renderer m_skeletonRenderer = null;
    private Renderer[] m_parentRenderers = null;
    public float m_effectSpeed = 18.0f;
    private float m_myTime = 0.0f;

    void Update()
    {
        // At speed 18 each frame lasts 1/18 s, so the three-frame cycle repeats every 1/6 s.
        int frame = (int)(m_myTime * m_effectSpeed) % 3; // alternate between three frames

        // Gathered once, on the first Update.
        if (m_parentRenderers == null) m_parentRenderers = transform.parent.GetComponentsInChildren<Renderer>();

        if (m_parentRenderers != null)
        {
            foreach (Renderer r in m_parentRenderers) r.enabled = (frame == 0 ? true : false); // show parent mesh only in frame 0
        }

        if (m_skeletonRenderer != null)
        {
            m_skeletonRenderer.enabled = (frame == 0 ? false : true); // Skeleton mesh reverses
            // Frame 0 shows the normal mesh, frame 1 a white skeleton and frame 2 a black
            // skeleton.
            m_skeletonRenderer.material.SetColor("_Color", (frame == 1 ? Color.white : Color.black)); // Change color
        }

        m_myTime += Time.deltaTime;
    }

    void OnDestroy()
    {
        // Restores the parent mesh so it is not left hidden if the effect ends mid-cycle.
        if (m_parentRenderers == null) return;

        foreach (Renderer r in m_parentRenderers) r.enabled = true;
    }
}
