/*
 * Describes one background object: a lowercase name that may carry parenthesised, comma-separated
 * parameters, a position and size, and display options such as flips, tint, angle, additive
 * blending and animations. The constructor calls ParseParams on the name until it reports no
 * further group, applies each recognised group and logs the rest. GetCopy duplicates the object.
 * For a mirrored copy it toggles the horizontal flip, marks the copy inverted and reverses each
 * animation's speed, but keeps the position unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelObj
{
    public        string             m_name          =   "";
    public        Vector2            m_pos           =   Vector2.zero;
    public        Vector2            m_size          =   Vector2.zero;
    public        List <LevelObjAnim> m_anims         =    new List <LevelObjAnim> ();
    
    public        bool              m_flip          =   false;
    public        bool              m_flipv          =   false;
    public        Color             m_color         =   Color.white;
    public        float             m_angle         =   0;
    public        bool              m_additive      =   false;
	
	public bool					m_isInverted	  =	false;
    
    public LevelObj () {}

    public LevelObj (string name, float x, float y, float w, float h)
    {
        // The name is lowercased first, so parameter keywords only match in lowercase. The stored
        // name is lowercased too.
        m_name = name.ToLower ();
        string[] parms = null;
        while (g_Misc.ParseParams (ref m_name, "(", ")", ',', ref parms))
        {
            if (parms.Length == 1 && parms[0] == "flip")
            {
                m_flip = true;
            }
            else if (parms.Length == 1 && parms[0] == "flipv")
            {
                m_flipv = true;
            }
            else if (parms.Length == 1 && parms[0] == "add")
            {
                m_additive = true;
            }
            else if (parms.Length == 5 && parms[0] == "color")
            {
                // Colour is given as four 0-255 integers. For example, 255,128,0,255 gives r 1, g
                // about 0.502, b 0 and a 1.
                m_color.r = int.Parse (parms[1]) / 255f;
                m_color.g = int.Parse (parms[2]) / 255f;
                m_color.b = int.Parse (parms[3]) / 255f;
                m_color.a = int.Parse (parms[4]) / 255f;
            }
            else if (parms.Length == 3 && parms[0] == "slideh")
            {
                // slideh, slidev and scale take a speed followed by an amount.
                m_anims.Add (new LevelObjAnim (LevelObjAnim.Type.SlideH, float.Parse (parms[1]), float.Parse (parms[2])));
            }
            else if (parms.Length == 3 && parms[0] == "slidev")
            {
                m_anims.Add (new LevelObjAnim (LevelObjAnim.Type.SlideV, float.Parse (parms[1]), float.Parse (parms[2])));
            }
            else if (parms.Length == 3 && parms[0] == "scale")
            {
                m_anims.Add (new LevelObjAnim (LevelObjAnim.Type.Scale, float.Parse (parms[1]), float.Parse (parms[2])));
            }
            else if (parms.Length == 2 && parms[0] == "angle")
            {
                m_angle = float.Parse (parms[1]);
            }
            else if (parms.Length == 2 && parms[0] == "rotate")
            {
                // rotate takes only a speed; its amount is fixed at 1.
                m_anims.Add (new LevelObjAnim (LevelObjAnim.Type.Rotate, float.Parse (parms[1]), 1));
            }
            else
            {
                Debug.LogError ("Error parsing background object: " + name);
            }
        }
        // All four values are divided by 32. For example, x=64 becomes 2 and a width of 96 becomes
        // 3.
        m_pos.x = x / 32f;
        m_pos.y = y / 32f;
        m_size.x = w / 32f;
        m_size.y = h / 32f;
    }
    
	
    public LevelObj GetCopy (bool isInverted)
    {
        LevelObj copy = new LevelObj ();
        copy.m_pos = m_pos;
        copy.m_name = m_name;
        copy.m_size = m_size;
        copy.m_angle = m_angle;
        copy.m_additive = m_additive;
        copy.m_color = m_color;
        copy.m_flipv = m_flipv;
        if (isInverted != true)
        {
            copy.m_flip = m_flip;
			// A plain copy keeps the source's inverted flag. The mirrored branch below always sets
			// it to true.
			copy.m_isInverted = m_isInverted;
            // The plain copy shares the same animation list instance. Only the mirrored copy
            // builds a new list.
            copy.m_anims = m_anims;
        }
        else
        {
			copy.m_flip = !m_flip;
			copy.m_isInverted = isInverted;
            foreach (LevelObjAnim anim in m_anims)
            {
                copy.m_anims.Add (anim.GetCopy (isInverted));
            }
        }
        return copy;
    }
}
