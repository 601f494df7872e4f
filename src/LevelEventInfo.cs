/*
 * Wraps an event level as the original plus a shallow clone, dirty only when isCheckpoint differs
 * between them.
 */
using Core.Json.Levels;

public class LevelEventInfo : LevelAbstractInfo 
{
	public LevelEventInfo(AbstractLevel level)
	{
		this.originalLevel = level as EventLevel;
		this.currentLevel = level.Clone() as EventLevel;
	}
	protected override bool  CheckDirty()
	{
		return (((this.originalLevel as EventLevel).isCheckpoint != (this.currentLevel as EventLevel).isCheckpoint));
	}
}
