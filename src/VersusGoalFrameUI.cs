using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using AssetBundles;

/// <summary>
/// Goal frame for versus levels. It shows the portraits of both players, whose turn
/// it is and the counter of remaining tiles.
/// </summary>
public class VersusGoalFrameUI : MonoBehaviour
{
	/// <summary>
	/// Appended to a player key to look up its portrait sprite name.
	/// </summary>
	const string VS_KEY = "Vs";
	/// <summary>
	/// Suffix added to the portrait name to find its inactive variant.
	/// </summary>
	const string VS_KEY_OFF = "_BN";
	const int PLAYER_1_INDEX = 0;
	const int PLAYER_2_INDEX = 1;

	[Header("References")]
	public RectTransform			separator;
	public GameObject				check;
	public Image					tileIcon;

	[Header("Players Config")]
	public VersusPlayerConfig[]		playersConfig;
	public TextMeshProUGUI			playerTilesRemainingCount;
	public Image 					tickCompleted;

	private Sprite[] 				gameAtlas;

	// Current percent to win
	private float percentToWin;
	private PortraitAtlasLoader		portraitAtlas;
	private Animator 				anim;

	[Header("Animation")]
	public string player1OnAnimatorState = "Versus_P1_On";
	public string player2OnAnimatorState = "Versus_P2_On";
	private bool firsTurn = true;

	void Awake()
	{
		anim = GetComponent<Animator>();
	}

	/// <summary>
	/// Portraits load in the background; the counter and first turn are set straight away.
	/// </summary>
	public void InitComponent(string[] playerKeys, int currentTilesToReach)
	{
		// The coroutine may finish after the calls below, so portrait sprites appear later than
		// the turn state.
		StartCoroutine(LoadPortraitAtlas(playerKeys));

		// Initialize counter with Player turn number
		UpdateCounter(currentTilesToReach.ToString());

		/// We are assuming these lvl always start with the player inicially
		/// if that is not the case, we need to do a config or use other algorithm to caculate
		/// the current turn
		BattleController_OnTurnChanged(BattleController.TurnStates.playerTurn);

		AbstractWinCondition.OnUpdateGoalInfo += AbstractWinCondition_OnUpdateGoalInfo;

		// Both handlers are removed in OnDestroy; calling InitComponent twice would subscribe them
		// twice.
		BattleController.OnTurnChanged += BattleController_OnTurnChanged;
	}

	private IEnumerator LoadPortraitAtlas(string[] playerKeys)
	{
		// The bundle name depends on the user's current map, lower-cased.
		string bundle = "textures/atlas/portrait/" +
						Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower();

		if(!Singleton<DordaTo>.Instance.configuration.
		assetBundles.IsAtlasExcluded(bundle))
		{
			// Waits in 0.1 second steps until the manifest is downloaded, unless bundles are
			// simulated in the editor.
			while(!Singleton<GalsaTec>.Instance.ManifestDownloaded
			&& !GalsaTec.SimulateAssetBundleInEditor)
			{
				yield return new WaitForSeconds(0.1f);
			}

			// On a restart the asset is loaded at once; otherwise it is awaited asynchronously.
			if(Singleton<BlackBoard>.Instance.isRestart)
			{
				portraitAtlas = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle,
								"PortraitAtlas", null).GetComponent<PortraitAtlasLoader>();
			}
			else
			{
				yield return Singleton<StarWarsUtils>.Instance.
				WaitGetAssetFromBundleAsync<GameObject>(bundle, "PortraitAtlas",
				delegate(GameObject obj)
				{
					portraitAtlas = obj.GetComponent<PortraitAtlasLoader>();
				});
			}
		}
		else
		{
			// Excluded atlases come from Resources instead of a bundle.
			portraitAtlas = (Resources.Load("PortraitAtlas") as GameObject).GetComponent<PortraitAtlasLoader>();
		}

		// Player keys map to config slots by index; empty keys and indexes beyond playersConfig
		// are skipped.
		for(int i = 0; i < playerKeys.Length; i++)
		{
			string playerKey = playerKeys[i];

			if(!string.IsNullOrEmpty(playerKey))
			{
				VersusPlayerConfig playerConfig = GetPlayerConfig(i);

				if(playerConfig != null)
				{
					string basePortraitSpriteName = Singleton<DordaTo>.Instance.configuration
						.settings.GetSpriteNameFromKey(playerKey + VS_KEY);

					// Names are stored without the extension so they match the comparison in
					// GetPortraitSpriteFromAtlas.
					basePortraitSpriteName = basePortraitSpriteName.Replace(".png", string.Empty);

					if(!string.IsNullOrEmpty(basePortraitSpriteName))
					{
						if(playerConfig.portraitOn != null)
						{
							playerConfig.portraitOn.sprite = GetPortraitSpriteFromAtlas(basePortraitSpriteName);
						}

						if(playerConfig.portraitOff != null)
						{
							playerConfig.portraitOff.sprite = GetPortraitSpriteFromAtlas(basePortraitSpriteName + VS_KEY_OFF);
						}
					}
				}
			}
		}

		// Portraits are set to white after loading, in every slot, including those without a key.
		if(playersConfig != null)
		{
			for(int i = 0; i < playersConfig.Length; i++)
			{
				if(playersConfig[i].portraitOn != null)
				{
					playersConfig[i].portraitOn.color = Color.white;
				}

				if(playersConfig[i].portraitOff != null)
				{
					playersConfig[i].portraitOff.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Matches by name ignoring case and any ".png"; returns null when nothing matches.
	/// </summary>
	public Sprite GetPortraitSpriteFromAtlas(string spriteName)
	{
		string spriteNameCompare = spriteName.ToLower().Replace(".png", string.Empty);
		string iterateSpriteName;
		
		// portraitAtlas must already be loaded before this is called.
		foreach(Sprite item in portraitAtlas.sprites)
		{			
			iterateSpriteName = item.name.ToLower().Replace(".png", string.Empty);

			if(iterateSpriteName == spriteNameCompare)
			{
				return item;
			}
		}

		return null;
	}

	void OnDestroy()
	{
		AbstractWinCondition.OnUpdateGoalInfo -= AbstractWinCondition_OnUpdateGoalInfo;
		BattleController.OnTurnChanged -= BattleController_OnTurnChanged;

		AssetBundleDownloadManager.UnloadAssetBundle("textures/atlas/pack1");
	}

	/// <summary>
	/// Update the counter based on new info
	/// </summary>
	/// <param name="winCondition">Win condition referenced.</param>
	/// <param name="newPercentage">New remainingTile of win condition.</param>
	/// <param name="variation">Variation.</param>
	/// <param name="arg4">Argument4.</param>
	void AbstractWinCondition_OnUpdateGoalInfo (AbstractWinCondition winCondition, string newPercentage, string variation, AbstractTile arg4)
	{
		SWBattleModeWinCondition winBattleCondition = winCondition as SWBattleModeWinCondition;

		// We only update the counter if we use SWBattleModeWinCondition winCondition,
		// otherwhise old goal frame gets updated
		if(winBattleCondition != null)
		{
			UpdateCounter(newPercentage);
		}
	}

	/// <summary>
	/// Raises the turn change event.
	/// </summary>
	/// <param name="obj">Object.</param>
	void BattleController_OnTurnChanged (BattleController.TurnStates obj)
	{
		// Without an Animator, portraits are switched directly every turn.
		if(anim == null)
		{
			// Default deactivate/activate players
			ChangePlayerActivation(obj);
		}
		else
		{
			// In order to avoid a possible flick of player 2 first turn. We deActivate anim and
			// activate directly the the desired player.
			if(firsTurn)
			{
				anim.enabled = false;
				ChangePlayerActivation(obj);
			}
			// Animate turn change
			else
			{
				// Later turns switch the Animator back on and play the turn animation.
				anim.enabled = true;
				AnimateVersusPlayers(obj);
			}
		}

		// Cleared after the first call, so only the call from InitComponent takes the direct path.
		firsTurn = false;
	}

	private void ChangePlayerActivation(BattleController.TurnStates obj)
	{
		VersusPlayerConfig playerConfig = GetPlayerConfig(PLAYER_1_INDEX);
		VersusPlayerConfig versusPlayerConfig = GetPlayerConfig(PLAYER_2_INDEX);

		if(playerConfig != null && versusPlayerConfig != null)
		{
			GameObject gameObjectPortraitOn = playerConfig.gameObjectOn;
			GameObject gameObjectPortraitOff = playerConfig.gameObjectOff;

			GameObject versusGameObjectPortraitOn = versusPlayerConfig.gameObjectOn;
			GameObject versusGameObjectPortraitOff = versusPlayerConfig.gameObjectOff;

			// Nothing changes unless all four portrait objects are assigned.
			if(gameObjectPortraitOn != null && gameObjectPortraitOff != null &&
			versusGameObjectPortraitOn != null && versusGameObjectPortraitOff != null)
			{
				switch (obj) 
				{

					case BattleController.TurnStates.playerTurn:

						gameObjectPortraitOn.SetActive(true);
						gameObjectPortraitOff.SetActive(false);

						versusGameObjectPortraitOn.SetActive(false);
						versusGameObjectPortraitOff.SetActive(true);

						break;

					case BattleController.TurnStates.enemyTurn:

						gameObjectPortraitOn.SetActive(false);
						gameObjectPortraitOff.SetActive(true);

						versusGameObjectPortraitOn.SetActive(true);
						versusGameObjectPortraitOff.SetActive(false);

						break;

					default:
						break;
				}
			}
		}
	}

	private void AnimateVersusPlayers(BattleController.TurnStates obj)
	{
		switch (obj)
		{
			case BattleController.TurnStates.playerTurn:				
				anim.Play(player1OnAnimatorState);
				break;

			case BattleController.TurnStates.enemyTurn:				
				anim.Play(player2OnAnimatorState);				
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Updates the counter.
	/// </summary>
	/// <param name="newCount">New count.</param>
	void UpdateCounter(string newCount)
	{
		// The starting value is replaced by TryParse; a non-numeric string leaves the display as
		// it was.
		int count = -100;
		if(int.TryParse(newCount, out count))
		{
			playerTilesRemainingCount.text = newCount;
			// Zero or a negative count hides the number and shows the completed tick.
			playerTilesRemainingCount.gameObject.SetActive(count > 0);
			tickCompleted.gameObject.SetActive (count <= 0);
		}
	}

	/// <summary>
	/// Returns the player config object based on index
	/// </summary>
	/// <returns>The player config.</returns>
	/// <param name="index">Index.</param>
	VersusPlayerConfig GetPlayerConfig(int index)
	{
		// Out-of-range indexes give null instead of throwing.
		if(index < 0 || index >= playersConfig.Length)
		{
			return null;
		}

		return playersConfig[index];
	}

}
