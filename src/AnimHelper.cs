/*
 * Base for animation helpers; Init stores the CharacterAnimator that subclasses later use.
 */
using DG.Tweening;
using UnityEngine;

public class AnimHelper
{
    protected CharacterAnimator characterAnimator;

    public AnimHelper() { }

    public virtual void Init(CharacterAnimator charAnimator)
    {
        characterAnimator = charAnimator;
    }
}
