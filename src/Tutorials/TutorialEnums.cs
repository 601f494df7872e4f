/// <summary>
/// The destroy effect a WaitForDestroyEffectTutorialItem waits for.
/// </summary>
public enum TutorialLauncherDestroyEffect
{
	LINK_AND_DESTROY = 0
}

/// <summary>
/// How a power-up tutorial leaves the power-up: usable without limit while the tutorial plays, or
/// with a set number of uses.
/// </summary>
public enum TutorialPowerUpUseMode
{
	INFINITE = 0,
	SET_QUANTITY = 1
}
