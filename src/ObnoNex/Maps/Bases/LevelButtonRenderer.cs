/*
 * Mirrors a level node's state in two ways at once: it switches optional child GameObjects on or
 * off and, when an active Animator is present, sets matching parameters and triggers. Every call
 * goes through null-guarded helpers, so a missing graphic or animator is skipped without error.
 * The IsUnlockedShown, IsActiveShown and TierShown properties record what was last applied,
 * whether or not the animator received it. InitComponent should run first, so that a child
 * Animator is found before the initial locked, zero-tier look is pushed.
 */
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

namespace ObnoNex.Maps.Bases
{
    /// <summary>
    /// The visual of a map level node: shows the locked, unlocked and active looks, the stars of
    /// the tier reached, the hard ribbon, the purchasable look of a gate and the tile to collect;
    /// an Animator, when there is one, gets the same states as parameters ("Unlocked", "Active",
    /// "Enabled", "Tier") and triggers ("Unlock", "Activate", "OpenChest", "Purchasable").
    /// </summary>
    public class LevelButtonRenderer : AbstractLevelButtonRenderer
    {
        #region INSPECTOR MEMBERS
        [Header("Looks")]
        public GameObject lockedGraphic;
        public GameObject unlockedGraphic;
        public GameObject activeGraphic;
        public GameObject purchasableGraphic;
        public GameObject hardRibbon;
        public GameObject[] stars = new GameObject[0];

        [Header("Tile to collect")]
        public bool canShowTileToCollect = true;
        public SpriteRenderer tileToCollectRenderer;

        [Header("Animation")]
        public Animator animator;
        #endregion

        #region STATE
        public bool IsUnlockedShown { get; private set; }
        public bool IsActiveShown { get; private set; }
        public int TierShown { get; private set; }
        #endregion

        public override void InitComponent()
        {
            if (animator == null)
            {
                // Falls back to the first Animator on this object or its active children. If there
                // is none, animator stays null and every animator helper does nothing.
                animator = GetComponentInChildren<Animator>();
            }
            // The starting look is locked with no stars. While the animator is inactive, only the
            // GameObjects change.
            Lock();
            SetTier(0);
        }

        /// <summary>
        /// An active node is an open one too.
        /// </summary>
        public override void Activate()
        {
            // ShowOpen comes first, so activating a node that is still locked also hides its
            // locked graphic and sets Unlocked.
            ShowOpen();
            IsActiveShown = true;
            Show(activeGraphic, true);
            Trigger("Activate");
            SetBool("Active", true);
        }

        public override void DirectActivate()
        {
            // Reaches the same state as Activate but fires no "Activate" trigger.
            ShowOpen();
            IsActiveShown = true;
            Show(activeGraphic, true);
            SetBool("Active", true);
        }

        public override void Desactivate()
        {
            // Clears only the active look; the node stays shown as unlocked.
            IsActiveShown = false;
            Show(activeGraphic, false);
            SetBool("Active", false);
        }

        public override void Enable()
        {
            SetBool("Enabled", true);
        }

        public override void Disable()
        {
            SetBool("Enabled", false);
        }

        public override void Unlock()
        {
            IsUnlockedShown = true;
            Show(lockedGraphic, false);
            Show(unlockedGraphic, true);
            // Unlock hides the purchasable look, while Lock leaves that graphic as it is.
            Show(purchasableGraphic, false);
            Trigger("Unlock");
            SetBool("Unlocked", true);
        }

        public override void Lock()
        {
            IsUnlockedShown = false;
            Show(lockedGraphic, true);
            Show(unlockedGraphic, false);
            SetBool("Unlocked", false);
        }

        /// <summary>
        /// Shows as many stars as the tier number: tier 2 lights the first two.
        /// </summary>
        public override void SetTier(int tierNumber)
        {
            // A negative tier clamps to 0. A tier above stars.Length lights every star, and the
            // animator gets the full value: tier 5 with 3 stars shows 3 and sets Tier to 5.
            TierShown = Mathf.Max(0, tierNumber);
            for (int i = 0; i < stars.Length; i++)
            {
                Show(stars[i], i < TierShown);
            }
            SetInt("Tier", TierShown);
        }

        public override void SetAnimateTier(int tierNumber)
        {
            SetTier(tierNumber);
            // The trigger fires after the stars and Tier are set, so the animation starts from the
            // new tier.
            Trigger("NewTier");
        }

        public override void SetAsPurchasable()
        {
            Show(purchasableGraphic, true);
            Trigger("Purchasable");
        }

        public override void ShowHard()
        {
            Show(hardRibbon, true);
        }

        public override bool HasTileToCollect()
        {
            // Reports only the inspector flag, not whether tileToCollectRenderer is assigned.
            return canShowTileToCollect;
        }

        public override void ShowTileToCollect(Sprite tileSprite)
        {
            if (tileToCollectRenderer != null)
            {
                tileToCollectRenderer.sprite = tileSprite;
                // A null sprite hides the tile's object instead of leaving an empty renderer
                // visible.
                tileToCollectRenderer.gameObject.SetActive(tileSprite != null);
            }
        }

        /// <summary>
        /// Opens the chest of a checkpoint node.
        /// </summary>
        public void OpenChest()
        {
            Trigger("OpenChest");
        }

        #region Helpers
        /// <summary>
        /// Used by Activate and DirectActivate. Unlike Unlock, it fires no "Unlock" trigger and
        /// leaves purchasableGraphic untouched.
        /// </summary>
        private void ShowOpen()
        {
            IsUnlockedShown = true;
            Show(lockedGraphic, false);
            Show(unlockedGraphic, true);
            SetBool("Unlocked", true);
        }

        private static void Show(GameObject go, bool visible)
        {
            if (go != null)
            {
                go.SetActive(visible);
            }
        }

        /// <summary>
        /// While the node or its animator is inactive, animator calls are dropped rather than
        /// queued.
        /// </summary>
        private void Trigger(string trigger)
        {
            if (animator != null && animator.isActiveAndEnabled)
            {
                animator.SetTrigger(trigger);
            }
        }

        private void SetBool(string parameter, bool value)
        {
            if (animator != null && animator.isActiveAndEnabled)
            {
                animator.SetBool(parameter, value);
            }
        }

        private void SetInt(string parameter, int value)
        {
            if (animator != null && animator.isActiveAndEnabled)
            {
                animator.SetInteger(parameter, value);
            }
        }
        #endregion
    }
}
