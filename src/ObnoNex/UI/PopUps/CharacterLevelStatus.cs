namespace ObnoNex.UI.PopUps
{
	/// <summary>
	/// State of one level slot in the character detail popup: not reached yet, the level being
	/// played (with its XP bar), or passed.
	/// </summary>
	public enum CharacterLevelStatus
	{
		LOCKED,
		UNLOCKED,
		COMPLETED
	}
}
