using System.Collections.Generic;

using Core.Json;

namespace Core.Json.Areas
{
    public class Tutorials
    {
        /// <summary>
        /// The data.
        /// </summary>
        private TutorialsDataJson data;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tutorials"/> class.
        /// </summary>
        /// <param name="data">Data.</param>
        public Tutorials(TutorialsDataJson data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets the tutorials for scene.
        /// </summary>
        /// <returns>The tutorials for scene.</returns>
        /// <param name="sceneName">Scene name.</param>
        public List<string> GetTutorialsForScene(string sceneName)
        {
            // Null means either no data or no matching scene, while an empty list means the scene
            // exists with no tutorials.
            if (data == null || string.IsNullOrEmpty(sceneName))
            {
                return null;
            }

            SceneTutorials[] scenesTutorials = data.scenesTutorials;
            if(scenesTutorials == null)
            {
                return null;
            }

            List<string> tutorialItems = new List<string>();
            SceneTutorials sceneTutorials;
            int sceneTutorialsCount = scenesTutorials.Length;

            for (int i = 0; i < sceneTutorialsCount; i++)
            {
                sceneTutorials = scenesTutorials[i];
                // The scene name match is exact and case-sensitive, and only the first matching
                // scene is used.
                if (sceneName == sceneTutorials.scene)
                {
                    // Throws if the matching scene has a null tutorialItems array.
                    tutorialItems.AddRange(sceneTutorials.tutorialItems);
                    return tutorialItems;
                }
            }

            return null;
        }
    }
}
