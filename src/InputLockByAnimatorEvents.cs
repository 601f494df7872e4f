/*
 * Two public methods add and remove one configured lock context on InputManager, so input stays
 * blocked between the calls.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class InputLockByAnimatorEvents : MonoBehaviour
{
    public InputManagerLockContext lockContext;

    public void LockInputManager()
    {
        Singleton<InputManager>.Instance.AddLockContext(lockContext);
    }

    public void UnlockInputManager()
    {
        Singleton<InputManager>.Instance.RemoveLockContext(lockContext);
    }
}
