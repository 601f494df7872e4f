/// <summary>
/// The kind of character action a tutorial sets the count of (collected tiles, matches heard,
/// turns before acting).
/// </summary>
public enum CharacterActionType
{
	COLLECTTILEACTION = 0,
	MATCHESACTION = 1,
	TURNACTION = 2
}
