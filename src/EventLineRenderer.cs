/*
 * Draws a level map path as two LineRenderer objects under one child container. The off line runs
 * through every visible level button and can be smoothed into a Catmull-Rom curve. The on line is
 * the prefix of that path up to the last unlocked or active button. DrawOrUpdatePathLine stores
 * the off path in pointsOff, and StartLineAnimation slices that stored path to fade in the newest
 * segment, so a draw must come before an animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Utils;
using UnityEngine;


public class EventLineRenderer : AbstractLineRenderer
{
    private const string PATHLINERENDERER_NAME = "pathLineRenderer";
    private const string LINE_ON_NAME = "LineOn";
    private const string LINE_OFF_NAME = "LineOff";
    private const string LINE_ANIMATION_NAME = "LineOnAnimation";
    private const string SHADER_PROPERTY = "_Alpha";
    private const float SHADER_MAX_VALUE = 1f;
    private GameObject pathLineRendererGameObject;

    private LineRenderer lineRendererOn;
    private LineRenderer lineRendererOff;
    private LineRenderer lineRendererOnAnimation;

    [SerializeField]
    private bool smoothLine;
    [SerializeField]
    private int smoothSubdivisions = 10;
    public Ease lineAnimationEaseType = Ease.InOutQuad;

    /// <summary>
    /// Off path from the last draw, including any interpolated points, kept so StartLineAnimation
    /// can cut its segment from the same curve.
    /// </summary>
    private List<Vector3> pointsOff = new List<Vector3>();

    public override void Init()
    {
        if (Initialized == false)
        {
            pathLineRendererGameObject = new GameObject(PATHLINERENDERER_NAME);
            // Passing false keeps the container at this object's local origin, so lines built from
            // button local positions line up with the buttons.
            pathLineRendererGameObject.transform.SetParent(transform, false);

            Initialized = true;
        }
        else
        {
            Debug.LogWarning("PathLineRenderer already initialized, skipping.");
        }
    }

    public override void DrawOrUpdatePathLine(List<AbstractLevelButton> levelsButtons)
    {
        // Lazy initialisation matters because CreateLine parents every line to the container
        // created in Init.
        if (Initialized == false)
        {
            Init();
        }

        if (lineRendererOn == null)
        {
            lineRendererOn = CreateLine(Singleton<DordaTo>.Instance.eventsController.lineRendererOn, LINE_ON_NAME);
        }

        if (lineRendererOff == null)
        {
            lineRendererOff = CreateLine(Singleton<DordaTo>.Instance.eventsController.lineRendererOff, LINE_OFF_NAME);
        }

        List<Vector3> worldPoints = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsVisible)
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition)
            .ToList();

        if (smoothLine)
        {
            pointsOff = Interpolate.NewCatmullRom(worldPoints.ToArray(), smoothSubdivisions, false)
                .ToList();
        }
        else
        {
            pointsOff = worldPoints;
        }

        lineRendererOff.positionCount = pointsOff.Count();
        lineRendererOff.SetPositions(pointsOff.ToArray());

        Vector3[] onPositions = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsUnlocked || abstractLevelButton.IsActive)
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition)
            .ToArray();

        // Finds the on line's end by exact position match. With visible buttons A, B, C, D and
        // unlocked A, B, the index is 1 and the range is A, B. No unlocked or active button makes
        // Last throw. If the point is not found, the index is -1 and the on line gets zero
        // positions.
        int onLastindex = pointsOff.FindIndex(p => p == onPositions.Last());
        IEnumerable<Vector3> onPoints = pointsOff.GetRange(0, onLastindex + 1);
        lineRendererOn.positionCount = onPoints.Count();
        lineRendererOn.SetPositions(onPoints.ToArray());

        pathLineRendererGameObject.transform.localPosition = linesOffsetPosition;
    }

    private LineRenderer CreateLine(GameObject prefabToInstantiate, string newName)
    {
        // The instance becomes a named child of the container and moves to the Background layer.
        // The LineRenderer is read from its root object.
        GameObject newInstance = StarWarsUtils.Instance.InstantiateAndSetAsChild(prefabToInstantiate, pathLineRendererGameObject.transform, newName);
        LineRenderer newLineRenderer = newInstance.GetComponent<LineRenderer>();
        newInstance.layer = LayerMask.NameToLayer("Background");
        return newLineRenderer;
    }

    public override void StartLineAnimation(List<AbstractLevelButton> levelsButtons)
    {
        if (lineRendererOnAnimation == null)
        {
            lineRendererOnAnimation = CreateLine(Singleton<DordaTo>.Instance.eventsController.lineRendererOn, LINE_ANIMATION_NAME);
        }

        Renderer onRenderer = lineRendererOnAnimation.gameObject.GetComponent<Renderer>();

        lineRendererOnAnimation.positionCount = 2;

        List<Vector3> onPositions = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsUnlocked || abstractLevelButton.IsActive)
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition)
            .ToList();

        // Needs at least two unlocked or active buttons. With five of them, GetRange(3, 2) keeps
        // the fourth and fifth, which is the newest step.
        onPositions = onPositions.GetRange(onPositions.Count - 2, 2);
        int onFirstindex = pointsOff.FindIndex(p => p == onPositions.First());
        int onLastindex = pointsOff.FindIndex(p => p == onPositions.Last());
        // Slicing pointsOff between the two positions makes the animated segment follow the off
        // line's curve, smoothed or not.
        IEnumerable<Vector3> onPoints = pointsOff.GetRange(onFirstindex, onLastindex - onFirstindex + 1);

        lineRendererOnAnimation.positionCount = onPoints.Count();
        lineRendererOnAnimation.SetPositions(onPoints.ToArray());

        // Alpha starts at zero and is tweened to 1 over lineAnimationDuration, then
        // AnimationCompleted is called.
        onRenderer.material.SetFloat(SHADER_PROPERTY, 0f);

        DOTween.To(() => onRenderer.material.GetFloat(SHADER_PROPERTY), x => onRenderer.material.SetFloat(SHADER_PROPERTY, x), SHADER_MAX_VALUE, lineAnimationDuration)
            .SetEase(lineAnimationEaseType).OnComplete(AnimationCompleted);
    }
}
