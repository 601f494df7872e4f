/*
 * Flow step that unlocks the next level's button on the map without animation after the player
 * wins their farthest level. Init finds the next level index for the current path and, when
 * progression is a PlanetProgression, whether that level is heroic. The step runs only for a
 * non-heroic next level.
 */
using System.Collections;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ElmeNex.Core.Utils;
using SaveGame.Areas;

public class UnlockNextLevelButton : FlowAction 
{
	private MapController _mapController;
	private int nextLevelIndex;
	private bool nextLevelIsHeroic;
	private AbstractLevelButton levelButton;

	protected override void Init()
	{
		_mapController = Singleton<MapController>.Instance;
		nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(_mapController.pathDrawer.name);
		var progression = Singleton<DordaTo>.Instance.memoryCard.GetProgression as PlanetProgression;
		if(progression != null)
		{
			nextLevelIsHeroic = progression.IsNextLevelHeroic(Singleton<MapController>.Instance.pathDrawer.name);
		}
	}

	protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
	{
		// The index must stay below the node count: on a 20-node path index 19 passes and 20 does
		// not.
		hasToRun(_mapController.isFarthestLevelBlackBoardCached && _mapController.cameFromGameBlackBoardCached && _mapController.isWinBlackboardCached && !nextLevelIsHeroic && nextLevelIndex < Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(_mapController.pathDrawer.name));
		yield return null;
	}

	protected override void Action()
	{
		levelButton = _mapController.pathDrawer.GetAbstractLevelButtonFromLevelIndex(nextLevelIndex);
		levelButton.SetUnlockedWithoutAnimation();
		levelButton.IsActive = true;
		if(!Singleton<DordaTo>.Instance.eventsController.InEvent)
		{
			ActionCompleted();
		}
		else
		{
			// During an event, completion waits 0.75 seconds instead of happening at once.
			StartCoroutine(EventDelay());
		}
	}
	IEnumerator EventDelay()
	{
		yield return new WaitForSeconds(.75f);
		ActionCompleted();
	}
	
}
