using UnityEngine;

public class HappaboreAnimator : CharacterAnimator
{
    #region Inspector Variables

    public ParticleSystem shakeParticles;

    [Header("Shake Animation")]
    public string shakeTrigger = "Shake";

    [Header("Stamp Animation")]
    public string stampTrigger = "Stamp";

    #endregion

    protected override void InitCustomRenderer()
    {
        wasRendererInitializated = true;
    }

    #region Public Methods

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void DoShakeAnim()
    {
        MyAnimator.SetTrigger(shakeTrigger);
        // shakeParticles must be assigned in the inspector.
        shakeParticles.Play();
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void DoStampAnim()
    {
        MyAnimator.SetTrigger(stampTrigger);
    }

    #endregion
}
