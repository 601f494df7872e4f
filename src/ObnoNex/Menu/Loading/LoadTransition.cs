using UnityEngine;

namespace ObnoNex.Menu.Loading
{
    /// <summary>
    /// One look of the loading screen's transition: the mask texture of the wipe and the trigger of
    /// the transition animator that plays it.
    /// </summary>
    [System.Serializable]
    public class LoadTransition
    {
        public Texture2D alphaMask;
        public string trigger;
    }
}
