/*
 * Drives an Animator on a match-3 board. Once the level is loaded, it subscribes to the custom win
 * event and initializes the percentage reactor on the same object. On a win, it sets the End
 * trigger.
 */
namespace ObnoNex.Game.WorldRepresentation.Layout
{
    using UnityEngine;
    using ObnoNex.UI.Windows;
    using ObnoNex.Utils;

    public class DeathStarArrivingController : MonoBehaviour
    {
        public Animator myAnimator;
    #region PRIVATE_METHODS
        protected virtual void Awake()
        {
            try
            {
                //Should subscribe to OnLevelLoaded, maybe it was already launched
                if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.isMatch3EngineInitialized)
                {
                    HandleOnLevelLoaded();
                }
                else
                {
                    Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
                }
                
            }
            catch (System.Exception exception)
            {
                // Rethrows as a plain Exception whose message is prefixed with the class and
                // method name.
                throw new System.Exception("DeathStarArrivingController.Awake exception " + exception.Message);
            }
        }

        protected void InitComponent()
        {
            WinPanelWindowLogic.OnWinCustom += HandleOnWin;
            // Requires a DeathStarArrivingWinPercentageReactor on the same GameObject; without one
            // GetComponent returns null and this line throws.
            GetComponent<DeathStarArrivingWinPercentageReactor>().InitComponent();
        }

        private void OnDestroy()
        {
            Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
            WinPanelWindowLogic.OnWinCustom -= HandleOnWin;
        }

        private void HandleOnLevelLoaded()
        {
            InitComponent();
        }
        
        private void HandleOnWin()
        {
            myAnimator.SetTrigger("End");
        }

        /// <summary>
        /// Leaves the board through the utility singleton's GoToDroidBayFromGameOrEvent.
        /// </summary>
        public void ExitFalconAnimation()
        {
            StarWarsUtils.Instance.GoToDroidBayFromGameOrEvent();
        }
    #endregion
    }
}
