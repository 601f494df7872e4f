using System;
using UnityEngine;

/// <summary>
/// This converter is for versions before 3.17.0
/// </summary>
[Serializable]
public class LevelConversion 
{
	/// <summary>
	/// One mapping entry. ChapterConversion looks up entries by gameLevel and returns their
	/// convertedLevel.
	/// </summary>
	public int              gameLevel;
    public int              convertedLevel;
}
