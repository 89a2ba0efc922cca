/*
 * Declares three plain data holders whose fields are set through their constructors: a respawn
 * record pairing a current instance with its prefab and start position, a room separator at a
 * world position, and a background object with its colour.
 */
using UnityEngine;

public class RespawnEntity
{
	public Transform m_currInstance;
	public Transform m_prefab;
	public Vector3 m_initPos;

	public RespawnEntity(Transform currInstance, Transform prefab, Vector3 initPos)
	{
		m_currInstance = currInstance;
		m_prefab = prefab;
		m_initPos = initPos;
	}
}
//==============================================================================
public class RoomSeparator
{
	public Vector3 m_worldPos;
	/// <summary>
	/// Not set by the constructor, so it starts at zero, as does m_deltaZoom.
	/// </summary>
	public int m_deltaLines;
	public int m_deltaZoom;

	public RoomSeparator(Vector3 worldPos)
	{
		m_worldPos = worldPos;
	}
}
//==============================================================================

public class BgObjData
{
	public GameObject m_gameObject;
	public Color m_color;

	public BgObjData(GameObject g, Color c)
	{
		m_gameObject = g;
		m_color = c;
	}
}
