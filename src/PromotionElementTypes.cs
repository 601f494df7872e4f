/// <summary>
/// Short names of the droid bay promotion element kinds read from the event data.
/// </summary>
public static class DroidBayElementType
{
	public const PromotionsController.DroidBayElementsType Interstitial = PromotionsController.DroidBayElementsType.droidBayInterstitial;
}

/// <summary>
/// Short names of the map promotion element kinds read from the event data.
/// </summary>
public static class MapElementType
{
	public const PromotionsController.MapElementsType Interstitial = PromotionsController.MapElementsType.mapInterstitial;
}
