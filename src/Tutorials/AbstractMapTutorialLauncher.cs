using UnityEngine;

/// <summary>
/// A launcher for map tutorials. When the map flow runs its pre-checks (TutorialMapController's
/// OnActivateMapTutorial), a launcher whose condition holds registers itself: the tutorial flow
/// action is then inserted after initActionType, and when the flow reaches it the launcher is
/// thrown (its items are played); the flow goes on to endActionType once they have run.
/// </summary>
public abstract class AbstractMapTutorialLauncher : AbstractTutorialLauncher
{
	[Header("Map flow")]
	public FlowActionType initActionType = FlowActionType.LASTPLAYEDLEVELBUTTON;
	public FlowActionType endActionType = FlowActionType.NONE;

	private bool thrown;

	protected virtual void Awake()
	{
		TutorialMapController.OnActivateMapTutorial += HandleOnActivateMapTutorial;
	}

	protected virtual void OnDestroy()
	{
		TutorialMapController.OnActivateMapTutorial -= HandleOnActivateMapTutorial;
		if (TutorialMapController.IsInstanceValid)
		{
			TutorialMapController.Instance.UnregisterMapLauncher(this);
		}
	}

	/// <summary>
	/// Whether the launcher has to run in this visit of the map.
	/// </summary>
	protected abstract bool CanBeLaunched();

	public void ThrowLauncher()
	{
		if (thrown)
		{
			return;
		}
		thrown = true;
		PlayTutorialItems();
	}

	private void HandleOnActivateMapTutorial()
	{
		if (thrown || !CanBeLaunched())
		{
			return;
		}
		TutorialMapController.Instance.RegisterMapLauncher(this, initActionType, endActionType);
	}
}
