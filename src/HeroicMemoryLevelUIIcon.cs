/*
 * Keeps exactly one of the lock and unlock objects active. Neither reference is checked, so both
 * must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroicMemoryLevelUIIcon : MonoBehaviour
{
    public GameObject lockIcon;
    public GameObject unlockIcon;

    public void Lock()
    {
        lockIcon.SetActive(true);
        unlockIcon.SetActive(false);
    }

    public void Unlock()
    {
        lockIcon.SetActive(false);
        unlockIcon.SetActive(true);
    }
}
