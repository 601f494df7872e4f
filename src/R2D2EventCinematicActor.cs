/*
 * Toggles the "Project" bool on a separately assigned projector light animator to start or stop
 * projecting, leaving the actor's own animator untouched.
 */
using ObnoNex.Maps;
using UnityEngine;

public class R2D2EventCinematicActor : CinematicActor
{
    public Animator projectorLightAnimator;

    public void DoProject()
    {
        projectorLightAnimator.SetBool("Project", true);
    }

    public void QuitProject()
    {
        projectorLightAnimator.SetBool("Project", false);
    }
}
