/*
 * Helpers that build and split URL-style paths with '/' as separator. AddProtocolPrefix puts a
 * scheme in front of a path, GetUrlPath and GetFileName split a path, and CombineUrl joins two
 * parts.
 */
using System;
using System.IO;


public static class PathUtils
{
    public static string AddProtocolPrefix(ProtocolType protocol, string _path)
    {
        string newPath = _path;
        switch (protocol)
        {
            case ProtocolType.FILE:
                newPath = "file://" + newPath;
                break;
            case ProtocolType.FTP:
                newPath = "ftp://" + newPath;
                break;
            case ProtocolType.HTTP:
                newPath = "http://" + newPath;
                break;
            case ProtocolType.HTTPS:
                newPath = "https://" + newPath;
                break;
        }
        return newPath;
    }

    /// <summary>
    /// "a/b/c.txt" gives "a/b"; a path without '/' gives an empty string, and a null or empty path
    /// gives null.
    /// </summary>
    public static string GetUrlPath(string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return null;
        }
        int lastSlash = fullPath.LastIndexOf("/");
        return lastSlash < 0 ? string.Empty : fullPath.Substring(0, lastSlash);
    }

    public static string GetFileName(string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return null;
        }
        // Path.GetFileName also splits on the platform's directory separator, not only on '/'.
        return Path.GetFileName(fullPath);
    }

    /// <summary>
    /// Always puts a '/' between the parts, so "a/" and "b" give "a//b".
    /// </summary>
    public static string CombineUrl(string path1, string path2)
    {
        return path1 + "/" + path2;
    }
}
