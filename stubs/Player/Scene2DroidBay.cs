// Stand-in for the Unity player: the droid bay scenes "2_DroidBay" and "2_DroidBay_FTUE" (chapter selection). The bay's
// state machine shows one memory (chapter) per droid and planet and loads the chosen chapter's map scene on top; the
// window manager goes to the droid bay window the scene holds.
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene2DroidBay
    {
        [Scene(DordaTo.DROIDBAY_SCENE, DordaTo.DROIDBAY_SCENE_FTUE)]
        private static void Build(Scene scene)
        {
            Camera camera = Make.MainCamera();
            Make.Obj<InitWindowManager>("InitWindowManager").initWindow = WindowId.DroidBayMain;
            // Each droid bay scene holds its own droid bay window (the FTUE's is stripped to its minimal layout for good).
            Object.Instantiate(Resources.Load<GameObject>("Windows/DroidBayMain"), Make.Canvas("DroidBayCanvas").transform).name = WindowId.DroidBayMain.ToString();

            GameObject bayObject = Make.Obj("DroidBay");
            GameObject galaxy = Make.Obj("Galaxy", bayObject);
            DroidBayFSM bay = bayObject.Add<DroidBayFSM>();
            bay.galaxyObject = galaxy;
            bay.memories = new List<DroidMemoryData>
            {
                Memory(galaxy, DordaTo.JAKKU_MAP, "BB8", "MusicDroidBayJakku"),
                Memory(galaxy, SceneMap.TAKODANA_MAP, "R2D2", "MusicDroidBayTakodana"),
            };
            Make.Serialized(bay, "mainCamera", camera);
        }

        /// <summary>A memory: its planet and its droid, in front of the galaxy.</summary>
        private static DroidMemoryData Memory(GameObject galaxy, string chapter, string droidName, string music)
        {
            GameObject planet = Make.Obj("Planet_" + chapter, galaxy, typeof(MeshRenderer));
            Droid droid = Make.Obj<Droid>("Droid_" + droidName, galaxy);
            droid.droidTransform = droid.transform;
            Make.Serialized(droid, "animator", droid.gameObject.Add<Animator>());
            droid.projectorPoint = Make.Obj("ProjectorPoint", droid.gameObject);
            return new DroidMemoryData
            {
                memoryName = chapter,
                memoryDescription = "memory_" + chapter.ToLowerInvariant() + "_description",
                memoryLocalizationKey = "memory_" + chapter.ToLowerInvariant(),
                memoryPlanet = planet,
                memoryDroid = droid,
                musicAudioEvent = music,
                droidName = droidName,
                droidPowerUp = droidName + "_PowerUp",
                bundlesNeeded = new string[0],
                soundsNeededInMap = new string[0],
                soundsNeededInGame = new string[0],
            };
        }
    }
}
