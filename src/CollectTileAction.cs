/*
 * Tracks how many tiles of one type and colour are destroyed and shows that progress on a UI
 * counter that follows the character. A CheckDestroyTiles instance, set up from the runtime data,
 * reports each destroyed tile and the moment the target is reached. Each reported tile spawns a
 * fake tile that flies to the counter. The counter updates as each fake tile lands, and the action
 * finishes only after every flight has landed. The counter is created when the game UI signals it
 * is ready, and it is hidden or shown as the action exits or enters. Game end and a permanent-hide
 * flag stop further updates.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using ObnoNex.Utils;
using UnityEngine;

public class CollectTileAction : AbstractAction, IUICounterOwner
{   
    protected UICounter uiCounter;
    /// <summary>
    /// Holds the live progress, in TileData, that the counter and SetCollectorValue read and write.
    /// </summary>
    protected CheckDestroyTiles destroyChecker = new CheckDestroyTiles();
    /// <summary>
    /// Counts fake tiles still flying to the counter. WaitUntilReach will not finish while this is
    /// above zero.
    /// </summary>
    private int pendingTiles = 0;
    
    private bool gameEnded = false;
    private bool hideUi = false;
    
    public CollectTileActionData editorData = new CollectTileActionData();
    protected CollectTileActionData Data { get { return (CollectTileActionData)data;} }

    public CollectTileAction() : base() { }
    
    public override void InitComponent()
    {
        base.InitComponent();
        
        // The checker is given the runtime destroyData, which the data copy shares with
        // editorData, so progress shows up in both.
        destroyChecker.Init(Data.destroyData);
        destroyChecker.OnTileDestroyed += HandleOnTileDestroyed;
        destroyChecker.OnFullDestroyed += HandleOnFullDestroyed;
		
		// Registers a "Collect" search with the scene's AI controller. FindObjectOfType returns
		// null when there is none, and this call then throws.
		AISearchController ai = FindObjectOfType<AISearchController>();
		ai.AddLevelAISearch("Collect");

        ObjetiveHelper objetive = gameObject.GetComponent<ObjetiveHelper>();
        // An existing ObjetiveHelper is kept untouched. The objective is set only on one added
        // here.
        if(objetive == null)
        {
            objetive = gameObject.AddComponent<ObjetiveHelper>();
            objetive.SetObjetive(GetObjectiveTiles());
        }
        
        // These events are static, so DestroyComponent removes each handler to keep events from
        // calling into a destroyed component.
        GameUiController.OnSWUiInitialized += OnSWUiInitialized;
        
        Match3Logic.OnWinGame += Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame += Match3Logic_OnEndGame;
    }

    public List<ObjectiveTileData> GetObjectiveTiles()
    {
        return new List<ObjectiveTileData>()
        {
            new ObjectiveTileData(
                Data.destroyData.tileType,
                Data.destroyData.tileColor,
                1
            )
        };
    }

    public override void InitData()
    {
        data = new CollectTileActionData(editorData);
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        destroyChecker.OnTileDestroyed -= HandleOnTileDestroyed;
        destroyChecker.OnFullDestroyed -= HandleOnFullDestroyed;
        destroyChecker.Destroy();

        GameUiController.OnSWUiInitialized -= OnSWUiInitialized;
        
        Match3Logic.OnWinGame -= Match3Logic_OnEndGame;
        Match3Logic.OnLoseGame -= Match3Logic_OnEndGame;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Entering marks the action as not pending and shows the counter unless it was hidden for
        // good. OnExit does the reverse.
        SetPendingAction(false);
        
        BlockUI(false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
    
    public override void OnExit()
    {
        base.OnExit();
        SetPendingAction(true);
        
        BlockUI(true);
    }

    public UICounter GetUICounter()
    {
        return uiCounter;
    }

    public void HideUIPermanently()
    {
        hideUi = true;
    }
    
    private void Match3Logic_OnEndGame()
    {
        gameEnded = true;
    }

    private void HandleOnTileDestroyed(DestroyTilesPair pair, AbstractTile tile)
    {
        if(gameEnded)
            return;

        // Tiles destroyed before the counter exists, before initiation, or while hidden are not
        // flown and do not update the counter here.
        if (IsInitiated && !hideUi && uiCounter != null)
        {
            pendingTiles++;
            Vector3 destinyPos = uiCounter.transform.position;
            // The counter sits in UI space. Its position goes through the UI camera to screen
            // space and then through the game camera to a world point that the fake tile can move
            // to.
            Vector3 destPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(Singleton<SWGame>.Instance.UI.uiCamera.WorldToScreenPoint(destinyPos));
            StarWarsUtils.TweenMoveProperties tweenProp = new StarWarsUtils.TweenMoveProperties();
            Singleton<StarWarsUtils>.Instance.CreateFakeTileAndMoveTo(tile, destPos, tweenProp,
                (fakeTile) => { },
                (fakeTile) =>
                {
                    // The landing callback both releases the pending count and updates the counter
                    // text, so the text lags each destruction until its fake tile arrives.
                    pendingTiles--;
                    UpdateUICounter(pair);
                });
        }
    }

    public void SetCollectorValue(int _current, int _total = -1)
    {
        int current = _current;
        // A total of -1 keeps the current target. For example, SetCollectorValue(3) with number 10
        // shows "3/10" and a progress of 0.3.
        int total = (_total != -1 ? _total : destroyChecker.TileData.number);

        UpdateUICounter(current, total);
        destroyChecker.TileData.current = current;
        destroyChecker.TileData.number = total;
    }

    private void HandleOnFullDestroyed(DestroyTilesPair pair, AbstractTile tile)
    {
        // Unity's overloaded equality makes this false once the component is destroyed, which
        // keeps StartCoroutine from running on a dead object.
        if(this != null)
            StartCoroutine(WaitUntilReach());
    }
    
    private IEnumerator WaitUntilReach()
    {
        BlockUI(true);
        
        // Waits for every flying tile to land and for the action to be executing before it
        // finishes.
        while (pendingTiles > 0 || !executing)
            yield return null;
        RaiseOnFinishAction();
    }
    
    private void OnSWUiInitialized()
    {
        CreateUIPanel();
    }
    
    private void UpdateUICounter(DestroyTilesPair pair)
    {
        UpdateUICounter(pair.current, pair.number);
    }
    
    private void UpdateUICounter(int current, int number)
    {
        // Needs uiCounter to exist. Progress is the plain ratio current/number.
        uiCounter.SetText(string.Format("{0}/{1}", current, number));
        uiCounter.SetProgress((float)current / (float)number);
    }

    private void CreateUIPanel()
    {
        // Loads the counter prefab named "UICounter" from Resources.
        UICounter counterPrefab = Resources.Load<UICounter>("UICounter");
        
        uiCounter = Singleton<SWGame>.Instance.UI.CreateNewUICounter(counterPrefab);

        StartCoroutine(SetUIPanelTransformToFollowAsync());

        // With no sprite name stored, the thumbnail is the atlas sprite named after the tile
        // colour plus ".png". Otherwise the stored name is loaded from Resources.
        if (string.IsNullOrEmpty(Data.SpriteName))
        {
            string colorName = Singleton<Match3Manager>.Instance.colorsAsset.GetName(Data.destroyData.tileColor);
            Data.destroyData.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetUISpriteFromAtlas(colorName + ".png");
        }
        else
        {
            Data.destroyData.specificTileThumbnail = Resources.Load<Sprite>(Data.SpriteName);
        }
        
        uiCounter.SetImage(Data.destroyData.specificTileThumbnail);
        // The counter starts faded out and appears only when OnEnter unblocks it.
        uiCounter.FadeOut();

        UpdateUICounter(Data.destroyData);
    }
    
    private IEnumerator SetUIPanelTransformToFollowAsync()
    {
        // Each wait advances one frame. The transform to follow only becomes usable after the
        // character, its animator and its renderer are all set up.
        while (Character == null)
        {
            yield return null;
        }

        while (Character.Animator == null)
        {
            yield return null;
        }

        while (!Character.Animator.wasRendererInitializated)
        {
            yield return null;
        }
        
        uiCounter.SetTransformToFollow(Character.Animator.UITransform);
    }

    private void BlockUI(bool val)
    {
        bool v = val;

        // HideUIPermanently overrides any request to show, so a hidden counter stays blocked and
        // faded.
        if (hideUi)
        {
            v = true;
        }
        
        if (uiCounter != null)
        {
            uiCounter.Block(v);
            if (v)
            {
               uiCounter.FadeOut();
            }
            else
            {
                uiCounter.FadeIn();
            }

            // Refreshes the counter from the checker's live data each time it is blocked or
            // unblocked.
            UpdateUICounter(destroyChecker.TileData);
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {GetType().Name, Data.Serialize()}
        };
    }
    
    public override void Deserialize(object actionSerializer)
    {
        editorData = new CollectTileActionData();
        editorData.Deserialize(actionSerializer);
    }
    
    [System.Serializable]
    public class CollectTileActionData : AbstractActionData
    {
        public DestroyTilesPair destroyData = new DestroyTilesPair();
        public Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset recipeOffset = new Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset();
        private string spriteName = string.Empty;
        
        public CollectTileActionData() { }

        /// <summary>
        /// Shares destroyData with the editor data, so progress written at runtime also changes
        /// editorData. recipeOffset and the sprite name are copied too.
        /// </summary>
        public CollectTileActionData(CollectTileActionData other)
        {
            destroyData = other.destroyData;
            destroyAfterExecute = other.destroyAfterExecute;
            recipeOffset = other.recipeOffset;
            spriteName = other.spriteName;
        }

        public string SpriteName
        {
            get { return spriteName; }
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            var serialized = base.Serialize();
            serialized.Add("tileType", destroyData.tileType);
            serialized.Add("isByColor", destroyData.isByColor);
            serialized.Add("tileColor", destroyData.tileColor);
            serialized.Add("number", destroyData.number);
            serialized.Add("current", destroyData.current);
            // The thumbnail is saved by sprite name. Deserialize reads it into spriteName, which
            // CreateUIPanel then loads from Resources.
            serialized.Add("specificTileThumbnail", destroyData.specificTileThumbnail != null ? destroyData.specificTileThumbnail.name : string.Empty);
            serialized.Add("mediumOffset", recipeOffset.mediumOffset);
            serialized.Add("hardOffset", recipeOffset.hardOffset);
            return serialized;
        }
        
        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            destroyData = new DestroyTilesPair();
            recipeOffset = new Core.Json.Levels.CharactersSerializer.CharactersRecipesOffset();
            var dataList = (Dictionary<string, object>)jsonData;

            destroyData.tileType = StarWarsUtils.TryGetValue(dataList, "tileType", 0);
            destroyData.isByColor = StarWarsUtils.TryGetValue(dataList, "isByColor", false);
            destroyData.tileColor = StarWarsUtils.TryGetValue(dataList, "tileColor", 0);
            destroyData.number = StarWarsUtils.TryGetValue(dataList, "number", 0);
            destroyData.current = StarWarsUtils.TryGetValue(dataList, "current", 0);
            spriteName = StarWarsUtils.TryGetValue(dataList, "specificTileThumbnail", string.Empty);
            // Offsets default to -1 when their keys are absent.
            recipeOffset.mediumOffset = StarWarsUtils.TryGetValue(dataList, "mediumOffset", -1);
            recipeOffset.hardOffset = StarWarsUtils.TryGetValue(dataList, "hardOffset", -1);
        }
    }
}
