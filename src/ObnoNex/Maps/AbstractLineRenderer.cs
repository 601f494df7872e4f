using System;
using System.Collections.Generic;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

/// <summary>
/// Base of the map path lines: draws the line through the level buttons and animates the newest
/// segment; AnimationCompleted tells the path drawer when that animation ends.
/// </summary>
public abstract class AbstractLineRenderer : MonoBehaviour
{
    public event Action OnAnimationCompleted;

    public float lineAnimationDuration = 1f;
    public Vector3 linesOffsetPosition;

    public bool Initialized { get; protected set; }

    public abstract void Init();

    public abstract void DrawOrUpdatePathLine(List<AbstractLevelButton> levelsButtons);

    public abstract void StartLineAnimation(List<AbstractLevelButton> levelsButtons);

    protected void AnimationCompleted()
    {
        if (OnAnimationCompleted != null)
        {
            OnAnimationCompleted();
        }
    }
}
