/*
 * Holds a class name, an asset path and an update time. The constructor strips ".meta" from the
 * path.
 */
using System;

public class ClassFileDetails
{
    internal ClassFileDetails() { }
    internal ClassFileDetails(string setClassName, string setPath, DateTime setUpdateTime)
    {
        className = setClassName;
        path = FormatStringPath(setPath);
        updateTime = setUpdateTime;
    }

    public int OID { get; set; }

    public string className { get; set; }

    public string path { get; set; }

    public DateTime updateTime { get; set; }

    private string FormatStringPath(string path)
    {
        // Replace removes every occurrence, so "Assets/A.cs.meta" becomes "Assets/A.cs".
        return path.Replace(".meta", string.Empty);
    }
}
