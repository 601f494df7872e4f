/*
 * Exposes animator controls for a cinematic actor: the "Appear" bool shows or hides it, and
 * "Flick" fires a one-shot trigger.
 */
using ObnoNex.Maps;

public class LeiaEventCinematicActor : CinematicActor
{
    public void DoAppear()
    {
        myAnimator.SetBool("Appear", true);
    }

    public void Disappear()
    {
        myAnimator.SetBool("Appear", false);
    }

    public void Flick()
    {
        myAnimator.SetTrigger("Flick");
    }
}
