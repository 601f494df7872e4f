// Stand-in for the Unity player: the scenes of the build. Engine scenes are not written, so when the game loads a
// scene the player builds its root objects with the game's classes (the builders marked [Scene] in this assembly).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    /// <summary>Marks a static method (Scene) as the builder of the scenes named.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SceneAttribute : Attribute
    {
        public readonly string[] Names;

        public SceneAttribute(params string[] names)
        {
            Names = names;
        }
    }

    /// <summary>Marks a static method run once when the player starts (hooks of the optional parts).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InstallAttribute : Attribute
    {
    }

    public static class Scenes
    {
        /// <summary>The first scene of the build (DordaTo.SPLASH_SCENE).</summary>
        public const string First = "0_Splash";

        /// <summary>The build settings: index = buildIndex.</summary>
        public static readonly string[] BuildOrder =
        {
            "0_Splash", "1_AgeGate", "1_Main", "2_DroidBay", "2_DroidBay_FTUE", "3_Game", "4_Event", "9_Empty",
        };

        private static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Finds the builders and hooks, sets the build settings and the host's scene builder.</summary>
        public static void Install()
        {
            foreach (Type type in typeof(Scenes).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    SceneAttribute scene = method.GetCustomAttribute<SceneAttribute>();
                    if (scene != null)
                    {
                        Action<Scene> build = (Action<Scene>)Delegate.CreateDelegate(typeof(Action<Scene>), method);
                        foreach (string name in scene.Names) builders[name] = build;
                    }
                    if (method.GetCustomAttribute<InstallAttribute>() != null) method.Invoke(null, null);
                }
            }
            EngineHost.BuildScenes.Clear();
            EngineHost.BuildScenes.AddRange(BuildOrder);
            EngineHost.SceneBuilder = Build;
        }

        private static void Build(Scene scene)
        {
            Action<Scene> build;
            if (!builders.TryGetValue(scene.name ?? string.Empty, out build))
            {
                Say.Line("scene '" + scene.name + "' has no builder in the player: it is empty");
                return;
            }
            Say.Line("building scene '" + scene.name + "'");
            try
            {
                build(scene);
            }
            catch (Exception e)
            {
                Say.Line("building scene '" + scene.name + "' failed: " + e);
            }
        }
    }
}
