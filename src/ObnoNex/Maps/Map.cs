using System;

/// <summary>
/// A map (chapter) of the game named by its key, e.g. "Jakku"; a map name converts to a Map, so
/// the save game's current map can be read straight into one.
/// </summary>
[Serializable]
public class Map : IEquatable<Map>
{
	public string name;

	public Map(string _name)
	{
		name = _name ?? string.Empty;
	}

	public static implicit operator Map(string mapName)
	{
		return mapName == null ? null : new Map(mapName);
	}

	public bool Equals(Map other)
	{
		return other is not null && string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Map);
	}

	public override int GetHashCode()
	{
		return name.ToLowerInvariant().GetHashCode();
	}

	public override string ToString()
	{
		return name;
	}
}
