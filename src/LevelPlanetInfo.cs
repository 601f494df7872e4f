/*
 * Wraps a planet level as the original plus a shallow clone, treated as dirty only when isBlocked
 * differs between them.
 */
using System;
using Core.Json.Levels;

[Serializable]
public class LevelPlanetInfo : LevelAbstractInfo
{
	public LevelPlanetInfo(AbstractLevel level)
	{
		this.originalLevel = level as PlanetLevel;
		this.currentLevel = level.Clone() as PlanetLevel;
	}
	protected override bool CheckDirty()
	{
		return ((this.originalLevel as PlanetLevel).isBlocked != (this.currentLevel as PlanetLevel).isBlocked);
	}
}
