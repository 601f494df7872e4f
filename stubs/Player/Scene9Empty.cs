// Stand-in for the Unity player: the scene "9_Empty" (DordaTo.GAME_EMPTY) the loading screen passes through between two
// scenes so the first one's objects are gone before the next loads. It holds nothing.
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene9Empty
    {
        [Scene("9_Empty")]
        private static void Build(Scene scene)
        {
        }
    }
}
