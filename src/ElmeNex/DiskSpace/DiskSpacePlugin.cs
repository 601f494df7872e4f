using System;
using System.IO;
using UnityEngine;

namespace ElmeNex
{
    /// <summary>
    /// Free space of the drive that holds the game's persistent data, in megabytes.
    /// </summary>
    public static class DiskSpacePlugin
    {
        public static float AvailableSpaceMb
        {
            get
            {
                try
                {
                    string path = Path.GetFullPath(Application.persistentDataPath);
                    DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                    // The most specific mounted drive that contains the path.
                    foreach (DriveInfo candidate in DriveInfo.GetDrives())
                    {
                        string root = candidate.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if ((path + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal) && root.Length > drive.RootDirectory.FullName.Length && candidate.IsReady)
                        {
                            drive = candidate;
                        }
                    }
                    return drive.AvailableFreeSpace / (1024f * 1024f);
                }
                catch (Exception e)
                {
                    // Unknown free space does not block the game.
                    UnityEngine.Debug.LogWarning("[DiskSpacePlugin] Free space unknown: " + e.Message);
                    return float.MaxValue;
                }
            }
        }
    }
}
