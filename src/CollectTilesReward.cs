/*
 * Flies a tile icon from a map level node to a mission target and then schedules its own removal.
 * Execute first resolves the start point (the node projected into the window camera's space) and
 * the end point (the missions button or a mission entry in the open popup). It then spawns a
 * particle or sprite prefab, applies an atlas sprite to it, and tweens it along a three-point
 * path. EndMovement ends every path that gets past instantiation: it destroys this object after a
 * delay and raises OnFinishedMovement. OnDestroy releases the cloned material and the spawned
 * object.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UI.DisplayMessage;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;

public class CollectTilesReward : MonoBehaviour
{
	#region Events
	/// <summary>
	/// Raised from EndMovement on both success and texture failure. It is not raised when no object
	/// could be spawned.
	/// </summary>
	public static Action OnFinishedMovement;
	#endregion
	#region Inspector

	[Header("References")]
	public GameObject particlePrefab;
	public GameObject spritePrefab;

	[Header("Configuration")]
	public ObjectType objectType;
	public MovementMode movementMode;
	public float timeToReach = 1f;
	public float timeToDestroyAfterReach = 2f;
	public PathType pathType = PathType.CatmullRom;
	public PathMode pathMode = PathMode.Full3D;
	public Ease ease = Ease.InCubic;
	public string sfxWhenReach;
	#endregion

	#region Private Variables

	/// <summary>
	/// Per-instance clone of the particle renderer's material, kept so OnDestroy can free it.
	/// </summary>
	private Material tileMaterialInstance;
	private GameObject gameObjectInstance;

	#endregion

	#region MonoBehaviour
	private void OnDestroy()
	{
		if (tileMaterialInstance != null)
		{
			Destroy(tileMaterialInstance);
		}

		if(gameObjectInstance!= null)
		{
			Destroy(gameObjectInstance);
		}
	}
	#endregion

	#region Setup Methods
	/// <summary>
	/// initNodelevelNumber is 1-based; any value of 0 or less means "use the current level from
	/// BlackBoard". If the spawned object is null, the method returns without calling EndMovement.
	/// </summary>
	public void Execute(string tileTextureName, string missionId=null, int initNodelevelNumber=-1)
	{
		GetInitEndPosition(missionId, out Vector3 nodePosition, out Vector3 buttonPosition, initNodelevelNumber);

		gameObjectInstance = InstantiateObjectToMove(nodePosition);
		if (gameObjectInstance == null)
		{
			return;
		}

		if (!SetTexture(gameObjectInstance, tileTextureName))
		{
			EndMovement();
			return;
		}

		// The midpoint is nudged 0.5 on x to bow the curved path sideways. For example, node
		// (0,0,0) and button (2,4,0) give a middle of (1.5,2,0).
		Vector3 middle = Vector3.Lerp(nodePosition, buttonPosition, 0.5f);
		middle = new Vector3(middle.x + 0.5f, middle.y, middle.z);

		gameObjectInstance.transform.DOPath(new Vector3[] {nodePosition, middle, buttonPosition}, timeToReach, pathType, pathMode)
			.SetEase(ease)
			.OnComplete(() =>
			{
				if (!String.IsNullOrEmpty(sfxWhenReach))
				{
					AudioEventsBroadcaster.SendAudioEvent(sfxWhenReach, MasterSoundManager.EventOption.PLAY);
				}

				EndMovement();
			});
	}
	#endregion

	#region Class Methods
	/// <summary>
	/// Returns null when objectType is neither PARTICLE nor SPRITE.
	/// </summary>
	private GameObject InstantiateObjectToMove(Vector3 initPos)
	{
		GameObject gameObjectInstance = null;

		if(objectType == ObjectType.PARTICLE)
		{
			gameObjectInstance = Instantiate(particlePrefab,initPos, particlePrefab.transform.localRotation); 
		}
		else if (objectType == ObjectType.SPRITE)
		{
			gameObjectInstance = Instantiate(spritePrefab, initPos, spritePrefab.transform.localRotation);
		}

		return gameObjectInstance;
	}

	private bool SetTexture(GameObject gameObjectInstance, string tileTextureName)
	{
		bool isTextureSetted = false;

		if (objectType == ObjectType.PARTICLE)
		{ 
			isTextureSetted = SetTextureInParticleSystem(gameObjectInstance, tileTextureName);
		}
		else if (objectType == ObjectType.SPRITE)
		{
			isTextureSetted = SetTextureInSprite(gameObjectInstance, tileTextureName);
		}

		return isTextureSetted;
	}

	/// <summary>
	/// The node index is zero-based, so a level number of 5 selects button index 4. The node's
	/// world position goes through the map camera to screen space and back out through the window
	/// canvas camera, so the tween runs in UI space.
	/// </summary>
	private void GetInitEndPosition(string missionId, out Vector3 nodePosition, out Vector3 buttonPosition, int initNodelevelNumber)
	{
		// Find level node position
		int nodeIndex = ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.LevelNumber - 1;
		if (initNodelevelNumber> 0)
		{
			nodeIndex = initNodelevelNumber - 1;
		}
		Camera windowCamera = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Canvas.worldCamera;
		Camera worldCamera = ElmeNex.Core.Utils.Singleton<MapController>.Instance.cameraMap;
		AbstractLevelButton levelButton = ElmeNex.Core.Utils.Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(nodeIndex);
		nodePosition = windowCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(levelButton.transform.position));

		// Find mission button position
		if (movementMode == MovementMode.GOTOMISSIONSBUTTON)
		{
			buttonPosition = GetEndPosition_GoToMissionsButton(nodePosition);
		}
		else
		{
			buttonPosition = GetEndPosition_GoToMission(missionId, nodePosition);
		}
	}

	/// <summary>
	/// Keeps the node's z so the whole path stays in one depth plane. Returns Vector3.zero if the
	/// icon is missing.
	/// </summary>
	private Vector3 GetEndPosition_GoToMissionsButton(Vector3 nodePosition)
	{
		MapMainViewConfigurator mapMainViewConfigurator = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
		GameObject missionButton = mapMainViewConfigurator.missionsButtonIcon;

		if (missionButton == null)
		{
			return Vector3.zero;
		}

		Vector3 targetPosition = missionButton.transform.position;

		return new Vector3(targetPosition.x, targetPosition.y, nodePosition.z);
	}

	/// <summary>
	/// Returns Vector3.zero when the current popup is not the missions popup.
	/// </summary>
	private Vector3 GetEndPosition_GoToMission(string missionId, Vector3 nodePosition)
	{
		MissionsPopupWindowLogic missionsPopupWindowLogic = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;
		if (missionsPopupWindowLogic == null)
		{
			return Vector3.zero;
		}

		Vector3 targetPosition = missionsPopupWindowLogic.GetMissionButtonCollectTileTargetPosition(missionId);

		return new Vector3(targetPosition.x, targetPosition.y, nodePosition.z);
	}

	/// <summary>
	/// Points a cloned material at the sprite's region of its atlas so the particles show only that
	/// tile. For a 1024x1024 atlas and a sprite rect at (256,512) sized 128x128, scale is
	/// (0.125,0.125) and offset is (0.25,0.5). Cloning keeps the prefab's shared material
	/// unchanged.
	/// </summary>
	private bool SetTextureInParticleSystem(GameObject particleGameObject, string spriteName) {
		ParticleSystem particleSystem = particleGameObject.GetComponent<ParticleSystem>();

		if (particleSystem == null) {
			return false;
		}

		ParticleSystemRenderer particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();

		if (particleSystemRenderer == null) {
			return false;
		}

		Sprite sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName + ".png");

		if (sprite == null) {
			return false;
		}

		tileMaterialInstance = Instantiate(particleSystemRenderer.material);
		particleSystemRenderer.material = tileMaterialInstance;
		Texture2D atlasTexture = sprite.texture;
		Rect spriteRect = sprite.textureRect;
		tileMaterialInstance.mainTexture = atlasTexture;
		tileMaterialInstance.mainTextureScale = new Vector2(spriteRect.width / atlasTexture.width, spriteRect.height / atlasTexture.height);
		tileMaterialInstance.mainTextureOffset = new Vector2(spriteRect.x / atlasTexture.width, spriteRect.y / atlasTexture.height);


		return true;
	}

	private bool SetTextureInSprite(GameObject particleGameObject, string spriteName) {
		// Uses the first SpriteRenderer found on the object or its children.
		SpriteRenderer spriteRenderer = particleGameObject.GetComponentInChildren<SpriteRenderer>();

		if (spriteRenderer == null) {
			return false;
		}

		Sprite sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName + ".png");

		if (sprite == null) {
			return false;
		}

		spriteRenderer.sprite = sprite;

		return true;
	}

	private void EndMovement()
	{
		// Destroys this component's object, not the moving instance; that instance is removed by
		// OnDestroy when this object goes.
		Destroy(gameObject, timeToDestroyAfterReach);
		if (OnFinishedMovement != null)
		{
			OnFinishedMovement();
		}
	}
	#endregion
}
