// Stand-in for the Unity player: the level scene "3_Game" (DordaTo.GAME_SCENE). It holds the match-3 manager with the
// game's flow logic, the SWGame scene object with its cameras, the level loader that builds the level of the
// BlackBoard, the game HUD (goals, counters, power-up buttons, pause) and the in-game pause panel (the OptionsPopup window in its
// in-game form, which wins over the map's); in an event, the event's win popup.
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelLoader;
using ObnoNex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene3Game
    {
        /// <summary>Scene assets (prefabs the scene's inspector references) shipped in Resources.</summary>
        private const string ASSETS = "Scenes/3_Game/";

        /// <summary>The tile prefabs any board may spawn (the Match3Manager's inspector list).</summary>
        private static readonly string[] TILES =
        {
            "SWTile_Normal", "SWTile_RowDestroyer", "SWTile_ColumnDestroyer", "SWTile_Bomb", "SWTile_ColorBomb",
            "SWTile_CrystalBomb", "SWTile_TimeBomb", "SWTile_Blocker", "SWTile_Drop", "SWTile_Mission",
        };

        /// <summary>The HUD's power-up buttons (GameUiController.powerUps; the droid's last), prefabs of the scene's assets.</summary>
        private static readonly string[] POWER_UPS = { "BlasterButton", "SawButton", "DroidButton" };

        [Scene(DordaTo.GAME_SCENE)]
        private static void Build(Scene scene)
        {
            Camera gameCamera = Make.MainCamera();
            gameCamera.orthographic = true;
            gameCamera.orthographicSize = 6f;
            Camera perspective = Make.Obj<Camera>("PerspectiveCamera");
            perspective.transform.localPosition = new Vector3(0f, 0f, -20f);
            Camera middleGround = Make.Obj<Camera>("WorldMiddleGroundCamera");

            GameObject managerObject = Make.Obj("Match3Manager");
            GameFlowLogic logic = managerObject.Add<GameFlowLogic>();
            Match3Manager manager = managerObject.Add<Match3Manager>();
            manager.logic = logic;
            manager.tileTypeAsset = Resources.Load<TileTypeAsset>(DordaTo.TILE_TYPE_PATH);
            manager.colorsAsset = Resources.Load<ColorsAsset>(DordaTo.COLOR_TYPE_PATH);
            foreach (string tile in TILES)
            {
                GameObject prefab = Resources.Load<GameObject>(tile);
                if (prefab != null) manager.tilesPrefabs.Add(prefab);
            }
            manager.boardVisualContainer = Make.Obj("BoardVisualContainer", managerObject).transform;
            manager.fxPool = Make.Obj("FxPool", managerObject).transform;
            manager.gameCamera = gameCamera;
            manager.layoutCamera = perspective;
            // Fingers pick board tiles through the game camera only (not the HUD's cameras).
            managerObject.Add<ScreenRaycaster>().Cameras = new[] { gameCamera };
            // The helper-aim searches listen to the board's setup from the start.
            managerObject.Add<AISearchController>();
            // The board's sounds: switches, bounces, blockers and combinations.
            managerObject.Add<SwGameplayAudioEventsBroadcaster>();
            // The board's audio library: a combo sound for each cascade of a move, rising to the last.
            manager.audioLibrary = managerObject.Add<ObnoNex.Audio.TorvoRoBoardAudioLibrary>();
            manager.audioLibrary.comboAudioEvents = new[] { "Board_Combo_1", "Board_Combo_2", "Board_Combo_3" };
            // Matches of four, five and crossing lines make special tiles.
            managerObject.Add<SWTriggerTilesSpawner>();

            Make.Obj<SWLevelLoader>("LevelLoader");

            // The board tutorials' helper: locks the board around the match a tutorial asks for; a locked cell's layer takes
            // the finger.
            GameObject tutorialBoard = Make.Obj("TutorialBoard");
            TutorialBoardTilesLayerController tilesLayer = tutorialBoard.Add<TutorialBoardTilesLayerController>();
            tilesLayer.tileLayerPrefab = Resources.Load<GameObject>(ASSETS + "TutorialTileLayer");
            tutorialBoard.Add<TutorialBoardController>().tilesLayerController = tilesLayer;

            GameUiController ui = BuildGameUi();

            // An event level's win popup: the event's own (EventWinPopupWindowLogic, its checkpoint nodes), found by the
            // window manager by its name, wins over the planet levels' WinPopup.
            if (DordaTo.Instance.eventsController.InEvent)
            {
                Canvas winCanvas = Make.Canvas("EventWinCanvas", null, 10);
                GameObject win = Object.Instantiate(Resources.Load<GameObject>("Windows/Game/EventWinPopup"), winCanvas.transform);
                win.name = WindowId.WinPopup.ToString();
                win.SetActive(false);
            }

            GameObject gameObject = Make.Obj("SWGame");
            SWGame game = gameObject.Add<SWGame>();
            Make.Serialized(game, "logic", logic);
            Make.Serialized(game, "ui", ui);
            game.quadRenderer = Make.Obj("Quad", gameObject, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            game.perspectiveCamera = perspective;
            game.ortographicCamera = gameCamera;
            game.worldMiddleGroundCamera = middleGround;
            game.worldRepresentation = Make.Obj("WorldRepresentation", gameObject).transform;
        }

        /// <summary>The HUD: goals and counters on top, power-ups below, and the pause panel it toggles.</summary>
        private static GameUiController BuildGameUi()
        {
            GameObject root = Make.Obj("GameUI");
            GameUiController ui = root.Add<GameUiController>();
            Camera uiCamera = Make.Obj<Camera>("UICamera", root);
            uiCamera.orthographic = true;
            uiCamera.depth = 10f;
            ui.uiCamera = uiCamera;
            ui.audioLibrary = root.Add<GameUiAudioLibrary>();

            Canvas upper = Make.Canvas("UpperCanvas", root, 5);
            ui.upperCanvas = upper.gameObject;
            ui.goalsContainer = Make.Panel("Goals", upper.gameObject).transform as RectTransform;
            ui.countersContainer = Make.Panel("Counters", upper.gameObject).transform as RectTransform;
            ui.goalFramePrefab = Resources.Load<GoalFrame>(ASSETS + "GoalFrame");
            // The pause button is the game's input button: a tap, or the back key in the playing state with no popup open.
            InputUnityAction pauseButton = Make.Button(upper.gameObject, "PauseButton", null, null).gameObject.Add<InputUnityAction>();
            pauseButton.isBackButton = true;
            pauseButton.isPauseButton = true;
            pauseButton.action.AddListener(ui.TogglePausePanel);

            Canvas bottom = Make.Canvas("BottomCanvas", root, 5);
            ui.bottomCanvas = bottom.gameObject;
            ui.powerUpCancelButton = Make.Button(bottom.gameObject, "PowerUpCancelButton", null, ui.CancelPowerUp).gameObject;
            foreach (string powerUp in POWER_UPS)
            {
                GameObject button = Object.Instantiate(Resources.Load<GameObject>(ASSETS + powerUp), bottom.transform);
                button.name = powerUp;
                ui.powerUps.Add(button);
            }

            // The in-game pause panel, found by the window manager by its name; hidden until the pause button opens it, on a
            // canvas of its own above the HUD (the panel hides the HUD's canvases while it is up).
            Canvas pauseCanvas = Make.Canvas("PauseCanvas", root, 10);
            GameObject pause = Object.Instantiate(Resources.Load<GameObject>("Windows/Game/OptionsPopup"), pauseCanvas.transform);
            pause.name = WindowId.OptionsPopup.ToString();
            pause.SetActive(false);
            return ui;
        }
    }
}
