// Stand-in for the Unity player: the device's input. A tap goes to the UI object's pointer handler through the event
// system (or, on a world object, to the gesture library as a finger's tap), a swipe on the board is a finger dragged
// from a cell to its neighbour (the gesture library's host input), back and keys are presses seen by Input.
using System;
using System.Collections.Generic;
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
                if (text != null && string.Equals(text.text.Trim(), target, StringComparison.OrdinalIgnoreCase))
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
