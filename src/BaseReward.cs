using System;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Assets;
using ElmeNex.Core.Utils;

/// <summary>
/// A reward shown in the rewards popup. When the popup closes it "doobers": flies to the counter
/// of what it gives (gems, unlimited lives, the album for characters, the items for the rest),
/// as the DooberingEditConfig of the popup sets for its case.
/// </summary>
public abstract class BaseReward : MonoBehaviour
{
    public enum Cases
    {
        Cards,
        CardsFromChest,
        Gems,
        GemsFromChest,
        UnlimitedLifes,
        UnlimitedLifesFromChest,
        Consumables,
        ConsumablesFromChest
    }

    [HideInInspector]
    public string rewardName;
    [HideInInspector]
    public string family;

    public string RewardName
    {
        get { return rewardName; }
    }

    /// <summary>
    /// Flies this reward to the target of its case and calls onComplete when it lands. The target
    /// is looked up by name in the current window; its position is brought from the UI camera into
    /// camera's world. Without a target the reward shrinks where it is.
    /// </summary>
    public void MoveTo(DooberingEditConfig configuration, Cases rewardCase, Camera camera, Action onComplete)
    {
        DooberingEditConfig.CaseSettings settings = configuration != null ? configuration.GetSettings(rewardCase) : null;
        if (settings == null)
        {
            settings = new DooberingEditConfig.CaseSettings();
            settings.rewardCase = rewardCase;
        }

        Vector3 destination = transform.position;
        Transform target = FindTarget(settings.targetName);
        if (target != null)
        {
            destination = ToCameraWorld(target.position, camera);
        }

        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOMove(destination, settings.duration).SetEase(settings.ease));
        sequence.Join(transform.DOScale(transform.localScale * settings.endScale, settings.duration).SetEase(settings.ease));
        sequence.SetDelay(settings.delay);
        sequence.OnComplete(() =>
        {
            if (!string.IsNullOrEmpty(settings.sfxOnReach))
            {
                AudioEventsBroadcaster.SendAudioEvent(settings.sfxOnReach, MasterSoundManager.EventOption.PLAY);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private static Transform FindTarget(string targetName)
    {
        if (string.IsNullOrEmpty(targetName) || !Singleton<WindowManager>.IsInstanceValid)
        {
            return null;
        }

        Window window = Singleton<WindowManager>.Instance.CurrentWindow;
        if (window == null || window.GameObject == null)
        {
            return null;
        }
        return FindChild(window.GameObject.transform, targetName);
    }

    private static Transform FindChild(Transform parent, string childName)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == childName)
            {
                return child;
            }
            Transform found = FindChild(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// A UI position seen through the window canvas camera, at this reward's depth in camera.
    /// </summary>
    private Vector3 ToCameraWorld(Vector3 uiPosition, Camera camera)
    {
        Camera uiCamera = Singleton<WindowManager>.Instance.Canvas != null ? Singleton<WindowManager>.Instance.Canvas.worldCamera : null;
        if (camera == null || uiCamera == null || camera == uiCamera)
        {
            return new Vector3(uiPosition.x, uiPosition.y, transform.position.z);
        }

        Vector3 screen = uiCamera.WorldToScreenPoint(uiPosition);
        screen.z = camera.WorldToScreenPoint(transform.position).z;
        return camera.ScreenToWorldPoint(screen);
    }
}
