/*
 * Locks the tutorial map once the path drawer reports its level buttons ready, and counts as
 * playing until the lock is applied. Awake subscribes early so that a ready event raised before
 * PlayTutorial is still recorded. The coroutine polls that flag once per frame.
 */
using System.Collections;
using ElmeNex.Core.Utils;

public class LockMapTutorialItem : AbstractTutorialItem
{
	private bool pathDrawerReady;

	private bool locked;

	protected override void Awake()
	{
		base.Awake();
		AbstractPathDrawer.OnLevelButtonsReady += HandleOnLevelButtonsReady;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AbstractPathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
	}

	public override void PlayTutorial()
	{
		StartCoroutine(LogicChain());
	}

	public override bool IsPlayingTutorial()
	{
		return !locked;
	}

	private void HandleOnLevelButtonsReady()
	{
		AbstractPathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
		pathDrawerReady = true;
	}

	private IEnumerator LogicChain()
	{
		while (!pathDrawerReady)
		{
			yield return null;
		}
		Singleton<TutorialMapController>.Instance.LockMap();
		locked = true;
	}
}
