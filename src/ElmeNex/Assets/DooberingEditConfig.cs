using UnityEngine;

namespace ElmeNex.Assets
{
    /// <summary>
    /// Asset with the settings of the "doobering" (rewards flying from a popup to their counters),
    /// handed by the rewards popup items to BaseReward.MoveTo. Its fields are the ones MoveTo reads.
    /// </summary>
    public class DooberingEditConfig : ScriptableObject
    {
    }
}
