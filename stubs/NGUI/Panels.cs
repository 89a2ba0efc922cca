// Stands in for NGUI's UIPanel, UIGrid, UIDraggablePanel and UICenterOnChild: panel alpha, grid layout and the scrolled list's position.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float m_alpha = 1f;

	public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
	public Transform cachedTransform { get { return transform; } }

	/// <summary>Nothing is clipped: a widget is visible while it is active and enabled.</summary>
	public bool IsVisible(UIWidget w)
	{
		return w != null && w.enabled && w.gameObject.activeInHierarchy;
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Lays the children out in rows (or columns) of maxPerLine cells, left to right and top to bottom.</summary>
	public void Reposition()
	{
		var children = new List<Transform>();
		foreach (Transform t in transform)
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) children.Add(t);
		if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, 0f - cellHeight * y, z)
				: new Vector3(cellWidth * y, 0f - cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>How far a drag moves the content on each axis; 0 locks the axis.</summary>
	public Vector3 scale = new Vector3(1f, 0f, 0f);

	bool m_hasRest;
	Vector3 m_restPosition;

	/// <summary>Where the content stands when not scrolled; the view's centre in the parent's space.</summary>
	internal Vector3 restPosition { get { KeepRest(); return m_restPosition; } }

	void Awake() { KeepRest(); }

	void KeepRest()
	{
		if (m_hasRest) return;
		m_hasRest = true;
		m_restPosition = transform.localPosition;
	}

	public void ResetPosition() { transform.localPosition = restPosition; }
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterFinished();

	/// <summary>Told (functionName, no argument) once the centred child has changed.</summary>
	public GameObject eventReceiver;
	public string functionName;
	public OnCenterFinished onFinished;

	GameObject m_centered;
	bool m_notify;

	public GameObject centeredObject { get { return m_centered; } }

	/// <summary>Moves the scrolled content at once so that the target stands in the view's centre.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIDraggablePanel panel = NGUITools.FindExisting<UIDraggablePanel>(gameObject);
		if (panel != null)
		{
			Transform pt = panel.transform;
			Vector3 at = pt.parent != null ? pt.parent.InverseTransformPoint(target.position) : target.position;
			Vector3 offset = panel.restPosition - at;
			offset.z = 0f;
			pt.localPosition += offset;
		}
		if (m_centered != target.gameObject) m_notify = true;
		m_centered = target.gameObject;
	}

	void Update()
	{
		if (!m_notify) return;
		m_notify = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}
