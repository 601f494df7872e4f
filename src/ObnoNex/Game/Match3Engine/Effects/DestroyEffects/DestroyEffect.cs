using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Base of the effects tiles launch when destroyed (bombs, line clears, colour bombs, crystal bombs,
/// character and power-up attacks). InitAndLaunchEffect hands the effect its owner tile; the effect
/// calls OnEffectFinished when its work is done and then removes itself. The static events tell the
/// game about every effect that finished (its object went away) or was cancelled. The board is held
/// unstable from the launch until the effect's object goes.
/// </summary>
public abstract class DestroyEffect : MonoBehaviour
{
    /// <summary>
    /// Tile type numbers the effects compare tiles with.
    /// </summary>
    protected enum tileType : uint
    {
        None = TileType.None,
        RegularTile = TileType.Normal,
        HorizontalDirectionalTile = TileType.HorizontalDirectional,
        VerticalDirectionalTile = TileType.VerticalDirectional,
        BombTile = TileType.Bomb,
        ColorBombTile = TileType.ColorBomb,
        CrystalBombTile = TileType.CrystalBomb
    }

    public static event Action<DestroyEffect> OnDestroyEffectLaunched;
    public static event Action<DestroyEffect> OnDestroyEffectFinished;
    public static event Action<DestroyEffect> OnDestroyEffectCanceled;

    /// <summary>
    /// Called by the effect itself when its work is done.
    /// </summary>
    public Action<DestroyEffect> OnEffectFinished;

    [Header("Sound")]
    /// <summary>
    /// Audio events the effect asks for by index (0 when it starts, 1 when it hits or ends).
    /// </summary>
    public string[] sfxEvents = new string[0];

    [HideInInspector]
    public int destroyColor;

    private AbstractTile owner;
    private AbstractTile launchOwner;
    private bool isLaunched;
    private bool isCanceled;
    private bool holdsBoardLock;

    public AbstractTile ownerTile
    {
        get { return owner; }
        set
        {
            owner = value;
            if (value != null && !isLaunched)
            {
                isLaunched = true;
                launchOwner = value;
                HoldBoard();
                if (OnDestroyEffectLaunched != null)
                {
                    OnDestroyEffectLaunched(this);
                }
            }
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
        ReleaseBoard();

        if (!isLaunched || isCanceled)
        {
            return;
        }

        TakeAlongCombinedPartner();

        if (OnDestroyEffectFinished != null)
        {
            OnDestroyEffectFinished(this);
        }
    }

    /// <summary>
    /// A combination effect is done: the partner of its owner, left alone meanwhile, goes now.
    /// </summary>
    private void TakeAlongCombinedPartner()
    {
        TriggerTile owningTrigger = launchOwner as TriggerTile;
        if (ReferenceEquals(owningTrigger, null) || !owningTrigger.isTriggerCombined)
        {
            return;
        }

        TriggerTile partner = owningTrigger.theOtherTileSwitched as TriggerTile;
        if (partner != null && partner.isTriggerCombined && !partner.isDestroying)
        {
            partner.Destroy(true, true, true, true);
        }
    }

    public abstract void InitAndLaunchEffect(AbstractTile owner, params object[] parameters);

    /// <summary>
    /// Stops the effect without its work being done.
    /// </summary>
    public virtual void CancelEffect()
    {
        if (isCanceled)
        {
            return;
        }

        isCanceled = true;
        StopAllCoroutines();
        ReleaseBoard();
        if (OnDestroyEffectCanceled != null)
        {
            OnDestroyEffectCanceled(this);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The board is not stable while an effect runs.
    /// </summary>
    private void HoldBoard()
    {
        if (!holdsBoardLock && Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic != null)
        {
            holdsBoardLock = true;
            Singleton<Match3Manager>.Instance.logic.UnstableLock++;
        }
    }

    private void ReleaseBoard()
    {
        if (holdsBoardLock)
        {
            holdsBoardLock = false;
            if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic != null)
            {
                Singleton<Match3Manager>.Instance.logic.UnstableLock--;
                Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
            }
        }
    }

    protected void RequestSFX(int index)
    {
        if (sfxEvents != null && index >= 0 && index < sfxEvents.Length && !string.IsNullOrEmpty(sfxEvents[index]))
        {
            AudioEventsBroadcaster.SendAudioEvent(sfxEvents[index]);
        }
    }
}
