// Stand-in for the Unity player: texts of the built scenes, translated by the game's Localize component as the
// scene's labels are (each shows its key until the game's localization is ready).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Loc
    {
        public static Text Label(GameObject parent, string name, string key)
        {
            Text label = Make.Label(parent, name, key);
            label.gameObject.AddComponent<Localize>().key = key;
            return label;
        }

        public static Button Button(GameObject parent, string name, string key, UnityAction onClick)
        {
            Button button = Make.Button(parent, name, null, onClick);
            Label(button.gameObject, "Text", key);
            return button;
        }
    }
}
