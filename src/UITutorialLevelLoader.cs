/*
 * Loads the "3_Game" scene after waiting seconds. LoadNextLevelDelayed first fills BlackBoard with
 * the next level of the current map and then raises OnLoadedNextLevel. UITutorialLevel calls
 * LoadSceneDelayed directly, having set BlackBoard itself.
 */
using System;
using System.Collections;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Menu.Loading;
using UnityEngine;

public class UITutorialLevelLoader:MonoBehaviour
{
	public static Action<int> OnLoadedNextLevel ;
	public float seconds;

	public void LoadNextLevelDelayed(BlackBoard.DifficultEnum  difficulty=BlackBoard.DifficultEnum.Normal)
	{
		var mapName = DordaTo.Instance.memoryCard.user.GetCurrentMap();
		// Example: if FarthestLevelFinished returns 4, levelNumber is 6 and GetPlanetLevel gets
		// index 5.
		int levelNumber=(DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(mapName) + 2);
		
		BlackBoard.Instance.LevelNumber = levelNumber;
		BlackBoard.Instance.LevelNumberToStart = DordaTo.Instance.configuration.progression.GetNodeNumberToStart(mapName);
		BlackBoard.Instance.difficulty = difficulty;
		BlackBoard.Instance.Level = Core.Json.Levels.LevelDataController.GetPlanetLevel(DordaTo.Instance.gameLevels, mapName,levelNumber-1);

		LoadSceneDelayed();

		// Raised right after the delayed load is scheduled, before the scene actually changes.
		if (OnLoadedNextLevel != null)
		{
			OnLoadedNextLevel(levelNumber);
		}
	}
	
	public void LoadSceneDelayed()
	{
		// Detaching makes this a root object, so destroying its former parent does not destroy it
		// and cancel the pending load.
		transform.SetParent(null);
		StartCoroutine(LoadLevelDelayed());
	}
	
	IEnumerator LoadLevelDelayed()
	{
		// The coroutine runs on this object, so the load is cancelled only if this object itself
		// is destroyed or disabled.
		yield return new WaitForSeconds(seconds);
		LoadingScreen.Instance.LoadScene ("3_Game");
	}
}
