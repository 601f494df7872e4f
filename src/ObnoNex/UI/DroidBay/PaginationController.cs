/*
 * Lights the page dot for the droid bay's selected memory. On Awake it shows DroidBayFSM's current
 * index if that singleton exists, then follows the static index-change event until destroyed.
 * SelectIndex turns on the on-dot at the index and turns off the off-dot there, with the reverse
 * for every other position.
 */
using ElmeNex.Core.Utils;
using ObnoNex.DroidBay;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.DroidBay
{
    public class PaginationController : MonoBehaviour
    {
        [Header("")]
        [Space(5)]
        public GameObject[] onDots;
        public GameObject[] offDots;

        private void Reset()
        {
        }

        private void Awake()
        {
            if(Singleton<DroidBayFSM>.IsInstanceValid)
            {
                SelectIndex(DroidBayFSM.Instance.CurrentMemoryIndex);
            }

            // The event is static, so the handler must be removed in OnDestroy or it would keep
            // calling into a destroyed object.
            DroidBayFSM.OnChangedCurrentMemoryIndex += HandleOnChangedCurrentMemoryIndex;
        }

        private void OnDestroy()
        {
            DroidBayFSM.OnChangedCurrentMemoryIndex -= HandleOnChangedCurrentMemoryIndex;
        }

        // Use this for initialization
        void Start()
        {
        }

        void HandleOnChangedCurrentMemoryIndex(int index)
        {
            SelectIndex(index);
        }

        /// <summary>
        /// Example with four dots and index 2: onDots[2] is active, and offDots 0, 1 and 3 are
        /// active. An index outside the arrays, such as -1, turns every on-dot off and every
        /// off-dot on.
        /// </summary>
        private void SelectIndex(int index)
        {
            // On
            for (int i = 0; i < onDots.Length; i++)
            {
                onDots[i].SetActive(index == i);
            }

            // Off
            for (int i = 0; i < offDots.Length; i++)
            {
                offDots[i].SetActive(index != i);
            }
        }
    }
}
