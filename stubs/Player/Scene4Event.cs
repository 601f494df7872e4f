// Stand-in for the Unity player: the event scene "4_Event" (DordaTo.EVENT_SCENE), the map of a live event. The scene
// holds its camera and its scene manager, which opens the map window, loads the event's assets from the event's bundle
// and then instantiates the bundle's event map, "event_main" (the map controller with the event flow, the map camera on
// its path and the event path drawer, named after the event, with its line and its level buttons); a bundle the
// configuration excludes ships them in Resources.
using UnityEngine.SceneManagement;
using ObnoNex.AppManager;

namespace StandInPlayer
{
    public static class Scene4Event
    {
        [Scene(DordaTo.EVENT_SCENE)]
        private static void Build(Scene scene)
        {
            Make.MainCamera();
            Make.Obj<EventSceneManager>("EventSceneManager");
        }
    }
}
