/*
 * Holds one level's map: six named tile layers (scenery, entities, ia, liquid, waterfall,
 * respawn), background layers, a star list, the allowed suits and the difficulty. One constructor
 * parses an XML map with properties, layers and object groups. Another stacks several loaded
 * levels vertically into a single level. After loading, SetSuitsPower writes power-up ids into the
 * ia layer at suit markers. SetBlockID stores a block id, stamps it onto free switch cells and
 * records whether a key exists. GetCopy duplicates the level and can mirror it left to right.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelData
{
    public              int                     m_worldNum;
    public              int                     m_levelNum;
    /// <summary>
    /// When the map gives no Suits property, this becomes a one-element array holding Gadget's
    /// default value.
    /// </summary>
    public              Gadget[]                m_allowedSuits;
    /// <summary>
    /// Set when the Suits property value contains '*'.
    /// </summary>
    private             bool             	    m_isExclusiveLevel;
    public              int                     m_difficulty;
    public              int                     m_frequency;
    private             LevelLayer              m_scenery = null;
    private             LevelLayer              m_entities = null;
    private             LevelLayer              m_ia = null;
    private             LevelLayer              m_liquid = null;
    private             LevelLayer              m_waterfall = null;
    private             LevelLayer              m_respawn = null;
    public              StarType[]              m_stars = null;
    public              bool                    m_hasKey = false;
    
    /// <summary>
    /// Every layer, in load order. The six named fields point at entries of this list.
    /// </summary>
    ArrayList           m_layers = new ArrayList ();
    public              ArrayList               m_BGs = new ArrayList ();
    /// <summary>
    /// -1 means no block id; SetBlockTeleports writes nothing while it is -1.
    /// </summary>
    public              int                     m_blockID = -1;

    public LevelData ()
    {}
    
	
    /// <summary>
    /// Merged levels get world and level number 0. Stars, suits and difficulty are left unset.
    /// </summary>
    public LevelData (List <LevelData> levelDataParts)
    {
        m_worldNum = 0;
        m_levelNum = 0;

        List <LevelLayer> sceneryList = new List <LevelLayer> ();
        List <LevelLayer> entitiesList = new List <LevelLayer> ();
        List <LevelLayer> iaList = new List <LevelLayer> ();
        List <LevelLayer> liquidList = new List <LevelLayer> ();
        List <LevelLayer> waterfallList = new List <LevelLayer> ();
        List <LevelLayer> respawnList = new List <LevelLayer> ();

        // Y is the running row offset. For example, with parts whose scenery heights are 10 and
        // 12, the second part's background objects move down by 10 and the total height is 22.
        int Y = 0;
        foreach (LevelData data in levelDataParts)
        {
            foreach (LevelBG bg in data.m_BGs)
            {
                LevelBG copyBG = bg.GetCopy ();
                // Needs non-null m_objs. The XML constructor only keeps backgrounds that have
                // objects.
                foreach (LevelObj obj in copyBG.m_objs)
                {
                    obj.m_pos.y += Y;
                }
                m_BGs.Add (copyBG);
            }

            // Missing layers are added as null, and the LevelLayer merge constructor skips them.
            // Every part must have a scenery layer, because its height drives the offset.
            sceneryList.Add (data.m_scenery);
            entitiesList.Add (data.m_entities);
            iaList.Add (data.m_ia);
            liquidList.Add (data.m_liquid);
            waterfallList.Add (data.m_waterfall);
            respawnList.Add (data.m_respawn);

            Y += data.m_scenery.m_height;
        }

        m_scenery = new LevelLayer (sceneryList);
        m_entities = new LevelLayer (entitiesList);
        m_ia = new LevelLayer (iaList);
        m_liquid = new LevelLayer (liquidList);
        m_waterfall = new LevelLayer (waterfallList);
        m_respawn = new LevelLayer (respawnList);
        
        m_layers.Add (m_scenery);
        m_layers.Add (m_entities);
        m_layers.Add (m_ia);
        m_layers.Add (m_liquid);
        m_layers.Add (m_waterfall);
        m_layers.Add (m_respawn);
    }
    
    
    public LevelData (XMLNode xmlNode, int worldNum, int levelNum)
    {
        m_worldNum = worldNum;
        m_levelNum = levelNum;

		// The properties block is optional. Without it, level and world numbers stay as passed in.
		if (xmlNode.GetNodeList("map>0>properties") != null)
		{
	        int totalPropCount = xmlNode.GetNodeList("map>0>properties>0>property").Count;
	        for (int pc = 0; pc < totalPropCount; pc++)
	        {
	            XMLNode node = xmlNode.GetNode ("map>0>properties>0>property>" + pc);
	            if (node.GetValue ("@name") == "Level")
	            {
	                m_levelNum = int.Parse (node.GetValue ("@value"));
	            }
	            else if (node.GetValue ("@name") == "World")
	            {
	                m_worldNum = int.Parse (node.GetValue ("@value"));
	            }
	            else if (node.GetValue ("@name") == "Suits")
	            {
	                string suitString = node.GetValue ("@value");
	                // A '*' marks the level as exclusive. Trim removes only leading and trailing
	                // '*', so "*A,B" becomes "A,B".
	                if (suitString.Contains ("*"))
	                {
	                    m_isExclusiveLevel = true;
	                    suitString = suitString.Trim (new char[] {'*'});
	                }
	                string[] suitList = suitString.Split (',');
	                m_allowedSuits = new Gadget[suitList.Length];
	                for (int sc = 0; sc < suitList.Length; sc++)
				    {
                        // Suit names are matched case-insensitively, and Enum.Parse throws on a
                        // name that is not a Gadget.
                        m_allowedSuits[sc] = (Gadget)Enum.Parse (typeof (Gadget), suitList[sc], true);
				    }
	            }
                else if (node.GetValue ("@name") == "Difficulty")
                {
                    m_difficulty = int.Parse(node.GetValue("@value"));
                }
	        }
	    }
		
        if (m_allowedSuits == null)
        {
            m_allowedSuits = new Gadget[1];
        }

        
        // The map must contain at least one layer, since Count is read without a null check.
        int totalLayerCount = xmlNode.GetNodeList ("map>0>layer").Count;
        for (int lc = 0; lc < totalLayerCount; lc++)
        {
            m_layers.Add (new LevelLayer (xmlNode.GetNode ("map>0>layer>" + lc), worldNum, levelNum));
        }
        
        // Each named field gets the first layer with that name. A missing name leaves the field
        // null.
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "scenery")
            {
                m_scenery = layer;
                break;
            }
        }
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "entities")
            {
                m_entities = layer;
                break;
            }
        }
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "ia")
            {
                m_ia = layer;
                break;
            }
        }
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "liquid")
            {
                m_liquid = layer;
                break;
            }
        }
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "waterfall")
            {
                m_waterfall = layer;
                break;
            }
        }
        foreach (LevelLayer layer in m_layers)
        {
            if (layer.m_name == "respawn")
            {
                m_respawn = layer;
                break;
            }
        }

		
        List <StarType> starList = new List <StarType> ();
        // Row 0 is skipped. Stars are collected row by row, left to right, and that order defines
        // the index used by GetStarAt. This requires an entities layer.
        for (int y = 1; y < m_entities.m_tiles.GetLength (0); y++)
        {
            for (int x = 0; x < m_entities.m_tiles.GetLength (1); x++)
            {
                int entTile = m_entities.m_tiles[y,x];
                if (entTile == (int)EntityType.ent_star_blue || entTile == (int)EntityType.ent_star_purple)
                {
                    StarType star = entTile == (int)EntityType.ent_star_blue ? StarType.Normal : StarType.Golden;
                    starList.Add (star); 
                }
            }
        }
        m_stars = starList.ToArray ();
        
        // Object groups with no objects are dropped.
        if (xmlNode.GetNodeList ("map>0>objectgroup") != null)
        {
            int objectGroupCount = xmlNode.GetNodeList ("map>0>objectgroup").Count;
            for (int ogc = 0; ogc < objectGroupCount; ogc++)
            {
                LevelBG levelBG = (new LevelBG (xmlNode.GetNode ("map>0>objectgroup>" + ogc)));
				if (levelBG.m_objs != null)
				{
					m_BGs.Add (levelBG);
				}
            }
        }
    }
    
    
    /// <summary>
    /// Cells are visited row by row, left to right. The first ent_suit gets mainSuit, and later
    /// ones cycle through possibleSuits: with possibleSuits [A, B] and four markers, the result is
    /// main, A, B, A. Each id is ia_power_up plus the gadget's integer value, written into the ia
    /// layer.
    /// </summary>
    public void SetSuitsPower (Gadget mainSuit, List<Gadget> possibleSuits = null)
    {
        bool createdMainSuit = false;
        int nextSuit = 0;
        for (int i = 0; i < m_entities.m_tiles.GetLength (0);i++)
        {
            for (int j = 0; j < m_entities.m_tiles.GetLength (1);j++)
            {
                GridPos pos = new GridPos (j, i);
                if (m_entities.m_tiles[i, j] == (int)EntityType.ent_suit)
                {
                    if(createdMainSuit == false)
                    {
                        m_ia.m_tiles[i, j] = (int)EntityType.ia_power_up + (int)mainSuit;
                        createdMainSuit = true;
                    }
                    else if(possibleSuits != null && possibleSuits.Count > 0)
                    {
                        m_ia.m_tiles[i, j] = (int)EntityType.ia_power_up + (int)possibleSuits[nextSuit];
                        nextSuit++;
                        if (nextSuit >= possibleSuits.Count)
                        {
                            nextSuit = 0;
                        }
                    }
                    else
                    {
                        // This branch runs for a second suit marker when no alternatives are
                        // given. It logs and places the main suit again.
                        UnityEngine.Debug.LogError("Error: Wrong Glue, main suit being created more than once");
                        m_ia.m_tiles[i, j] = (int)EntityType.ia_power_up + (int)mainSuit;
                    }                   
                }
            }
        }
    }
    
    
    /// <summary>
    /// Loops over the entities layer's dimensions while indexing scenery and ia, so all three
    /// layers must share a size.
    /// </summary>
    public void SetBlockTeleports ()
    {
        for (int i = 0; i < m_entities.m_tiles.GetLength (0); i++)
        {
            for (int j = 0; j < m_entities.m_tiles.GetLength (1); j++)
            {
                GridPos pos = new GridPos (j, i);
                // Only ids in [gm_switch, gm_switch_empty) with an empty (0) ia cell are stamped,
                // so existing ia content is never overwritten.
                if (m_scenery.m_tiles[i, j] >= (int)EntityType.gm_switch && m_scenery.m_tiles[i, j] < (int)EntityType.gm_switch_empty
                    && m_ia.m_tiles[i, j] == 0 && m_blockID > -1)
                {
                    m_ia.m_tiles[i, j] = m_blockID;
                }
            }
        }
    }
    
    
    /// <summary>
    /// This can only set m_hasKey to true and never clears it.
    /// </summary>
    public void CheckKey ()
    {
        for (int i = 0; i < m_entities.m_tiles.GetLength (0); i++)
        {
            for (int j = 0; j < m_entities.m_tiles.GetLength (1); j++)
            {
                GridPos pos = new GridPos (j, i);
                if (m_entities.m_tiles[i, j] == (int)EntityType.ent_key)
                {
                    m_hasKey = true;
                }
            }
        }
    }
    
    
    /// <summary>
    /// Returns as soon as any liquid_water cell is found. An all-empty liquid layer gives false.
    /// </summary>
    public bool CheckWater ()
    {
        // liquid
        for (int i = 0; i < m_liquid.m_tiles.GetLength (0); i++)
        {
            for (int j = 0; j < m_liquid.m_tiles.GetLength (1); j++)
            {
                GridPos pos = new GridPos (j, i);
                if (m_liquid.m_tiles[i, j] == (int)EntityType.liquid_water)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    
    /// <summary>
    /// The id must be stored before SetBlockTeleports runs, because that method reads m_blockID.
    /// </summary>
    public void SetBlockID (int blockID)
    {
        m_blockID = blockID;
        SetBlockTeleports();
        CheckKey();
    }
    
    
    /// <summary>
    /// m_frequency and m_blockID are not carried over, so a copy starts with block id -1. Layers
    /// and backgrounds are mirrored when inverted is true.
    /// </summary>
    public LevelData GetCopy (bool inverted = false)
    {
        LevelData copy = new LevelData ();
        copy.m_worldNum = m_worldNum;
        copy.m_levelNum = m_levelNum;
        copy.m_BGs = new ArrayList();
        foreach (LevelBG bg in m_BGs)
        {
            LevelBG newBG = bg.GetCopy (inverted);
            copy.m_BGs.Add (newBG);
        }
        // The suits array is shared by reference with the original, not duplicated.
        copy.m_allowedSuits = m_allowedSuits;
        copy.m_isExclusiveLevel = m_isExclusiveLevel;
        copy.m_difficulty = m_difficulty;

        copy.m_scenery = m_scenery.GetCopy (inverted);
        copy.m_entities = m_entities.GetCopy (inverted);
        copy.m_ia = m_ia.GetCopy (inverted);
        copy.m_liquid = m_liquid.GetCopy (inverted);
        copy.m_waterfall = m_waterfall.GetCopy (inverted);
        copy.m_respawn = m_respawn.GetCopy (inverted);
        copy.m_layers.Add (copy.m_scenery);
        copy.m_layers.Add (copy.m_entities);
        copy.m_layers.Add (copy.m_ia);
        copy.m_layers.Add (copy.m_liquid);
        copy.m_layers.Add (copy.m_waterfall);
        copy.m_layers.Add (copy.m_respawn);

        copy.m_hasKey = m_hasKey;
        // The star list is never mirrored, so star indices keep the original's order.
        copy.m_stars = m_stars; // dont copy it!
        return copy;
    }
    
    public StarType GetStarAt (int index)
    {
        // the final level has no static star at its end,
        // so asking for the star past the last one there yields a golden star, collected on completion
        if (m_levelNum == 8 && index == m_stars.Length)
        {
            return StarType.Golden;
        }

        if (m_stars == null)
        {
            return StarType.None;
        }
        // An index past the list gives None. For example, with 3 stars, index 3 gives None except
        // on level 8, where the earlier branch gives Golden.
        if (index >= m_stars.Length)
        {
            return StarType.None;
        }
        return m_stars[index];
    }
    
    public bool IsExclusiveLevel ()
    {
        return m_isExclusiveLevel;
    }
    
    public LevelLayer GetSceneryLayer ()
    {
        return m_scenery;
    }

    public LevelLayer GetEntitiesLayer ()
    {
        return m_entities;
    }
    
    public LevelLayer GetIALayer ()
    {
        return m_ia;
    }
    
    public LevelLayer GetLiquidLayer ()
    {
        return m_liquid;
    }

    public LevelLayer GetWaterfallLayer ()
    {
        return m_waterfall;
    }

    public LevelLayer GetRespawnLayer ()
    {
        return m_respawn;
    }

}
