/*
 * Sets a reward through the base class, then refreshes the assigned droid icon.
 */
using UnityEngine;

public class MultiDroidSimpleReward : SimpleReward {
    public DroidIcon droidIcon;

    public MultiDroidSimpleReward() {

    }

    public override void SetReward(string _rewardName, int quantity, string _family, bool isUI = false) {
        base.SetReward(_rewardName, quantity, _family, isUI);

        // Runs after base setup; droidIcon must be assigned beforehand.
        droidIcon.SetIcon();
    }
}
