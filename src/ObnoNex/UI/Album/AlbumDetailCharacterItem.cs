/*
 * Shows a reward character portrait in either its unlocked or its locked look; each missing
 * reference is logged and skipped while the rest are still set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Album
{
    public class AlbumDetailCharacterItem : MonoBehaviour
    {
        [Header("References")]
        public GameObject lockedGo;
        public GameObject unLockedGo;

        [Space(5)]
        public Image portrait;

        /// <summary>
        /// Gives the two objects opposite active states, so exactly one shows when both are
        /// assigned.
        /// </summary>
        public void InitComponent(Sprite portrait, bool isUnlocked)
        {
            if (unLockedGo == null) Debug.LogError("[AlbumDetailCharacterItem] Not configured unlocked");
            else unLockedGo.SetActive(isUnlocked);

            if (lockedGo == null) Debug.LogError("[AlbumDetailCharacterItem] Not configured locked");
            else lockedGo.SetActive(!isUnlocked);

            if (this.portrait == null) Debug.LogError("[AlbumDetailCharacterItem] Not configured portrait");
            else this.portrait.sprite = portrait;
        }
    }
}
