/// <summary>
/// Wait for destroy effect tutorial item. Sets the tutorial state to finished when the effect is processed.
/// </summary>
public class WaitForDestroyEffectTutorialItem : AbstractTutorialItem
{
	/// <summary>
	/// The target destroy effect type.
	/// </summary>
	public TutorialLauncherDestroyEffect destroyEffectType;

	/// <summary>
	/// Stays false until a matching effect finishes.
	/// </summary>
	private bool tutorialFinished;
	
	/// <summary>
	/// Does not call base.OnDestroy, unlike the other items in this folder.
	/// </summary>
	protected override void OnDestroy()
	{		
		// Unsubscribe from events
		DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
	}

	public override void PlayTutorial()
	{
		// Subscribe to the processed destroy effect event
		DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
	}

	public override bool IsPlayingTutorial()
	{
		// If the effect has finished, this tutorial item is no longer playing
		return !tutorialFinished;
	}
	
	/// <summary>
	/// Effects of other types are ignored, and the item stays subscribed.
	/// </summary>
	private void HandleOnDestroyEffectFinished(DestroyEffect effect)
	{
		if(IsTargetDestroyEffect(effect))
		{
			// Unsubscribe from events
			DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;

			// Check the tutorial is ready to continue
			tutorialFinished = true;
		}
	}

	/// <summary>
	/// Only LINK_AND_DESTROY is handled; any other value never matches, so the item would wait
	/// forever.
	/// </summary>
	private bool IsTargetDestroyEffect(DestroyEffect effect)
	{
		bool isTargetEffect = false;

		switch(destroyEffectType)
		{
		case TutorialLauncherDestroyEffect.LINK_AND_DESTROY:
			if(effect is LinkAndDestroyEffect)
			{
				isTargetEffect = true;
			}
			break;
		}

		return isTargetEffect;
	}
}
