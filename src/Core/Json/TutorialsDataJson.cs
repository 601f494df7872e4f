/*
 * Serializable tutorial data: for each scene name, the tutorial item names listed for it.
 */
using System;

namespace Core.Json
{
  	[Serializable]
    public class TutorialsDataJson
    {
        public SceneTutorials[] scenesTutorials;
    }

    [Serializable]
    public class SceneTutorials
    {
        public string scene;
        public string[] tutorialItems;
    }
}
