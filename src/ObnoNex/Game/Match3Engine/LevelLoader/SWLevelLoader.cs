/*
 * Loads a match-3 level. LoadLevel reads the chapter, level set and number from BlackBoard and
 * resolves or reuses the level data. It then builds the boards and yields to LoadLayout for the
 * world layout. LoadBoard builds the board object from a persisted JSON file or a Resources prefab
 * and applies the music and stable-board settings. For each Board child it attaches a background,
 * win conditions and a move limit. LoadLayout loads a chapter layout from Resources or an asset
 * bundle, and OnDestroy unloads that bundle unless the level is restarting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LevelLayoutEditor.Data;
using ObnoNex.AppManager;
using UnityEngine;
using ObnoNex.blackBoard;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.RewardsSystem;
using ObnoNex.Game.Match3Engine.LevelLoader;
using Core.Json.Levels.WinConditionsSerializer;
using Core.Json.Levels;
using AssetBundles;

namespace ObnoNex.Game.Match3Engine.LevelLoader
{
	public class SWLevelLoader : AbstractMatch3Loader
	{
		private string chapter;
		private string activeLevelsSet;
		private int levelNumber;
		private AbstractLevel _levelLoaded;
		private string bundle;
		private bool isAssetBundle = false;
		private int levelNumberToStart;
		public override IEnumerator LoadLevel()
		{
			chapter = BlackBoard.Instance.chapterName;
			activeLevelsSet = BlackBoard.Instance.activeLevelsSet;
			levelNumber = BlackBoard.Instance.LevelNumber;
			levelNumberToStart = BlackBoard.Instance.LevelNumberToStart;

			// A missing level, or one with index -1, is resolved from chapter data and stored back
			// in BlackBoard. Otherwise the stored level is reused.
			if (BlackBoard.Instance.Level == null || BlackBoard.Instance.Level.index == -1)
			{
				_levelLoaded = GetLevel(activeLevelsSet);
				BlackBoard.Instance.Level = _levelLoaded;
			}
			else
			{
				_levelLoaded = BlackBoard.Instance.Level;
			}

			// Horizontal levels turn off the inherited centerToPosition and set the quad
			// material's _Alpha to 1.
			if (_levelLoaded.isHorizontalInOut)
				ChangeBoardBehaviourToHorizontal();

			bool isDevelop = false;
			try
			{
				isDevelop = LoadBoard();
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError(ex);
				throw new NullReferenceException();
			}

			yield return StartCoroutine(LoadLayout(isDevelop));
		}

		private void ChangeBoardBehaviourToHorizontal()
		{
			centerToPosition = false;

			SWGame.Instance.quadRenderer.material.SetFloat("_Alpha", 1f);
		}

		/// <summary>
		/// levelNumber is one-based, so level 1 is requested as index 0. Event chapters and planet
		/// chapters use different lookups into the same level collection.
		/// </summary>
		private AbstractLevel GetLevel(string levelsSet = null)
		{
			if (DordaTo.Instance.gameChapters[chapter] is Core.Json.Levels.EventChapter)
				return Core.Json.Levels.LevelDataController.GetEventLevel(DordaTo.Instance.gameLevels, chapter, (levelNumber - 1), levelsSet);

			return Core.Json.Levels.LevelDataController.GetPlanetLevel(DordaTo.Instance.gameLevels, chapter, (levelNumber - 1), levelsSet);
		}

		private bool LoadBoard()
		{
			MultiBoardLevel boardLevel = FindObjectOfType<MultiBoardLevel>();


			// The persisted file <persistent path><chapter>/<description>.json takes precedence.
			// An empty or missing result falls back to the Resources prefab
			// Game/Puzzles/Levels/<chapter>/<description>. Either way, the FindObjectOfType result
			// above is replaced.
			string filePath = DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter;
			string data = ExternalDataController.LoadDataInPath(filePath + "/", _levelLoaded.description + ".json", false);

			if (string.IsNullOrEmpty(data))
			{
				filePath = $"Game/Puzzles/Levels/{chapter}/{_levelLoaded.description}";
				boardLevel = Instantiate(Resources.Load(filePath) as GameObject).GetComponent<MultiBoardLevel>();
			}
			else
			{
				LevelInfo level = LevelInfo.CreateLevelFromString(data);
				Dictionary<string, GameObject> prefabsNamedRead = LevelLayoutEditor.Data.Utils.CreatePrefabsFromNames(level.GetRequiredPrefabs());
				GameObject boardLevelS = level.ToGameObject(_levelLoaded.description, prefabsNamedRead);
				boardLevel = boardLevelS.GetComponent<MultiBoardLevel>();
			}

			boardLevel.transform.parent = Match3Manager.Instance.boardVisualContainer;
			boardLevel.transform.localPosition = Vector3.zero;

			// The override key is set only when the level marks the stable board as overridden.
			// Otherwise the special case is an empty string.
			SWGame.Instance.Logic.StableBoardSpecialCase = _levelLoaded.stableBoardOverrided ? _levelLoaded.stableBoardOverrideKey : string.Empty;
			// UnityEngine.Random.Range with ints excludes its upper bound, so "[X]" becomes a
			// number from 1 to musicQuantity. With musicQuantity 3, the key gets 1, 2 or 3.
			string newKey = _levelLoaded.musicKey.Replace("[X]", UnityEngine.Random.Range(1, _levelLoaded.musicQuantity + 1).ToString());
			SWGame.Instance.Logic.MusicKey = newKey;
			SWGame.Instance.Logic.ReproduceLevelMusicClip();

			if (boardLevel != null)
			{
				Board actBoard = null;
				GameObject aux = null;
				// c counts only children that carry a Board. So levelPosition is the board's index
				// among Board children, and it selects that board's entry in _levelLoaded.puzzle.
				// Other children are skipped without using up an index.
				int c = 0;
				for (int i = 0; i < boardLevel.transform.childCount; i++)
				{
					aux = boardLevel.transform.GetChild(i).gameObject;
					if (aux != null)
					{
						actBoard = aux.GetComponent<Board>();
						if (actBoard != null)
						{
							actBoard.levelPosition = c;

							string path = $"Game/Puzzles/Backgrounds/{_levelLoaded.puzzle[actBoard.levelPosition].boardBackground}";
							GameObject _levelBackground = Resources.Load(path) as GameObject;
							if (_levelBackground != null)
							{
								GameObject obj = Instantiate(_levelBackground);
								if (obj != null)
								{
									var script = obj.GetComponent<BoardPieceRenderer>();
									Color targetColor = DordaTo.Instance.configuration.progression.GetColorBackground(_levelLoaded.puzzle[actBoard.levelPosition].boardColor);
									script.SetColor(targetColor);
									actBoard.OverrideBoardPieceBackgrounds(script.gameObject);

									// After the board takes over the background pieces, the
									// renderer object is reparented under fxPool.
									script.transform.SetParent(Match3Manager.Instance.fxPool);
								}
								else
									Debug.LogError($"Unable to instantiate BoardBackground [{path}]");
							}
							else
								Debug.LogError($"Unable to find BoardBackground resource [{path}]");


							c++;
							Match3Manager.Instance.logic.multiLevels.Add(aux);

							MultipleWinConditions multipleWinConditions = actBoard.transform.GetComponentInChildren<MultipleWinConditions>();
							LoseMoves loseCondition = actBoard.transform.GetComponentInChildren<LoseMoves>();


							// The prefab's existing win conditions are cleared and their child
							// objects destroyed before the level's Objectives are applied to this
							// board.
							multipleWinConditions.winConditionsList.Clear();
							foreach (Transform tr in multipleWinConditions.transform)
							{
								Destroy(tr.gameObject);
							}


							LoadWinConditions(multipleWinConditions, _levelLoaded.puzzle[actBoard.levelPosition].Objectives);
							LoadLoseConditions(loseCondition, _levelLoaded);
						}
					}
				}
			}

			if (Match3Manager.Instance.logic.multiLevels != null && Match3Manager.Instance.logic.multiLevels.Count > 0)
			{
				// Only the first board is placed at the container origin. The others keep their
				// prefab positions.
				GameObject lvlFinal = Match3Manager.Instance.logic.multiLevels[0];
				lvlFinal.transform.localPosition = Vector3.zero;

			}

			// Every path returns false, so LoadLayout always receives isDevelop as false.
			return false;
		}

		private void LoadWinConditions(MultipleWinConditions multipleWinCondition, Dictionary<string, AbstractWinConditionSerializer> winConditions)
		{
			// Each serializer writes its own condition into the board's MultipleWinConditions
			// using the shared game sprites. The dictionary keys are not read.
			foreach (KeyValuePair<string, AbstractWinConditionSerializer> item in winConditions)
			{
				if (!StarWarsUtils.IsInstanceValid)
				{
					Debug.Log(StarWarsUtils.Instance);
				}
				item.Value.UpdateWinCondition(multipleWinCondition, DordaTo.Instance.atlasLoader.gameSprites);
			}
		}

		private void LoadLoseConditions(LoseMoves loseCondition, AbstractLevel planetLevel)
		{

			// StartMoves is movesToComplete plus the offset for the current difficulty. For
			// example, 20 plus a movesOffsetEasy of 5 gives 25 on Normal. Min adds nothing, and
			// any other value leaves StartMoves unchanged. RemainingMoves is then reset to match.
			switch (BlackBoard.Instance.Difficulty)
			{
				case BlackBoard.DifficultEnum.Normal:
					loseCondition.StartMoves = planetLevel.movesToComplete + planetLevel.movesOffsetEasy;
					break;
				case BlackBoard.DifficultEnum.Expert:
					loseCondition.StartMoves = planetLevel.movesToComplete + planetLevel.movesOffsetMedium;
					break;
				case BlackBoard.DifficultEnum.Master:
					loseCondition.StartMoves = planetLevel.movesToComplete + planetLevel.movesOffsetMaster;
					break;
				case BlackBoard.DifficultEnum.Min:
					loseCondition.StartMoves = planetLevel.movesToComplete;
					break;
			}

			loseCondition.RemainingMoves = loseCondition.StartMoves;
		}

		private IEnumerator LoadLayout(bool isDevelop)
		{
			bool isLoading = false;

			ObnoNex.Game.WorldRepresentation.Layout.BaseLayout baseLayout = GameObject.FindObjectOfType<ObnoNex.Game.WorldRepresentation.Layout.BaseLayout>();
			// A chapter layout is built only when the scene has none and isDevelop is false.
			// Otherwise the else branch instantiates EmptyWorld, which replaces a layout found in
			// the scene whenever that prefab loads.
			if (baseLayout == null && !isDevelop)
			{
				bundle = $"layouts/{BlackBoard.Instance.chapterName.ToLower()}";

				GameObject prefabToInstantiate = null;
				if (DordaTo.Instance.configuration.assetBundles.IsLayoutExcluded(bundle))
				{
					prefabToInstantiate = Resources.Load(_levelLoaded.layoutPrefab) as GameObject;
					if (prefabToInstantiate != null)
						baseLayout = Instantiate(prefabToInstantiate).GetComponent<ObnoNex.Game.WorldRepresentation.Layout.BaseLayout>();
				}
				else
				{
					// isAssetBundle tells OnDestroy to unload the bundle. isLoading stays true
					// until the callback runs, and the loop below waits for it in case the
					// callback arrives after the yielded wait has returned.
					isAssetBundle = true;
					isLoading = true;
					yield return StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, _levelLoaded.layoutPrefab, (obj) =>
					{
						if (obj != null)
							baseLayout = Instantiate(obj, this.transform.position, this.transform.rotation).GetComponent<ObnoNex.Game.WorldRepresentation.Layout.BaseLayout>();
						isLoading = false;
					});
				}
				while (isLoading)
				{
					yield return null;
				}

				// Characters for the loaded level are loaded before the layout is initialized.
				yield return StartCoroutine(LoadCharacters(baseLayout));

				baseLayout.Initialize();

			}
			else
			{
				string script = "EmptyWorld";

				GameObject prefabToInstantiate = Resources.Load(script) as GameObject;
				if (prefabToInstantiate != null)
				{
					baseLayout = Instantiate(prefabToInstantiate).GetComponent<ObnoNex.Game.WorldRepresentation.Layout.BaseLayout>();
					baseLayout.Initialize();
				}
			}

			SWGame.Instance.Layout = baseLayout;
		}

		private IEnumerator LoadCharacters(ObnoNex.Game.WorldRepresentation.Layout.BaseLayout baseLayout)
		{
			yield return StartCoroutine(baseLayout.LoadNextCharacters(_levelLoaded, null));
		}

		void OnDestroy()
		{
			// The bundle stays loaded across a restart. BlackBoard's validity is checked before
			// its Instance is read.
			if (BlackBoard.IsInstanceValid && !BlackBoard.Instance.isRestart && isAssetBundle)
			{
				AssetBundleDownloadManager.UnloadAssetBundle(bundle);
			}
		}
	}
}
