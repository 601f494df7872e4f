/*
 * Base for animators that travel and shoot. InitController runs the base setup and then hands this
 * animator to both helpers, so both fields must be assigned before it is called.
 */
using UnityEngine;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public abstract class ShooterAnimator : CharacterAnimator
{
    public TravelAnimHelper travelAnim;
    public ShootAnimHelper shootAnim;

    public override void InitController(Character _character)
    {
        base.InitController(_character);

        travelAnim.Init(this);
        shootAnim.Init(this);
    }
}
