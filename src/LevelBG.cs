/*
 * Holds one background layer of a level: a name, a depth value m_z (default 1) and its placed
 * objects, all read from an XML object group. A parenthesised z=value in the name sets the depth,
 * and any other parameter logs an error. Each object child becomes a LevelObj built from its name
 * and its x, y, width and height attributes. GetCopy duplicates the layer and can mirror each
 * object.
 */
using UnityEngine;

public class LevelBG
{
    public        string           m_name             =   "";
    public        LevelObj[]        m_objs             =   null;
    public        float             m_z                =   1;



    public LevelBG ()
    {}
    
	
    public LevelBG (XMLNode xmlNode)
    {
        string name = xmlNode.GetValue ("@name");
        m_name = name;
        string[] parms = null;
        // m_name is passed by ref and may be altered. The untouched name is kept in a separate
        // variable for the error message.
        if (g_Misc.ParseParams (ref m_name, "(", ")", '=', ref parms))
        {
            if (parms.Length == 2 && parms[0] == "z")
            {
                m_z = float.Parse (parms[1]);
            }
            else
            {
                 Debug.LogError ("Error parsing background: " + name);
            }
        }
        
        XMLNodeList objList = xmlNode.GetNodeList ("object");
        // With no object children, m_objs stays null. LevelData does not keep such layers.
        if (objList != null && objList.Count != 0)
        {
            m_objs = new LevelObj[objList.Count];
            for (int i = 0; i < (int)objList.Count; i++)
            {
                m_objs[i] = new LevelObj (((objList[i] as XMLNode).GetValue ("@name")), float.Parse ((objList[i] as XMLNode).GetValue ("@x")), float.Parse ((objList[i] as XMLNode).GetValue ("@y")), float.Parse ((objList[i] as XMLNode).GetValue ("@width")), float.Parse ((objList[i] as XMLNode).GetValue ("@height")));
            }
        }
        else
        {
            m_objs = null;
        }
        
    }
    
	
    public LevelBG GetCopy (bool isInverted = false)
    {
        LevelBG copy = new LevelBG ();
        copy.m_name = m_name;
        copy.m_z = m_z;
        // This expects m_objs to be set, since it reads m_objs.Length directly.
        copy.m_objs = new LevelObj[m_objs.Length];
        for (int i = 0; i < m_objs.Length; i++)
        {
            copy.m_objs[i] = m_objs[i].GetCopy (isInverted);
        }
        return copy;
    }
}
