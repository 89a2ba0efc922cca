/*
 * Lets the player lift a sticker out of a scrolling album list and drop it onto its matching
 * picture. A press builds a drag plane through the hit point, and only a mostly upward move starts
 * the drag. Starting a drag stops the list from scrolling, raises the sticker, hides its glyph and
 * counter, and may leave a clone that shows the remaining count. On release the clone is
 * destroyed, and Drop either pastes the sticker or plays the return sound before restoring the
 * list layout.
 */
using UnityEngine;

public class DragAndDropSticker : IgnoreTimeScale
{
    public Transform m_target;
    public UIDraggablePanel m_draggablePanel;
    public UIGrid m_grid;

    // Sounds
    public AudioClip m_sndStickerPicked;
    public AudioClip m_sndStickerReturned;
    
    public Vector3 m_scale = Vector3.one;

    private Plane m_plane;
    private Vector3 m_lastPos;
    private UIPanel m_panel;
    
    private bool m_isPressed;
    private Vector3 m_originalPosition;
    private bool m_isDragging;
    private StickerPiece    m_stickerPiece;
    private Transform m_targetClone;

    void Start()
    {
        m_originalPosition = m_target.localPosition;
        m_draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(m_target.gameObject);
        m_grid = NGUITools.FindInParents<UIGrid>(m_target.gameObject);
        m_stickerPiece = m_target.GetComponent<StickerPiece>();
    }
	
	void UpdateTable()
	{
		m_grid.repositionNow = true;
	}

    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && m_target != null)
        {
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;
            Vector3 pos = Vector3.zero;
            Vector3 totalDelta = Vector3.zero;

            // The plane comes from OnPress, so a press must come first; movement is measured
            // between successive hits on that plane.
            if (m_plane.Raycast(ray, out dist))
            {
               
            
                pos = ray.GetPoint(dist);
          
                totalDelta = pos - m_lastPos;
                m_lastPos = pos;
                
                if (totalDelta.x != 0f || totalDelta.y != 0f )
                {
                    // The delta is scaled along the sticker's local axes. With m_scale.x at 0, as
                    // Drop leaves it, sideways movement is zeroed before the start test below; at
                    // 1 it passes through unchanged.
                    totalDelta = m_target.InverseTransformDirection(totalDelta);
                    totalDelta.Scale(m_scale);
                    totalDelta = m_target.TransformDirection(totalDelta);
                }

				// Do stuff if starting to drag
                if (!m_isDragging && totalDelta.y > 0.03f && totalDelta.x < 0.01f && totalDelta.x > -0.01f)
                {
                	// The start test needs an upward step of more than 0.03 with less than 0.01
                	// sideways, so horizontal swipes leave the list scrolling instead of lifting
                	// the sticker.
                	m_isDragging = true;
	
					AudioSource.PlayClipAtPoint(m_sndStickerPicked, Vector3.zero);
					
					// The clone stays in the list slot and shows how many copies remain after this
					// one is lifted; holding 3 gives a clone marked x2.
					int stickerCount = g_SaveData.m_curPlayer.GetStickerCount(m_stickerPiece.m_stickerNumber, true);
					if(stickerCount > 1)
					{
						CreateClone(stickerCount - 1);
					}
					
					// A z of -100 moves the lifted sticker toward the camera, in front of the
					// list; Drop sets it back to -1.
					m_target.localPosition = new Vector3(m_target.localPosition.x, m_target.localPosition.y, -100);
					
                    NGUITools.SetActive(m_stickerPiece.m_pasteGlyph.gameObject, false);
                    NGUITools.SetActive(m_stickerPiece.m_stickerCounter.gameObject, false);
                    NGUITools.SetActive(m_stickerPiece.m_stickerCounterBG.gameObject, false);
					
					m_scale.x = 1;
            		// Turning the panel off stops the list scrolling while the sticker is carried;
            		// Drop turns it back on.
            		m_draggablePanel.enabled = false;
                }
            }

            if (m_isDragging)
            {
                Vector3 v = totalDelta;

                // With touches present, the sticker follows the world point of the last touch and
                // keeps its own z.
                foreach (Touch touch in Input.touches)
                {
                    v = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
                }

                m_target.position = new Vector3(v.x, v.y, m_target.position.z);
            }
        }
    }

    void Drop()
    {
		bool returnSound = true;
		m_target.localPosition = new Vector3(m_target.localPosition.x, m_target.localPosition.y, -1);
		
        if (m_isDragging)
        {
            if(!g_SaveData.m_curPlayer.IsStickerOn(m_stickerPiece.m_stickerNumber))
            {
                NGUITools.SetActive(m_stickerPiece.m_pasteGlyph.gameObject, true);
            }
			
            if(g_SaveData.m_curPlayer.GetStickerCount(m_stickerPiece.m_stickerNumber, true) > 1)
            {
                NGUITools.SetActive(m_stickerPiece.m_stickerCounter.gameObject, true);
                NGUITools.SetActive(m_stickerPiece.m_stickerCounterBG.gameObject, true);
            }
			
			
		    // Pasting needs the hit object's parents to hold a StickerPicture with the same number
		    // and the sticker not yet placed; in any other case the return sound plays.
		    Collider targetCollider = UICamera.lastHit.collider;
		 	StickerPicture    picture = targetCollider != null ? NGUITools.FindInParents<StickerPicture>(targetCollider.gameObject) : null;
				   
		    if(m_stickerPiece != null && picture != null 
				&& m_stickerPiece.m_stickerNumber == picture.m_stickerNumber
				&& !g_SaveData.m_curPlayer.IsStickerOn(m_stickerPiece.m_stickerNumber))
			{
				returnSound = false;
                UIManagerAlbum.PutStickerOn(picture);
	        }
					
			if(returnSound) {

				AudioSource.PlayClipAtPoint(m_sndStickerReturned, Vector3.zero);
			}
            m_isDragging = false;
			m_scale.x = 0f;
            m_draggablePanel.enabled = true;
            UpdateTable();
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && m_target != null)
        {
            Collider c = collider;
            // The collider is off while the sticker is pressed, so raycasts pass through the held
            // sticker.
            if (c != null) c.enabled = !isPressed;

            if (isPressed)
            {
                UIManagerAlbum.m_isDraggingSticker = true;
				
	            m_lastPos = UICamera.lastHit.point;
	            Transform trans = UICamera.currentCamera.transform;
	            // The plane faces back from the panel's rotation when m_panel is set, otherwise
	            // from the camera's, and it passes through the point that was hit.
	            m_plane = new Plane((m_panel != null ? m_panel.cachedTransform.rotation : trans.rotation) * Vector3.back, m_lastPos);
	
            }
            else
            {
				UIManagerAlbum.m_isDraggingSticker = false;
				
                if (m_targetClone != null)
                {
                    NGUITools.Destroy(m_targetClone.gameObject);
                    m_targetClone = null;
                }
				
                Drop();
            }
        }
    }

    void CreateClone(int count)
    {
        m_targetClone = Instantiate(m_target, m_target.position, m_target.rotation) as Transform;
        m_targetClone.parent = m_target.parent;
		m_targetClone.localScale = new Vector3(0.7f, 0.7f, 1);
		
        StickerPiece stickerpiece = m_targetClone.GetComponent<StickerPiece>();
        
		// count is the number of copies left: 2 or more shows "x" and the number, while exactly 1
		// hides the counter and its background.
		if(count > 1)
		{
			stickerpiece.m_stickerCounter.text = "x" + count.ToString();
		}
		else
		{
			NGUITools.SetActive(stickerpiece.m_stickerCounter.gameObject, false);
			NGUITools.SetActive(stickerpiece.m_stickerCounterBG.gameObject, false);
		}
    }
}
