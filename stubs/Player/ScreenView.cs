// Stand-in for the Unity player: what the device's screen shows, as text. The window manager's screen and open popups
// (and any other canvas on screen) with their texts, buttons, toggles and images' sprites, the loading screen while one
// is up, the map's nodes while a map is shown, and the board as a grid while a level is played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ElmeNex.Core.Utils;
using ObnoNex.Menu.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class ScreenView
    {
        /// <summary>The board as text lines, or null when no level is played (set by the game scene's part).</summary>
        public static Func<string> Board;

        /// <summary>The map's nodes as text, or null when no map is shown (set by the map scene's part).</summary>
        public static Func<string> Map;

        public static void Print()
        {
            Console.WriteLine(Text());
        }

        public static string Text()
        {
            StringBuilder sb = new StringBuilder();
            List<string> scenes = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i).name);
            sb.AppendFormat(CultureInfo.InvariantCulture, "== screen at {0:0.0} s, scene {1} ==\n", Time.unscaledTime, string.Join(" + ", scenes));

            HashSet<GameObject> shown = new HashSet<GameObject>();
            if (LoadingScreen.isInstanced() && LoadingScreen.Instance.loadingScreenCanvas != null
                && LoadingScreen.Instance.loadingScreenCanvas.activeInHierarchy)
            {
                sb.Append("loading screen (over everything below)\n");
                Walk(sb, LoadingScreen.Instance.gameObject, 1, shown);
            }
            WindowManager manager = Singleton<WindowManager>.IsInstanceValid ? Singleton<WindowManager>.Instance : null;
            if (manager != null && manager.Initialized)
            {
                Window window = manager.CurrentWindow;
                if (window != null && window.IsAlive)
                {
                    Describe(sb, "window", window, shown);
                }
                foreach (PopupWindow popup in manager.PopupStack)
                {
                    if (popup != null && popup.IsAlive) Describe(sb, "popup", popup, shown);
                }
            }
            else
            {
                sb.Append("window manager not started\n");
            }

            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            {
                if (!canvas.isRootCanvas || !canvas.gameObject.activeInHierarchy) continue;
                if (manager != null && canvas.transform.IsChildOf(manager.transform)) continue;
                if (IsUnder(canvas.gameObject, shown)) continue;
                StringBuilder inner = new StringBuilder();
                Walk(inner, canvas.gameObject, 1, shown);
                if (inner.Length > 0)
                {
                    sb.Append("canvas ").Append(canvas.name).Append('\n').Append(inner);
                }
            }

            string map = Map != null ? Map() : null;
            if (!string.IsNullOrEmpty(map))
            {
                sb.Append(map).Append('\n');
            }

            string board = Board != null ? Board() : null;
            if (!string.IsNullOrEmpty(board))
            {
                sb.Append(board);
                if (!board.EndsWith("\n")) sb.Append('\n');
            }
            Sounds(sb);
            return sb.ToString().TrimEnd('\n');
        }

        /// <summary>What the speakers play: each playing clip with the mixer group it goes to, muted when that group or
        /// one above it is down to -80 dB.</summary>
        private static void Sounds(StringBuilder sb)
        {
            List<string> sounds = new List<string>();
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                if (!source.isPlaying || source.clip == null) continue;
                UnityEngine.Audio.AudioMixerGroup group = source.outputAudioMixerGroup;
                // Unity's AudioMixerGroup has no level of its own (mixer volumes are exposed
                // parameters of the AudioMixer), so this muted mark reads the Level that this
                // player's group keeps.
                sounds.Add(string.Format("sound \"{0}\" on {1}{2}", source.clip.name, group != null ? group.name : "no channel",
                    group != null && group.Level <= -80f ? " (muted)" : string.Empty));
            }
            sounds.Sort(StringComparer.Ordinal);
            foreach (string sound in sounds) sb.Append(sound).Append('\n');
        }

        /// <summary>The open windows' objects, top popup first, then the screen.</summary>
        public static List<GameObject> OpenWindowsTopFirst()
        {
            List<GameObject> roots = new List<GameObject>();
            if (!Singleton<WindowManager>.IsInstanceValid || !Singleton<WindowManager>.Instance.Initialized)
            {
                return roots;
            }
            WindowManager manager = Singleton<WindowManager>.Instance;
            List<PopupWindow> popups = manager.PopupStack;
            for (int i = popups.Count - 1; i >= 0; i--)
            {
                if (popups[i] != null && popups[i].IsAlive) roots.Add(popups[i].GameObject);
            }
            if (manager.CurrentWindow != null && manager.CurrentWindow.IsAlive)
            {
                roots.Add(manager.CurrentWindow.GameObject);
            }
            return roots;
        }

        private static void Describe(StringBuilder sb, string kind, Window window, HashSet<GameObject> shown)
        {
            GameObject go = window.GameObject;
            string logic = window.WindowLogic != null ? window.WindowLogic.GetType().Name
                : window.WindowViewConfigurator != null ? window.WindowViewConfigurator.GetType().Name : "-";
            sb.AppendFormat("{0} {1} [{2}]{3}\n", kind, window.WindowId, logic, go.activeInHierarchy ? string.Empty : " (hidden)");
            Walk(sb, go, 1, shown);
        }

        /// <summary>The texts and buttons of the active objects under go, in hierarchy order.</summary>
        private static void Walk(StringBuilder sb, GameObject go, int depth, HashSet<GameObject> shown)
        {
            if (!go.activeInHierarchy || !shown.Add(go))
            {
                return;
            }
            // A canvas group at alpha 0 draws nothing of what it holds.
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f)
            {
                return;
            }
            string indent = new string(' ', depth * 2);
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled)
            {
                sb.Append(indent).Append("[").Append(go.name).Append("]");
                if (!button.IsInteractable()) sb.Append(" (disabled)");
                sb.Append('\n');
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.isActiveAndEnabled)
            {
                sb.Append(indent).Append("[").Append(go.name).Append("] ").Append(toggle.isOn ? "(ticked)" : "(unticked)").Append('\n');
            }
            string text = TextOf(go);
            if (!string.IsNullOrEmpty(text))
            {
                sb.Append(indent).Append('"').Append(text.Replace("\n", " / ")).Append('"').Append('\n');
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                sb.Append(indent).Append("(image ").Append(image.sprite.name).Append(")\n");
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Walk(sb, go.transform.GetChild(i).gameObject, button != null || toggle != null ? depth + 1 : depth, shown);
            }
        }

        private static string TextOf(GameObject go)
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled) return text.text.Trim();
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled) return tmp.text.Trim();
            return null;
        }

        private static bool IsUnder(GameObject go, HashSet<GameObject> shown)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (shown.Contains(t.gameObject)) return true;
            }
            return false;
        }
    }
}
