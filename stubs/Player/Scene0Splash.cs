// Stand-in for the Unity player: the first scene, "0_Splash" (DordaTo.SPLASH_SCENE). It holds the game manager DordaTo
// (kept across scenes) with every controller its inspector names, the window manager's start, the input manager (kept
// across scenes: it locks the game's buttons while a window opens or closes), the BlackBoard with the event system, the
// main camera and the splash sequence that loads the age gate.
using ElmeNex.Engine.Splashes;
using ObnoNex.AppManager;
using ObnoNex.Audio;
using ObnoNex.blackBoard;
using ObnoNex.CurrencySystem;
using ObnoNex.FTUESystem;
using ObnoNex.HealthSystem;
using ObnoNex.ItemSystem;
using ObnoNex.Missions;
using ObnoNex.Missions.Data;
using ObnoNex.Missions.View;
using ObnoNex.RewardsSystem;
using ObnoNex.UI;
using ObnoNex.Utils;
using Core.Json;
using Core.Json.Levels;
using SaveGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene0Splash
    {
        /// <summary>Scene assets (prefabs the scene's inspector references) shipped in Resources.</summary>
        private const string ASSETS = "Scenes/0_Splash/";

        /// <summary>The level set the BlackBoard's inspector picks (the levels data names its active set alike).</summary>
        public const string LEVELS_SET = "Default";

        /// <summary>The address the internet checkers ping, set in their inspectors: this machine.</summary>
        private const string PING_ADDRESS = "127.0.0.1";

        [Scene(DordaTo.SPLASH_SCENE)]
        private static void Build(Scene scene)
        {
            Make.MainCamera();
            // The window manager is up from the splash on (on the empty screen), for the crash breadcrumbs and the cloud
            // save's conflict popup at boot.
            Make.Obj<InitWindowManager>("InitWindowManager").initWindow = WindowId.Empty;
            Make.Obj<InputManager>("InputManager");
            BuildBlackBoard();
            BuildDordaTo();
            BuildSplashes();
        }

        /// <summary>The BlackBoard carries the event system it locks and unlocks.</summary>
        private static void BuildBlackBoard()
        {
            GameObject go = Make.Obj("BlackBoard");
            go.Add<EventSystem>();
            BlackBoard blackBoard = go.Add<BlackBoard>();
            blackBoard.framesPerSecond = 30;
            blackBoard.chapterName = DordaTo.JAKKU_MAP;
            blackBoard.activeLevelsSet = LEVELS_SET;
            blackBoard.LevelNumber = 1;
            blackBoard.difficulty = BlackBoard.DifficultEnum.Normal;
        }

        private static void BuildDordaTo()
        {
            GameObject root = Make.Obj("DordaTo");
            DordaTo dordaTo = root.Add<DordaTo>();

            // The first child holds the atlas loader made at boot (DordaTo.InitAsyncDordaTo parents it there).
            Make.Obj("Resources", root);

            dordaTo.cloudManager = Controller<CloudManager>(root, "CloudManager");
            dordaTo.cloudManager.gameObject.Add<InternetChecker>().ipAddress = PING_ADDRESS;
            dordaTo.memoryCard = Controller<SWMemoryCard>(root, "MemoryCard");
            dordaTo.rewardController = Controller<RewardController>(root, "RewardController");
            dordaTo.healthController = Controller<HealthController>(root, "HealthController");
            dordaTo.currencyController = Controller<CurrencyController>(root, "CurrencyController");
            dordaTo.itemController = Controller<ItemController>(root, "ItemController");

            // The generator finds the manager on its own object.
            dordaTo.tutorialsManager = Controller<TutorialsManager>(root, "Tutorials");
            dordaTo.tutorialsItemsGenerator = dordaTo.tutorialsManager.gameObject.Add<TutorialsItemsGenerator>();

            dordaTo.analyticsController = Controller<AnalyticsWrapperController>(root, "Analytics");
            dordaTo.analyticsController.analyticsManager = Controller<AnalyticsManager>(dordaTo.analyticsController.gameObject, "AnalyticsManager");
            dordaTo.cheatController = Controller<CheatController>(root, "CheatController");

            // The external data controller requires its bundles and remote resources controllers on the same object.
            ExternalDataController externalData = Controller<ExternalDataController>(root, "ExternalData");
            externalData.bundlesController = externalData.gameObject.Add<BundlesController>();
            externalData.swrveResourcesController = externalData.gameObject.Add<SwrveResourcesController>();
            dordaTo.externalDataController = externalData;

            dordaTo.FTUEController = Controller<FTUEController>(root, "FTUEController");
            dordaTo.tipsController = Controller<TipsController>(root, "TipsController");
            dordaTo.localization = Controller<Localization>(root, "Localization");
            dordaTo.c3POAudiosManager = Controller<C3POAudiosManager>(root, "C3POAudiosManager");
            dordaTo.promotionsController = Controller<PromotionsController>(root, "PromotionsController");
            dordaTo.achievementController = Controller<AchievementController>(root, "AchievementController");
            dordaTo.localNotificationsManager = Controller<LocalNotificationsManager>(root, "LocalNotificationsManager");
            dordaTo.apteligentController = Controller<ApteligentController>(root, "ApteligentController");

            // Instantiated for the game: the missions manager works with its data and view controllers on its object.
            dordaTo.missionsManager = Controller<MissionsManager>(root, "MissionsManager");
            dordaTo.missionsManager.gameObject.Add<MissionsDataController>();
            dordaTo.missionsManager.gameObject.Add<MissionsViewController>().collectTileMissionsRewardPrefab = Resources.Load<GameObject>(ASSETS + "CollectTilesReward");

            // The payments manager works with its popups, virtual store and internet check on its object; the app store
            // managers are prefabs it instantiates.
            PaymentsManager payments = Controller<PaymentsManager>(root, "PaymentsManager");
            // The lives store opens in the more-lives popup, a power-up's store (its key) in the buy-booster popup (the droid's in its
            // charge popup), the soft-lose offers ("SoftLose…") in the soft-lose popup, and memory discs for gems in their own popup.
            PaymentsPopUpsManager popUps = payments.gameObject.Add<PaymentsPopUpsManager>();
            popUps.virtualStoreWindows.Add(new VirtualStoreWindowConfig { popUpId = PaymentsManager.VIRTUAL_POPUP_ID_LIVES, windowId = WindowId.MoreLivesPopup });
            popUps.virtualStoreWindows.Add(new VirtualStoreWindowConfig { popUpId = "BLASTER", windowId = WindowId.BuyBoosterPopup, passFirstItemInfo = true });
            popUps.virtualStoreWindows.Add(new VirtualStoreWindowConfig { popUpId = "SAW", windowId = WindowId.BuyBoosterPopup, passFirstItemInfo = true });
            popUps.virtualStoreWindows.Add(new VirtualStoreWindowConfig { popUpId = "PU_BB8POWERUP", windowId = WindowId.ChargeDroidPowerUpPopup });
            popUps.virtualStoreWindows.Add(new VirtualStoreWindowConfig { popUpId = "SoftLose", startsWithPopUpId = true, windowId = WindowId.SoftLosePopup });
            popUps.buySoftCoinWindowId = WindowId.BuySoftCoinPopup;
            payments.gameObject.Add<VirtualPaymentsManager>();
            payments.gameObject.Add<InternetChecker>().ipAddress = PING_ADDRESS;
            payments.deviceAppStoreManagerPrefab = Resources.Load<IAppStoreManager>(ASSETS + "DeviceAppStoreManager");
            payments.simulatedAppStoreManagerPrefab = Resources.Load<IAppStoreManager>(ASSETS + "SimulatedAppStoreManager");
            dordaTo.paymentsManager = payments;

            dordaTo.sceneManager = Controller<ObnoNex.SceneManagement.SceneManager>(root, "SceneManager");
            dordaTo.eventsController = Controller<EventsController>(root, "EventsController");
            dordaTo.dynamicDifficultyController = Controller<DynamicDifficultyController>(root, "DynamicDifficultyController");

            dordaTo.languangesAvailables = Localization.ForceLanguagesEnum.English;
        }

        /// <summary>The splashes show for a while, then load the age gate.</summary>
        private static void BuildSplashes()
        {
            GameObject go = Make.Obj("Splashes");
            SplashesLauncher launcher = go.Add<SplashesLauncher>();
            launcher.splashesDuration = 3f;
            launcher.nextLevelName = DordaTo.AGEGATE_SCENE;
            launcher.alternativeScene = DordaTo.AGEGATE_SCENE;
            go.Add<StartSplashesFTUEAnalyticsEventSender>().stepId = FTUEStepsData.FTUEStepId.LOGOS;
            go.Add<FinishSplashesFTUEAnalyticsEventSender>().stepId = FTUEStepsData.FTUEStepId.TITLE;

            Canvas canvas = Make.Canvas("SplashCanvas", go);
            Make.Picture(canvas.gameObject, "Logo");
        }

        private static T Controller<T>(GameObject parent, string name) where T : Component
        {
            return Make.Obj<T>(name, parent);
        }
    }
}
