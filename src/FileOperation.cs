/*
 * Static helpers that create an empty text file if it is absent and read a text file into an
 * ArrayList of lines. Both join the folder and the name with a double slash.
 */
using System.Collections;
using System.IO;

public class FileOperation
{
    public static void CreateFile(string path, string name)
    {
        FileInfo finfo = new FileInfo(path + "//" + name);
        if (finfo.Exists == false)
        {
            finfo.CreateText().Close();
        }
    }

    /// <summary>
    /// Returns null when the file cannot be opened; an existing empty file gives an empty list.
    /// </summary>
    public static ArrayList LoadFile(string path, string name)
    {
        StreamReader sr = null;
        try
        {
            sr = File.OpenText(path + "//" + name);
        }
        catch
        {
            return null;
        }
        string line;
        ArrayList arrlist = new ArrayList();
        while ((line = sr.ReadLine()) != null)
        {
            arrlist.Add(line);
        }
        sr.Close();
        sr.Dispose();
        return arrlist;


    }
}
