using System;
using Core.Json.Levels;

/// <summary>
/// A level being edited: the original as loaded and the working copy. CheckDirty tells whether the
/// copy holds changes that are not saved; each kind of level decides which fields count.
/// </summary>
[Serializable]
public abstract class LevelAbstractInfo
{
	protected AbstractLevel originalLevel;
	protected AbstractLevel currentLevel;

	protected abstract bool CheckDirty();
}
