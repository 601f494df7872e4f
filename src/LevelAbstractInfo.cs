using System;
using Core.Json.Levels;

/// <summary>
/// A level being edited: the original as loaded and the working copy. IsDirty tells whether the
/// copy holds changes that are not saved; each kind of level decides which fields count.
/// </summary>
[Serializable]
public abstract class LevelAbstractInfo
{
	protected AbstractLevel originalLevel;
	protected AbstractLevel currentLevel;

	public AbstractLevel OriginalLevel { get { return originalLevel; } }

	public AbstractLevel CurrentLevel { get { return currentLevel; } }

	public bool IsDirty { get { return originalLevel != null && currentLevel != null && CheckDirty(); } }

	protected abstract bool CheckDirty();

	/// <summary>
	/// The working copy becomes the saved state.
	/// </summary>
	public void AcceptChanges()
	{
		if (currentLevel != null)
		{
			originalLevel = currentLevel.Clone() as AbstractLevel;
		}
	}
}
