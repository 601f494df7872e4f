// Stand-in for the Unity player: the event scene "4_Event" (DordaTo.EVENT_SCENE), the map of a live event. Its scene
// manager opens the map window and loads the event's assets from the event's bundle.
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;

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
