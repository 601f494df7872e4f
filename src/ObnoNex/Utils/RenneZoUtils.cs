using UnityEngine;

namespace ObnoNex.Utils
{
    /// <summary>
    /// The match-3 engine's helpers (see GameUtils).
    /// </summary>
    public partial class RenneZoUtils : GameUtils<RenneZoUtils>
    {
        /// <summary>
        /// The first active cage destroyer in the scene, or null when there is none.
        /// </summary>
        public CageDestroyer GetAvailableCageDestroyer()
        {
            foreach (CageDestroyer cageDestroyer in FindObjectsOfType<CageDestroyer>())
            {
                if (cageDestroyer.isActiveAndEnabled)
                {
                    return cageDestroyer;
                }
            }
            return null;
        }
    }
}
