// Stand-in for the Unity player: a chapter's map scene, named after the chapter ("Jakku"), loaded by the droid bay on
// top of its scene (or alone, then the map starts itself). It holds the map controller with its flow manager, the
// map camera on its camera path, and the path drawer with one level button per map node ("1", "2", ...).
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class SceneMap
    {
        /// <summary>Scene assets (prefabs the maps' inspectors reference) shipped in Resources.</summary>
        private const string ASSETS = "Scenes/Map/";

        /// <summary>Distance between two map nodes along the path (as the map node settings of the configuration).</summary>
        private const float NODE_SPACING = 10f;

        [Scene(DordaTo.JAKKU_MAP)]
        private static void BuildJakku(Scene scene)
        {
            // Node 10 is the chapter's heroic gate (its level data is "isBlocked"); the levels behind it follow.
            BuildMap(DordaTo.JAKKU_MAP, 22, 10);
        }

        private static void BuildMap(string chapter, int nodes, params int[] heroicNodes)
        {
            GameObject root = Make.Obj("Map");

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
            map.portraitAtlas = controllerObject.Add<PortraitAtlasLoader>();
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
