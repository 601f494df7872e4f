namespace Core.Json
{
	/// <summary>
	/// The currency a virtual product is paid with: gems (hard) or memory discs (soft).
	/// </summary>
	public enum VirtualPaymentCurrencyType
	{
		HARD_CURRENCY,
		SOFT_CURRENCY
	}

	/// <summary>
	/// How a virtual package's price is worked out (PaymentsManager.GetVirtualPaymentPackageCost):
	/// the configured packageCost, the sum of the unitary costs of its items, the unitary costs of
	/// what is left to fill (static or variable costs), or a soft to hard currency conversion.
	/// </summary>
	public enum VirtualPaymentCostType
	{
		CONFIG,
		SUM_ALL_UNITARY_COSTS,
		SUM_LEFT_UNITARY_COSTS,
		SUM_LEFT_VARIABLE_UNITARY_COST,
		CONVERSION
	}

	/// <summary>
	/// Which players a promotion targets: everyone, those who never paid, or those who did.
	/// </summary>
	public enum UserPayerType
	{
		NONE,
		NONPAYER,
		PAYER
	}
}
