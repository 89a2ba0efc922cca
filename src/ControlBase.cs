/*
 * Base component for grid-world actors. Awake fetches the GridWorld and SoundMan from the main
 * camera, and helper methods probe the tile or water just over half a cell away. The virtual Die,
 * TryPush, IsFrozen and InBubble return 0 or false here, and subclasses such as ControlArrow and
 * ControlBomb override Die.
 */
using System;
using UnityEngine;

public class ControlBase : MonoBehaviour
{
	[HideInInspector]
	public GridWorld m_world;

	[HideInInspector]
	public SoundMan m_sound;

	public float m_damageHitRadius = 0.45f;

	[HideInInspector]
	public int m_shockCounter = -1;

	public virtual void Awake()
	{
		// A main camera carrying these components must exist when Awake runs, or every subclass
		// works with null references.
		m_world = ((Component)Camera.main).GetComponent<GridWorld>();
		m_sound = ((Component)Camera.main).GetComponent<SoundMan>();
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Checks curr itself, then every descendant (inactive ones included), then recurses into each
	/// descendant. Returns null when no name matches.
	/// </summary>
	public Transform FindTransform(string name, Transform curr = null)
	{
		if (curr == null)
		{
			curr = base.transform;
		}
		if (((UnityEngine.Object)curr).name == name)
		{
			return curr;
		}
		Transform[] componentsInChildren = ((Component)curr).GetComponentsInChildren<Transform>(true);
		foreach (Transform child in componentsInChildren)
		{
			if (child != curr && ((UnityEngine.Object)child).name == name)
			{
				return child;
			}
		}
		foreach (Transform child in componentsInChildren)
		{
			if (child != curr)
			{
				Transform result = FindTransform(name, child);
				if (result != null)
				{
					return result;
				}
			}
		}
		return null;
	}

	public GridTile GetDeltaTile(int dx, int dy)
	{
		// Example: at x = 2.0 with dx = 1 the sample point is x = 2.501, just past half a cell.
		GridPos gridPos = new GridPos(base.transform.position + new Vector3((float)dx * 0.501f, (float)dy * 0.501f, 0f));
		return m_world.GetTile(gridPos);
	}

	public bool GetDeltaWater(int dx, int dy)
	{
		if (m_world.m_waterSim)
		{
			return m_world.m_waterSim.TestWaterAtPosition(base.transform.position + new Vector3((float)dx * 0.501f, (float)dy * 0.501f, 0f));
		}
		return false;
	}

	public virtual int Die(DieMode mode)
	{
		return 0;
	}

	public virtual bool TryPush(TilePush dir)
	{
		return false;
	}

	public virtual bool IsFrozen()
	{
		return false;
	}

	public virtual bool InBubble()
	{
		return false;
	}
}
