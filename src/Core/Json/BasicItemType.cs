namespace Core.Json
{
	/// <summary>
	/// Kind of a configured item. Every DROIDPOWERUP item shares one saved counter (see
	/// ItemController.GetPowerUpSaveGameName).
	/// </summary>
	public enum BasicItemType
	{
		POWERUP,
		DROIDPOWERUP,
		CONSUMIBLE
	}

	/// <summary>
	/// The currency an item is bought with: gems (hard) or memory discs (soft).
	/// </summary>
	public enum CurrencyEnum
	{
		Gems,
		MemoryDiscs
	}
}
