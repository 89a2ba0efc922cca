/*
 * Sizes and positions a three-column grid of suit cards for the current screen aspect. It works in
 * a space 2048 units tall, so the width is 2048 times the aspect ratio, optionally capped by
 * m_maxScreenWidth. It passes the cap to every AdjustWidth child, then sets the grid offset from
 * the number of active children.
 */
using UnityEngine;
public class AdjustSuitsGrid : MonoBehaviour
{
    private float m_posX;
    private float m_posY;
    UIGrid m_grid;
    public float m_maxScreenWidth;
    private float m_difference;

    void Start()
    {
        Center();
    }

    public void Center()
    {
        m_grid = gameObject.GetComponent<UIGrid>();
        var screenWidth = (int)(2048f * Screen.width / Screen.height);

        // Worked case: 1920x1080 gives 3640. With a cap of 2732, the difference is 908, the width
        // becomes 2732 and each cell is about 910.7 wide.
        m_difference = m_maxScreenWidth > 0 ? Mathf.Max(screenWidth - m_maxScreenWidth, 0) : 0;
        if (m_maxScreenWidth > 0)
        {
            screenWidth = Mathf.Min(screenWidth, (int)m_maxScreenWidth);

        }

        m_grid.cellWidth = (float)screenWidth / 3;

        foreach (var item in transform.GetComponentsInChildren<AdjustWidth>(true))
        {
            item.m_maxScreenWidth = m_maxScreenWidth;
            item.Do();
        }

        int childCount = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                childCount++;
            }
        }

        if (childCount == 1)
        {
            m_posX = 2f;
        }
        else if (childCount == 2)
        {
            m_posX = 3f;
        }
        else
        {
            m_posX = 6f;
        }

        // Three or fewer active children sit at the lower Y value; more children use the higher
        // one.
        m_posY = childCount <= 3 ? -1035f : -496f;

        // With the 2732 example and three or more children, x = 2732/6 + 908/2 ≈ 909.3. Half the
        // clipped-off width re-centres the capped grid.
        m_grid.transform.localPosition = new Vector3((float)(screenWidth / m_posX + m_difference / 2), m_posY, 0);
        m_grid.repositionNow = true;
    }
}
