/// <summary>
/// The kind of a reward. Rewards keep it as a string (Reward.family) made from these names.
/// </summary>
public enum FamilyRewards
{
	Currency,
	PowerUp,
	Chest,
	Character,
	Consumible,
	Mission
}
