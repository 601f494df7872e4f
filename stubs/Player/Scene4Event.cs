// Stand-in for the Unity player: the event scene "4_Event" (DordaTo.EVENT_SCENE), the map of a live event. Its scene
// manager opens the map window and loads the event's assets from the event's bundle. The event map (on a device the
// bundle's "event_main") is in the scene: the map controller with the event flow (it ends the loading screen), the map
// camera on its path and the event path drawer, named after the event, with one event level button per level.
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene4Event
    {
        private const string ASSETS = "Scenes/Map/";

        private const float NODE_SPACING = 10f;

        [Scene(DordaTo.EVENT_SCENE)]
        private static void Build(Scene scene)
        {
            Make.MainCamera();
            Make.Obj<EventSceneManager>("EventSceneManager");

            EventsController events = Singleton<DordaTo>.Instance.eventsController;
            int levels = 0;
            EventChapter chapter = events.CurrentEventChapter;
            if (chapter != null && chapter.dateAndLevels != null)
            {
                foreach (DateTimeLevelInterval period in chapter.dateAndLevels) levels = Mathf.Max(levels, period.endLevel);
            }
            BuildMap(events.CurrentEventChapterName, levels);
        }

        private static void BuildMap(string chapter, int nodes)
        {
            GameObject root = Make.Obj("EventMap");

            MovePathCameraBehaviour move = SceneMap.MapCamera(root, Mathf.Max(2, nodes));
            Camera camera = move.GetComponent<Camera>();

            // The level buttons take their level number from their names and their event from the path drawer's name.
            GameObject drawerObject = Make.Obj(chapter, root);
            PathDrawerEvent drawer = drawerObject.Add<PathDrawerEvent>();
            drawer.levelInfoPopup = WindowId.EventLevelInfoPopup;
            GameObject nodesObject = Make.Obj("Nodes", drawerObject);
            GameObject buttonRenderer = Resources.Load<GameObject>(ASSETS + "LevelButtonRenderer");
            for (int i = 1; i <= nodes; i++)
            {
                GameObject node = Make.Obj(i.ToString(), nodesObject, typeof(BoxCollider));
                node.transform.localPosition = new Vector3(0f, 0f, (i - 1) * NODE_SPACING);
                EventLevelButton button = node.Add<EventLevelButton>();
                button.levelbuttonRenderer = buttonRenderer;
                button.windowIdPopup = WindowId.EventLevelInfoPopup;
            }

            GameObject controllerObject = Make.Obj("MapController", root);
            MapController map = controllerObject.Add<MapController>();
            map.flowManager = controllerObject.Add<FlowManager>();
            map.flowManager.flowManagerData = Resources.Load<FlowManagerData>("Scenes/Event/EventFlow");
            map.cameraMap = camera;
            map.moveCameraBehaviour = move;
            map.pathDrawer = drawer;
            map.customActionEnterMapListener = controllerObject.Add<CustomActionEnterMapListener>();
            map.portraitAtlas = controllerObject.Add<PortraitAtlasLoader>();
        }
    }
}
