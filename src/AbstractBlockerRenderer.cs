/*
 * Base renderer for blockers: subclasses show hits, regeneration and silent layer changes; the
 * pre-regeneration hook does nothing by default.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine.UI;


public abstract class AbstractBlockerRenderer : TileSpriteRenderer
{

    #region Abstract Methods    

    public abstract void HitBlocker();
    public abstract void RegenBlocker();
    public abstract void SilentChangeOfLayers(int newLayers);

    #endregion
    
    public virtual void OneTurnFromRegenerating() {}
}
