/*
 * Component exposing one Gadget array, m_suits, set in the inspector.
 */
using UnityEngine;

public class GridWorldEndlessSettings : MonoBehaviour 
{
	public	Gadget[]	m_suits = null;
}
