using System;
using UnityEngine;

namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// One Update for many listeners: the character animators subscribe to a static event that
    /// this object raises every frame. The first subscription brings the object into the scene.
    /// </summary>
    public class UpdateManager : Singleton<UpdateManager>
    {
        private static event Action onUpdateCharacterAnimators;

        public static event Action OnUpdateCharacterAnimators
        {
            add
            {
                onUpdateCharacterAnimators += value;
                if (!IsInstanceValid && Instance != null)
                {
                    DontDestroyOnLoad(Instance.gameObject);
                }
            }
            remove { onUpdateCharacterAnimators -= value; }
        }

        private void Update()
        {
            if (onUpdateCharacterAnimators != null)
            {
                onUpdateCharacterAnimators();
            }
        }
    }
}
