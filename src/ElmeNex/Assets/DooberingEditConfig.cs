using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace ElmeNex.Assets
{
    /// <summary>
    /// Asset with the settings of the "doobering" (rewards flying from a popup to their counters),
    /// handed by the rewards popup items to BaseReward.MoveTo: for each case, the object of the
    /// current window to fly to and how the flight goes.
    /// </summary>
    public class DooberingEditConfig : ScriptableObject
    {
        [Serializable]
        public class CaseSettings
        {
            public BaseReward.Cases rewardCase;
            /// <summary>
            /// Name of the target object (a counter icon) in the current window.
            /// </summary>
            public string targetName;
            public float delay = 0f;
            public float duration = 0.6f;
            public Ease ease = Ease.InBack;
            /// <summary>
            /// Scale at the end of the flight, relative to the start.
            /// </summary>
            public float endScale = 0.3f;
            public string sfxOnReach;
        }

        public List<CaseSettings> cases = new List<CaseSettings>();

        /// <summary>
        /// The settings of a case, or null when the asset has none for it.
        /// </summary>
        public CaseSettings GetSettings(BaseReward.Cases rewardCase)
        {
            for (int i = 0; i < cases.Count; i++)
            {
                if (cases[i] != null && cases[i].rewardCase == rewardCase)
                {
                    return cases[i];
                }
            }
            return null;
        }
    }
}
