/*
 * Holds one named grid of integer tile ids indexed [row, column]. It is parsed from an XML layer
 * whose first tile node carries all ids as one comma-separated gid string. It can also be built by
 * stacking several same-named layers top to bottom, or copied with optional left-right mirroring
 * that swaps directional scenery and ia ids. GetTile reads a cell safely and returns -1 outside
 * the grid.
 */
using System.Collections.Generic;

public class LevelLayer
{
    public        string          m_name             =   "";
    public        int[,]           m_tiles            =   null;
    public        int              m_width            =   0;
    public        int              m_height           =   0;


    public LevelLayer ()
    {}
    
	
    /// <summary>
    /// Rows are appended in list order. For example, parts of height 10 and 12 give 22 rows, the
    /// first 10 coming from the first part. The parts are expected to share a width, and m_width
    /// ends up as the last merged part's width.
    /// </summary>
    public LevelLayer (List <LevelLayer> levelLayerParts)
    {
        // we have to combine the multiple layers in to one, easy!
        int totalHeight = 0;
        string layerName = null;
        List <int[]> tilesList = new List <int[]> ();
        foreach (LevelLayer layer in levelLayerParts)
        {
            // Null parts are skipped. If every part is null, the result has a null name and a 0x0
            // grid.
            if (layer == null)
            {
                continue;
            }
            if (layerName == null)
            {
                layerName = layer.m_name;
            }
            else if (layerName != layer.m_name)
            {
                // On a name mismatch, merging stops, but the rows gathered so far are still kept.
                UnityEngine.Debug.LogError ("Level Load error: Different layer merge!");
                break;
            }
            
            m_width = layer.m_width;
            totalHeight += layer.m_height;
            
            for (int i = 0; i < layer.m_height;i++)
            {
                int[] newTiles = new int[layer.m_width];
                for (int j = 0; j < layer.m_width;j++)
                {
                    newTiles[j] = layer.m_tiles[i,j];
                }
                tilesList.Add (newTiles);
            }
        }
        m_height = totalHeight;
        m_name = layerName;
        m_tiles = new int[m_height, m_width];
        for (int i = 0; i < m_height;i++)
        {
            for (int j = 0; j < m_width;j++)
            {
                m_tiles[i,j] = tilesList[i][j];
            }
        }
    }
    
	
    public LevelLayer (XMLNode xmlNode, int worldNum, int levelNum)
    {
        m_width = int.Parse (xmlNode.GetValue ("@width"));
        m_height = int.Parse (xmlNode.GetValue ("@height"));
        m_name = xmlNode.GetValue ("@name");
        
        m_tiles = new int[m_height, m_width];
        
        XMLNodeList tileComData = xmlNode.GetNodeList ("data>0>tile");
        // Only the first tile node's gid is read. A trailing comma is appended so the last value
        // also ends at a comma.
        string tileData = (tileComData[0] as XMLNode).GetValue ("@gid") + ",";

        // The offsets walk the string once, filling the grid row by row. For example, "3,0,7,"
        // fills 3, 0 and 7 into consecutive cells.
        int startOffset = 0;
        int endOffset = 0;
        for (int i = 0; i < m_height; i++)
        {
            for (int j = 0; j < m_width; j++)
            {
                // Find end offset
                for (; tileData[endOffset] != ','; endOffset++) ;
                string tileID = tileData.Substring (startOffset, endOffset - startOffset);

                endOffset++;
                startOffset = endOffset;

                m_tiles[i, j] = int.Parse (tileID);
            }
        }
    }
    
    
    public LevelLayer GetCopy (bool inverted = false)
    {
        LevelLayer copy = new LevelLayer ();
        copy.m_name = m_name;
        copy.m_width = m_width;
        copy.m_height = m_height;
        copy.m_tiles = new int[m_height, m_width];
        if (inverted != true)
        {
            for (int i = 0; i < m_height;i++)
            {
                for (int j = 0; j < m_width;j++)
                {
                    copy.m_tiles[i,j] = m_tiles[i,j];
                }
            }
        }
        else
        {
            // Mirroring maps column j to column m_width-1-j. With width 5, j=0 goes to 4 and j=4
            // goes to 0.
            for (int i = 0; i < m_height;i++)
            {
                int j = 0;
                int k = m_width - 1;
                for (; j < m_width; j++)
                {
                    copy.m_tiles[i,k] = m_tiles[i,j];
                    // Left and right variants are swapped, so directional tiles still face the
                    // correct way after mirroring.
                    if (m_name == "scenery")
                    {
                        if (m_tiles[i, j] == (int)EntityType.bg_right)
                        {
                            copy.m_tiles[i, k] = (int)EntityType.bg_left;
                        }
                        else if (m_tiles[i, j] == (int)EntityType.bg_left)
                        {
                            copy.m_tiles[i, k] = (int)EntityType.bg_right;
                        }
                    }
                    else if (m_name == "ia")
                    {
                        if (m_tiles[i, j] == (int)EntityType.switch_right)
                        {
                            copy.m_tiles[i, k] = (int)EntityType.switch_left;
                        }
                        else if (m_tiles[i, j] == (int)EntityType.switch_left)
                        {
                            copy.m_tiles[i, k] = (int)EntityType.switch_right;
                        }
                    }
                    k--;
                }
            }
        }
        return copy;
    }
    
    public int GetTile (int x, int y)
    {
        // x is the column and y is the row. Out-of-range coordinates give -1 instead of throwing.
        if (y >= 0 && y < m_tiles.GetLength (0) && x >= 0 && x < m_tiles.GetLength (1))
        {
            return m_tiles[y,x];
        }
        return -1;
    }
}
