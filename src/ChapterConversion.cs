using System;
using UnityEngine;

/// <summary>
/// This converter is for versions before 3.17.0
/// </summary>
[Serializable]
public class ChapterConversion
{
    public string               chapterName;
    public string               mapId;
    public LevelConversion[]    levelsConversion;

    /// <summary>
    /// Use to get the new game level to a old
    /// </summary>
    public int GetLevelConversion(int gameLevel)
    {
        // Returns -1 for a null or empty table or when nothing matches. If several entries share a
        // gameLevel, the first one wins.
        if(levelsConversion == null || levelsConversion.Length == 0) return -1;
        for(int i=0; i<levelsConversion.Length; i++)
        {
            if(levelsConversion[i].gameLevel == gameLevel) return levelsConversion[i].convertedLevel;
        }
        return -1;
    }
}
