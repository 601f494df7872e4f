/*
 * Shows one reward tier's state by switching which of up to four background objects is active,
 * then hands the tier's rewards to an attached reward list. Configure is the entry point: it picks
 * the background for the state and passes state and rewards on only when the tier has at least one
 * reward and a reward list is assigned. Refresh forwards to the reward list so its layout can be
 * rebuilt. The coming-soon background is optional, while the other three are toggled without a
 * null check.
 */
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using UnityEngine;

namespace ObnoNex.UI.Planet
{
    public class LevelInfoRewardContainerV2 : MonoBehaviour
    {
        public enum TierState { Locked, Unlocked, Done, Coming_Soon};

        [Header("References Background")] 
        public GameObject baseBackground;
	    public GameObject lockedBackground;
	    public GameObject doneBackground;
	    public GameObject comingSoonBackground;

	    public GameObject body;

	    public LevelInfoRewardStateV2 rewardInfo;

	    public void Configure(TierState newState, List<Reward> tier)
	    {
            ConfigureBackground(newState, tier);
	    }
	    
	    public void Refresh()
	    {
		    if (this.rewardInfo != null)
		    {
			    this.rewardInfo.Refresh();
		    }
	    }

	    protected void ConfigureBackground(TierState state, List<Reward> tier)
	    {
            // A state outside the four cases leaves every background as it was.
            switch (state)
            {
	            case TierState.Coming_Soon:
	            {
		            this.SetComingSoonState();
		            break;
	            }
                    
                case TierState.Locked:
                {
                    this.SetLockedState();
                    break;
                }
                case TierState.Unlocked:
                {
                    this.SetUnlockedState();
                    break;
                }
                case TierState.Done:
                {
                    this.SetDoneState();
                    break;
                }
            }

            // A null or empty tier leaves the reward list untouched, so entries created by an
            // earlier Configure stay on screen.
            if (tier != null && tier.Count > 0 && this.rewardInfo != null)
            {
                this.rewardInfo.Configure(state, tier);
            }
        }

	    private void SetLockedState()
	    {
		    this.baseBackground.SetActive(false);
		    this.lockedBackground.SetActive(true);
		    this.doneBackground.SetActive(false);
		    // The coming-soon background is optional, so each of the four state setters checks it
		    // before toggling it.
		    if (this.comingSoonBackground != null)
		    {
			    this.comingSoonBackground.SetActive(false);
		    }
	    }

        private void SetUnlockedState()
        {
	        this.baseBackground.SetActive(true);
	        this.lockedBackground.SetActive(false);
	        this.doneBackground.SetActive(false);
	        if (this.comingSoonBackground != null)
	        {
		        this.comingSoonBackground.SetActive(false);
	        }
	    }

        private void SetDoneState()
        {
	        this.baseBackground.SetActive(false);
	        this.lockedBackground.SetActive(false);
	        this.doneBackground.SetActive(true);
	        if (this.comingSoonBackground != null)
	        {
		        this.comingSoonBackground.SetActive(false);
	        }
	    }
        
        private void SetComingSoonState()
        {
	        this.baseBackground.SetActive(false);
	        this.lockedBackground.SetActive(false);
	        this.doneBackground.SetActive(false);
	        if (this.comingSoonBackground != null)
	        {
		        this.comingSoonBackground.SetActive(true);
	        }
	    }
    }
}
