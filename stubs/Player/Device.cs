// Stand-in for the Unity player: the device's input. A tap goes to the UI object's pointer handler through the event
// system (or, on a world object, to the gesture library as a finger's tap), a swipe on the board is a finger dragged
// from a cell to its neighbour (the gesture library's host input), back and keys are presses seen by Input. As the
// event system does, a UI tap goes to the topmost object under the finger: the loading screen, a popup or a form's
// backdrop drawn over the named object takes it instead.
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Menu.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Device
    {
        /// <summary>Screen point of a board cell's centre (row 0 at the top), or null when no board is played.</summary>
        public static Func<int, int, Vector2?> CellToScreen;

        public static void Tap(string target)
        {
            if (string.IsNullOrEmpty(target))
            {
                Say.Line("tap <object name or path>");
                return;
            }
            // "cell <row> <col>": a finger's tap on that board cell (a power-up aimed at a tile).
            string[] cell = target.Split(' ');
            int row, col;
            if (cell.Length == 3 && cell[0] == "cell" && int.TryParse(cell[1], out row) && int.TryParse(cell[2], out col)
                && CellToScreen != null && CellToScreen(row, col).HasValue)
            {
                Say.Line("finger tap on board cell [" + row + "," + col + "]");
                FingerGestures.Tap(CellToScreen(row, col).Value);
                return;
            }
            GameObject go = Find(target);
            if (go == null)
            {
                Say.Line("nothing named '" + target + "' is on screen");
                return;
            }
            GameObject cover = Cover(go);
            if (cover != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) != null)
            {
                if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(cover) == null)
                {
                    Say.Line("tap on '" + PathOf(go) + "' lands on '" + PathOf(cover) + "' drawn over it: nothing there takes it");
                    return;
                }
                go = cover;
            }
            if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) != null)
            {
                EventSystem system = EventSystem.current;
                if (system == null || !system.isActiveAndEnabled)
                {
                    Say.Line("input is locked (no event system enabled): tap on '" + PathOf(go) + "' ignored");
                    return;
                }
                PointerEventData data = new PointerEventData(system) { position = ScreenPoint(go), button = PointerEventData.InputButton.Left };
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                GameObject handler = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
                Say.Line("tap on '" + PathOf(handler) + "'");
                return;
            }
            if (go.GetComponentInParent<Collider>() != null)
            {
                // A world object: a finger's tap at its place on screen.
                Say.Line("finger tap on '" + PathOf(go) + "'");
                FingerGestures.Tap(ScreenPoint(go), go);
                return;
            }
            Say.Line("nothing on '" + PathOf(go) + "' takes a tap");
        }

        public static void Swipe(int row, int col, string direction)
        {
            int dRow = 0, dCol = 0;
            switch ((direction ?? string.Empty).ToLowerInvariant())
            {
                case "up": dRow = -1; break;
                case "down": dRow = 1; break;
                case "left": dCol = -1; break;
                case "right": dCol = 1; break;
                default:
                    Say.Line("swipe direction: up, down, left or right");
                    return;
            }
            Vector2? from = CellToScreen != null ? CellToScreen(row, col) : null;
            Vector2? to = CellToScreen != null ? CellToScreen(row + dRow, col + dCol) : null;
            if (from == null || to == null)
            {
                Say.Line("no board is played, or the cell is off the board");
                return;
            }
            Say.Line(string.Format("finger swipe from [{0},{1}] {2}", row, col, direction));
            FingerGestures.Swipe(from.Value, to.Value);
        }

        public static void Key(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name, true, out key))
            {
                Say.Line("no key '" + name + "'");
                return;
            }
            Input.SimulateKeyDown(key);
        }

        #region Finding objects

        /// <summary>The topmost object drawn over go that stops the finger (the loading screen, an open popup), or null.</summary>
        private static GameObject Cover(GameObject go)
        {
            if (LoadingScreen.isInstanced() && LoadingScreen.Instance.loadingScreenCanvas != null
                && LoadingScreen.Instance.loadingScreenCanvas.activeInHierarchy
                && !go.transform.IsChildOf(LoadingScreen.Instance.transform))
            {
                return LoadingScreen.Instance.loadingScreenCanvas;
            }
            // A graphic that takes the finger, stretched over a canvas of the scene drawn over a UI object go (a form's
            // backdrop); the window manager's windows are drawn over the scene's canvases.
            foreach (Graphic graphic in InWindowManager(go) || RootCanvas(go) == null ? new Graphic[0] : UnityEngine.Object.FindObjectsOfType<Graphic>())
            {
                if (graphic.isActiveAndEnabled && graphic.raycastTarget && Stretched(graphic.transform) && !InWindowManager(graphic.gameObject)
                    && RootCanvas(graphic.gameObject) != RootCanvas(go) && DrawnOver(graphic.gameObject, go)) return graphic.gameObject;
            }
            List<GameObject> roots = ScreenView.OpenWindowsTopFirst();
            for (int i = 0; i < roots.Count; i++)
            {
                if (go.transform.IsChildOf(roots[i].transform)) return i > 0 ? roots[0] : null;
            }
            // A popup's root stretches over the screen: drawn over go, it stops the finger (the screen under it does not).
            for (int i = 0; i < roots.Count; i++)
            {
                if (IsPopup(roots[i]) && DrawnOver(roots[i], go)) return roots[i];
            }
            return null;
        }

        private static bool IsPopup(GameObject root)
        {
            foreach (PopupWindow popup in Singleton<WindowManager>.Instance.PopupStack)
            {
                if (popup != null && popup.IsAlive && popup.GameObject == root) return true;
            }
            return false;
        }

        /// <summary>Whether a is drawn after b: a higher sorting order of its root canvas, else later in the hierarchy.</summary>
        private static bool DrawnOver(GameObject a, GameObject b)
        {
            Canvas ca = RootCanvas(a), cb = RootCanvas(b);
            if (ca != cb)
            {
                return ca != null && (cb == null || ca.sortingOrder > cb.sortingOrder);
            }
            List<Transform> pathA = Ancestry(a.transform), pathB = Ancestry(b.transform);
            int i = 0;
            while (i < pathA.Count && i < pathB.Count && pathA[i] == pathB[i]) i++;
            if (i == pathA.Count || i == pathB.Count) return i == pathB.Count;
            return pathA[i].GetSiblingIndex() > pathB[i].GetSiblingIndex();
        }

        private static bool InWindowManager(GameObject go)
        {
            return Singleton<WindowManager>.IsInstanceValid && go.transform.IsChildOf(Singleton<WindowManager>.Instance.transform);
        }

        /// <summary>Whether t and its parents up to its canvas fill their parents.</summary>
        private static bool Stretched(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                RectTransform rect = t as RectTransform;
                if (rect == null || rect.anchorMin != Vector2.zero || rect.anchorMax != Vector2.one || rect.sizeDelta != Vector2.zero) return false;
                if (t.GetComponent<Canvas>() != null) return true;
            }
            return false;
        }

        private static Canvas RootCanvas(GameObject go)
        {
            Canvas root = null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null) root = canvas;
            }
            return root;
        }

        private static List<Transform> Ancestry(Transform t)
        {
            List<Transform> path = new List<Transform>();
            for (; t != null; t = t.parent) path.Insert(0, t);
            return path;
        }

        /// <summary>
        /// The active object with that name (or path suffix "Parent/Child"), else the button whose label reads so;
        /// the top popup's first, then the window's, then any other.
        /// </summary>
        public static GameObject Find(string target)
        {
            List<GameObject> candidates = new List<GameObject>();
            List<GameObject> labelled = new List<GameObject>();
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                GameObject go = t.gameObject;
                if (Matches(go, target))
                {
                    candidates.Add(go);
                }
                Text text = go.GetComponent<Text>();
                TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
                string label = text != null ? text.text : tmp != null ? tmp.text : null;
                if (label != null && string.Equals(label.Trim(), target, StringComparison.OrdinalIgnoreCase))
                {
                    GameObject button = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                    if (button != null) labelled.Add(button);
                }
            }
            if (candidates.Count == 0)
            {
                candidates = labelled;
            }
            if (candidates.Count == 0)
            {
                return null;
            }
            foreach (GameObject root in ScreenView.OpenWindowsTopFirst())
            {
                foreach (GameObject go in candidates)
                {
                    if (go.transform.IsChildOf(root.transform)) return go;
                }
            }
            foreach (GameObject go in candidates)
            {
                if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) != null) return go;
            }
            return candidates[candidates.Count - 1];
        }

        private static bool Matches(GameObject go, string target)
        {
            if (target.IndexOf('/') < 0)
            {
                return string.Equals(go.name, target, StringComparison.OrdinalIgnoreCase);
            }
            string path = PathOf(go);
            return path.Equals(target, StringComparison.OrdinalIgnoreCase)
                || path.EndsWith("/" + target, StringComparison.OrdinalIgnoreCase);
        }

        public static string PathOf(GameObject go)
        {
            if (go == null) return "(none)";
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        /// <summary>Where the object is on screen, seen by the first camera that shows it (UI objects: screen centre).</summary>
        private static Vector2 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform || Camera.main == null)
            {
                return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            }
            Vector3 point = Camera.main.WorldToScreenPoint(go.transform.position);
            return new Vector2(point.x, point.y);
        }

        #endregion
    }
}
