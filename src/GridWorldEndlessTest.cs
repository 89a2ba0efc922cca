/*
 * Inspector settings for the endless test path: suit, block index, flip, taking all later blocks,
 * and optional pre and post glues.
 */
using UnityEngine;

public class GridWorldEndlessTest : MonoBehaviour 
{
	// glue testing...
	public bool		m_preGlue			= false;
	public EndlessGlueType m_preGlueType;
	public int		m_preGlueIndex		= 0;
	
	public Gadget		m_suitName;
	public int		m_blockIndex		= 0;
	public bool		m_getAll			= false;
	public bool		m_isInverted		= false;
	
	public bool		m_postGlue			= false;
	public EndlessGlueType m_postGlueType;
	public int		m_postGlueIndex		= 0;
	
	void Start () 
	{
	
	}
}
