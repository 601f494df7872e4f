/*
 * Holds an Inspector-assigned sprite array, with no logic of its own.
 */
using UnityEngine;

namespace ObnoNex.UI
{
    public class CustomAtlasGameLoader : MonoBehaviour
    {
        public Sprite[] sprite;
    }
}
