/*
 * Fills a mission panel from the first active collect-tile mission for the chapter and level
 * stored on the BlackBoard singleton. It shows the character portrait, the XP gained, the tile
 * icon, a fill bar and a "collected/needed" label. ShowMissionsInfo fetches the missions from the
 * missions manager and writes only into the serialized UI fields that are assigned. It skips any
 * field left empty in the inspector. Only the first mission and the first tile type are ever
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Json.MissionsV2.CustomMissions;
using UnityEngine.UI;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;

public class CollectMissionUIWrapper : MonoBehaviour
{

	[Header ("Mission References")]
	public Image missionImage;
	public TextMeshProUGUI missionExperience;
	public Image missionTileImage;
    public Image missionPercentageImage;
    public Text missionPercentageLabel;
    public Text missionDescription;
	public void ShowMissionsInfo() 
    {
		string chapterName = Singleton<BlackBoard>.Instance.chapterName;
		int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
		List<MissionCollectTiles> missionsDatas = Singleton<DordaTo>.Instance.missionsManager.GetActiveCollectTileMissionsForLevel (chapterName, levelNumber, true);
		// Returning here leaves every UI field with whatever values it had before. The same holds
		// for the later early returns.
		if (missionsDatas == null || missionsDatas.Count == 0) {
			return;
		}
		MissionCollectTiles mission = missionsDatas [0];
		if (mission == null) {
			return;
		}
		float percentageCompleted = mission.GetPercentageCompleted ();
		List<CollectTileData> tileTypesToCollect = mission.tileTypesToCollect;
		if (tileTypesToCollect == null || tileTypesToCollect.Count == 0) {
			return;
		}
		CollectTileData collectTileData = tileTypesToCollect [0];
		int tilesToCollect = collectTileData.count;
		// The count stays 0 when nothing has been collected yet. For example, 3 collected of 10
		// needed shows "3/10", and none collected shows "0/10".
		int tilesCollected = 0;
		List<CollectTileData> tileTypesCollected = mission.GetTileTypesCollected ();
		if (tileTypesCollected != null && tileTypesCollected.Count > 0) {
			CollectTileData tileCollected = tileTypesCollected [0];
			tilesCollected = tileCollected.count;
		}

		//Set Character
		string characterAvatarSpriteName = mission.Character.coinIcon;
		Sprite uiSprite = Singleton<MapController>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas (characterAvatarSpriteName);
		int characterLevel = mission.Character.GetLevel ();

		if (missionImage != null) {
			missionImage.sprite = uiSprite;
		}

		if (missionExperience != null) {
			missionExperience.text = "+" + mission.XPObtained;
		}

		//Set Tile
		if (missionTileImage != null) {
			// The tile's icon name is stored without an extension, so ".png" is appended before
			// the atlas lookup.
			missionTileImage.sprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas (collectTileData.icon + ".png");  
		}

		if (missionPercentageImage != null) {
			// Unity clamps fillAmount to the 0–1 range.
			missionPercentageImage.fillAmount = percentageCompleted;
		}
		if (missionPercentageLabel != null) {
			missionPercentageLabel.text = tilesCollected + "/" + tilesToCollect;
		}
        if (missionDescription != null) {
            missionDescription.text = mission.GetDescription();
        }
	}
}
