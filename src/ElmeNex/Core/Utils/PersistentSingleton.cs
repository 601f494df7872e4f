using UnityEngine;

namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// Singleton kept across scene loads. The instance is marked DontDestroyOnLoad as soon as it is
    /// known; a copy that a later scene brings in destroys itself in Start, leaving the first one.
    /// </summary>
    public abstract class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected override void OnInstanceRegistered()
        {
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void Start()
        {
            if (Instance != this && Instance != null)
            {
                Debug.Log(string.Format("[PersistentSingleton] A second {0} was found in '{1}'; destroying it.", typeof(T), name));
                Destroy(gameObject);
            }
        }
    }
}
