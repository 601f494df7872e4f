// Stand-in for the Unity player: a chapter's map scene, named after the chapter ("Jakku"), loaded by the droid bay on
// top of its scene (or alone, then the map starts itself). It holds the map's main window, the map controller with its
// flow manager, the map camera on its camera path, and the path drawer with one level button per map node ("1", "2", ...).
using System.Collections.Generic;
using System.Text;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class SceneMap
    {
        /// <summary>Scene assets (prefabs the maps' inspectors reference) shipped in Resources.</summary>
        private const string ASSETS = "Scenes/Map/";

        /// <summary>Distance between two map nodes along the path (as the map node settings of the configuration).</summary>
        private const float NODE_SPACING = 10f;

        /// <summary>The second chapter's map scene (its chapter's name).</summary>
        public const string TAKODANA_MAP = "Takodana";

        [Install]
        private static void Install()
        {
            ScreenView.Map = Text;
        }

        /// <summary>The shown map's nodes: number, "x" locked or "&gt;" the next to play, and a "*" a star lit.</summary>
        private static string Text()
        {
            if (!Singleton<MapController>.IsInstanceValid || Singleton<MapController>.Instance.pathDrawer == null) return null;
            AbstractPathDrawer drawer = Singleton<MapController>.Instance.pathDrawer;
            StringBuilder sb = new StringBuilder("map " + drawer.name + " (x locked, > next, * a star):");
            // The map camera faces the node nearest to the middle of the screen.
            Camera camera = Singleton<MapController>.Instance.cameraMap;
            Vector3 middle = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            AbstractLevelButton faced = null;
            foreach (AbstractLevelButton button in drawer.GetComponentsInChildren<AbstractLevelButton>())
            {
                LevelButtonRenderer shown = button.GetComponentInChildren<LevelButtonRenderer>();
                if (shown == null) continue;
                sb.Append(' ').Append(button.levelNumber).Append(shown.IsActiveShown ? ">" : shown.IsUnlockedShown ? "" : "x").Append('*', shown.TierShown);
                Vector3 point = camera.WorldToScreenPoint(button.transform.position);
                if (faced == null || Vector2.Distance(point, middle) < Vector2.Distance(camera.WorldToScreenPoint(faced.transform.position), middle)) faced = button;
            }
            if (faced != null) sb.Append("\ncamera on node ").Append(faced.levelNumber);
            foreach (SceneDirector director in Object.FindObjectsOfType<SceneDirector>())
            {
                foreach (CinematicActor actor in director.GetComponentsInChildren<CinematicActor>())
                {
                    sb.Append("\ncinematic ").Append(director.name).Append(": ").Append(actor.name).Append(" on screen");
                }
            }
            return sb.ToString();
        }

        [Scene(DordaTo.JAKKU_MAP)]
        private static void BuildJakku(Scene scene)
        {
            // Node 10 is the chapter's heroic gate (its level data is "isBlocked"); the levels behind it follow.
            MapController map = BuildMap(DordaTo.JAKKU_MAP, 22, 10);
            // After the first win of level 1, the scavenger greets the player (once, holding the map's flow).
            MapEvent(map, "jakku_scavenger_greets", "Scavenger", "Greet", new MapEventData
            {
                range = MapEventData.RangeType.OnlyOne,
                startLevelNumber = 1,
                endLevelNumber = 1,
                flowAction = MapEventData.FlowAction.Planet,
                trigger = MapEventData.TriggerType.AfterWin,
                ocurrence = MapEventData.OccurrenceType.Once,
                blockMapFlow = true,
            });
        }

        /// <summary>
        /// A map event: its cinematic (a scene director and its actor, off until the event starts it) and the enter-map
        /// listener's action that starts it under its key. The director shows the actor, plays its animation, hides it,
        /// reports the action completed and switches itself off.
        /// </summary>
        private static void MapEvent(MapController map, string key, string actorName, string trigger, MapEventData validation)
        {
            GameObject directorObject = Make.Obj("Cinematic_" + actorName, map.transform.parent.gameObject);
            directorObject.SetActive(false);
            CinematicActorsLoader loader = directorObject.Add<CinematicActorsLoader>();
            loader.actorLoadInfo = new List<CinematicActorsLoader.ActorLoadInfo>();
            SceneDirector director = directorObject.Add<SceneDirector>();
            director.loader = loader;
            CinematicActor actor = Make.Obj<CinematicActor>(actorName, directorObject);
            actor.myAnimator = actor.gameObject.Add<Animator>();
            actor.gameObject.SetActive(false);
            director.sceneActions = new List<SceneDirector.SceneAction>
            {
                new SceneDirector.SceneAction { timeline = 0f, action = SceneDirector.ActionOptions.ActivateActor, actor = actor },
                new SceneDirector.SceneAction { timeline = 0.5f, action = SceneDirector.ActionOptions.SendTrigger, actor = actor, data = trigger },
                new SceneDirector.SceneAction { timeline = 2.5f, action = SceneDirector.ActionOptions.DeactivateActor, actor = actor },
                new SceneDirector.SceneAction { timeline = 3f, action = SceneDirector.ActionOptions.ActionCompleted },
                new SceneDirector.SceneAction { timeline = 3f, action = SceneDirector.ActionOptions.SetActive, gameObject = directorObject, data = "false" },
            };

            CustomActionEnterMapListener.CustomActionEnterMap action = new CustomActionEnterMapListener.CustomActionEnterMap
            {
                custom_action_key = key,
                progresionValidation = validation,
                unityEvent = new UnityEvent(),
            };
            action.unityEvent.AddListener(() => director.AssignKey(key));
            action.unityEvent.AddListener(() => directorObject.SetActive(true));
            map.customActionEnterMapListener.customActions.Add(action);
        }

        /// <summary>The second chapter, opened by finishing the first.</summary>
        [Scene(TAKODANA_MAP)]
        private static void BuildTakodana(Scene scene)
        {
            BuildMap(TAKODANA_MAP, 3);
        }

        private static MapController BuildMap(string chapter, int nodes, params int[] heroicNodes)
        {
            GameObject root = Make.Obj("Map");
            // The map scene holds its main window (the FTUE's locks hide parts of it until the scene loads again).
            Object.Instantiate(Resources.Load<GameObject>("Windows/MapMain"), Make.Canvas("MapCanvas", root).transform).name = WindowId.MapMain.ToString();

            // The camera travels along the path through the nodes.
            MovePathCameraBehaviour move = MapCamera(root, nodes);
            Camera camera = move.GetComponent<Camera>();

            // The path and its nodes: the level buttons take their level number from their names and their chapter
            // from the path drawer's name.
            GameObject drawerObject = Make.Obj(chapter, root);
            PathDrawerPlanet drawer = drawerObject.Add<PathDrawerPlanet>();
            drawer.levelInfoPopup = WindowId.LevelInfoPopup;
            PlanetLineRenderer line = Make.Obj<PlanetLineRenderer>("Line", drawerObject);
            line.lineOnPrefab = Resources.Load<GameObject>(ASSETS + "LineOn");
            line.lineOffPrefab = Resources.Load<GameObject>(ASSETS + "LineOff");
            drawer.lineRenderer = line;
            GameObject nodesObject = Make.Obj("Nodes", drawerObject);
            GameObject buttonRenderer = Resources.Load<GameObject>(ASSETS + "LevelButtonRenderer");
            for (int i = 1; i <= nodes; i++)
            {
                GameObject node = Make.Obj(i.ToString(), nodesObject, typeof(BoxCollider));
                node.transform.localPosition = new Vector3(0f, 0f, (i - 1) * NODE_SPACING);
                PlanetLevelButton button = System.Array.IndexOf(heroicNodes, i) >= 0 ? node.Add<HeroicLevelButton>() : node.Add<PlanetLevelButton>();
                button.levelbuttonRenderer = buttonRenderer;
                button.windowIdPopup = WindowId.LevelInfoPopup;
            }

            GameObject controllerObject = Make.Obj("MapController", root);
            MapController map = controllerObject.Add<MapController>();
            map.flowManager = controllerObject.Add<FlowManager>();
            map.flowManager.flowManagerData = Resources.Load<FlowManagerData>(ASSETS + "PlanetFlow");
            map.cameraMap = camera;
            map.moveCameraBehaviour = move;
            map.pathDrawer = drawer;
            map.customActionEnterMapListener = controllerObject.Add<CustomActionEnterMapListener>();
            map.customActionEnterMapListener.customActions = new List<CustomActionEnterMapListener.CustomActionEnterMap>();
            map.portraitAtlas = controllerObject.Add<PortraitAtlasLoader>();
            return map;
        }

        /// <summary>The map camera on a camera path with a control point per node, moved by the returned behaviour.</summary>
        internal static MovePathCameraBehaviour MapCamera(GameObject root, int points)
        {
            CameraPath path = Make.Obj<CameraPath>("CameraPath", root);
            for (int i = 0; i < points; i++)
            {
                path.controlPoints.Add(new Vector3(0f, 10f, i * NODE_SPACING - 20f));
            }
            GameObject cameraObject = Make.Obj("MapCamera", root, typeof(Camera));
            cameraObject.transform.localPosition = path.controlPoints[0];
            cameraObject.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
            cameraObject.Add<MapCameraController>().thisCamera = cameraObject.GetComponent<Camera>();
            CameraPathAnimator animator = path.gameObject.Add<CameraPathAnimator>();
            animator.cameraPath = path;
            animator.animationObject = cameraObject.transform;
            MovePathCameraBehaviour move = cameraObject.Add<MovePathCameraBehaviour>();
            move.pathAnimator = animator;
            return move;
        }
    }
}
