/*
 * Draws a planet map path as an off line and an on line from inspector-assigned prefabs, and
 * animates the newest step. DrawOrUpdatePathLine reads progress from the memory card and
 * configuration. It builds the off line from gate, active and locked buttons and, in two progress
 * cases, prepends an earlier level so the line has a starting point. StartLineAnimation redraws
 * the off line, fades a two-point on segment in and a matching off segment out. The next draw
 * destroys those animation lines, so each animation rebuilds them.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Utils;
using UnityEngine;


public class PlanetLineRenderer : AbstractLineRenderer
{
    private const string PATHLINERENDERER_NAME = "pathLineRenderer";
    private const string LINE_ON_NAME = "LineOn";
    private const string LINE_OFF_NAME = "LineOff";
    private const string LINE_ANIMATION_ON_NAME = "LineOnAnimationOn";
    private const string LINE_ANIMATION_OFF_NAME = "LineOnAnimationOff";
    private const string SHADER_PROPERTY = "_Alpha";
    private const float SHADER_MAX_VALUE = 1f;
    public GameObject lineOnPrefab;
    public GameObject lineOffPrefab;
    private GameObject pathLineRendererGameObject;
    private LineRenderer lineRendererOn;
    private LineRenderer lineRendererOff;
    private LineRenderer lineRendererOnAnimation;
    private LineRenderer lineRendererOffAnimation;

    public Ease lineAnimationEaseType = Ease.InOutQuad;

    public override void Init()
    {
        if (Initialized == false)
        {
            pathLineRendererGameObject = new GameObject(PATHLINERENDERER_NAME);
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
        // Next level index in the current map, compared below with the map's node count.
        int currentLevelIndex =
            Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<DordaTo>.Instance
                .memoryCard.user.GetCurrentMap());
        int levelCount = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());

        if (Initialized == false)
        {
            Init();
        }

        if (lineRendererOn == null)
        {
            lineRendererOn = CreateLine(lineOnPrefab, LINE_ON_NAME);
        }

        if (lineRendererOff == null)
        {
            lineRendererOff = CreateLine(lineOffPrefab, LINE_OFF_NAME);
        }

        // Off points are buttons that are an opened gate, active, or visible but locked.
        IEnumerable<Vector3> offPoints = levelsButtons
            .Where(abstractLevelButton =>
                IsOpenedGate(abstractLevelButton) || abstractLevelButton.IsActive ||
                (abstractLevelButton.IsVisible && !abstractLevelButton.IsUnlocked))
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition);

        List<Vector3> pointsOff = offPoints.ToList();

        // A lone off point cannot draw a segment. Outside a return from a game, if the next level
        // is not the map's last and has no stars, the previous button is prepended. For index 3 of
        // 10, a single point P becomes [button 2, P]. Index 0 has no predecessor. This relies on
        // levelsButtons being ordered by level index.
        if (pointsOff.Count == 1 && 
            Singleton<MapController>.Instance.cameFromGameBlackBoardCached == false && 
            currentLevelIndex < levelCount-1)
        {
            PathDrawerPlanet pathDrawerPlanet = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;

            if (pathDrawerPlanet != null)
            {
                if (currentLevelIndex != 0)
                {
                    if(levelsButtons[currentLevelIndex].Stars == 0)
                    {
                        pointsOff.Insert(0,levelsButtons[currentLevelIndex - 1].gameObject.transform.localPosition);
                    }
                }
            }

        }

        // After a win on the farthest level, the played level's button is prepended so the off
        // line starts there. A matching levelNumber must exist, or the null result is
        // dereferenced.
        if (Singleton<MapController>.Instance.cameFromGameBlackBoardCached &&
            Singleton<MapController>.Instance.isWinBlackboardCached &&
            Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached)
        {
            pointsOff.Insert(0, levelsButtons.FirstOrDefault(l => l.levelNumber == Singleton<BlackBoard>.Instance.LevelNumber).gameObject.transform.localPosition);
        }
        
        lineRendererOff.positionCount = pointsOff.Count;
        lineRendererOff.SetPositions(pointsOff.ToArray());

        // Unlike the event renderer, the on line runs straight through all unlocked or active
        // buttons with no smoothing.
        Vector3[] onPositions = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsUnlocked || abstractLevelButton.IsActive)
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition).ToArray();

        lineRendererOn.positionCount = onPositions.Length;
        lineRendererOn.SetPositions(onPositions);

        pathLineRendererGameObject.transform.localPosition = linesOffsetPosition;

        // Once destroyed, Unity's overloaded null check reports these fields as null, so the next
        // StartLineAnimation recreates them.
        if (lineRendererOnAnimation != null)
        {
            Destroy(lineRendererOnAnimation.gameObject);
        }

        if (lineRendererOffAnimation != null)
        {
            Destroy(lineRendererOffAnimation.gameObject);
        }
    }

    /// <summary>
    /// True only for the path drawer's next heroic button while it has zero stars. Any other
    /// button, or a path drawer that is not a PathDrawerPlanet, yields false.
    /// </summary>
    private bool IsOpenedGate(AbstractLevelButton abstractLevelButton)
    {
        HeroicLevelButton heroicLevelButton = abstractLevelButton as HeroicLevelButton;

        if (heroicLevelButton != null)
        {
            PathDrawerPlanet pathDrawerPlanet = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;

            if (pathDrawerPlanet != null)
            {
                return heroicLevelButton == pathDrawerPlanet.NextHeroicLevelButton &&
                       heroicLevelButton.Stars == 0;
            }

            return false;
        }

        return false;

    }

    private LineRenderer CreateLine(GameObject prefabToInstantiate, string newName)
    {
        GameObject newInstance = StarWarsUtils.Instance.InstantiateAndSetAsChild(prefabToInstantiate, pathLineRendererGameObject.transform, newName);
        LineRenderer newLineRenderer = newInstance.GetComponent<LineRenderer>();

        newInstance.layer = LayerMask.NameToLayer("Background");
        return newLineRenderer;
    }

    public override void StartLineAnimation(List<AbstractLevelButton> levelsButtons)
    {
        if (lineRendererOnAnimation == null)
        {
            lineRendererOnAnimation = CreateLine(lineOnPrefab, LINE_ANIMATION_ON_NAME);
        }

        if (lineRendererOffAnimation == null)
        {
            lineRendererOffAnimation = CreateLine(lineOffPrefab, LINE_ANIMATION_OFF_NAME);
        }

        // Rewrites the off line without the gate rule or prepended points. lineRendererOff must
        // already exist, so a draw must come first.
        List<Vector3> offPoints = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsActive || (abstractLevelButton.IsVisible && !abstractLevelButton.IsUnlocked))
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition).ToList();

        lineRendererOff.positionCount = offPoints.Count;
        lineRendererOff.SetPositions(offPoints.ToArray());

        Renderer rendererOn = lineRendererOnAnimation.gameObject.GetComponent<Renderer>();

        lineRendererOnAnimation.positionCount = 2;

        List<Vector3> onPositions = levelsButtons
            .Where(abstractLevelButton => abstractLevelButton.IsUnlocked || abstractLevelButton.IsActive)
            .Select(abstractLevelButton => abstractLevelButton.gameObject.transform.localPosition).ToList();

        // Needs at least two unlocked or active buttons. The last two, in path order, form the
        // segment that fades in.
        lineRendererOnAnimation.SetPositions(onPositions.GetRange(onPositions.Count - 2, 2).ToArray());

        rendererOn.material.SetFloat(SHADER_PROPERTY, 0f);

        DOTween.To(() => rendererOn.material.GetFloat(SHADER_PROPERTY), x => rendererOn.material.SetFloat(SHADER_PROPERTY, x), SHADER_MAX_VALUE, lineAnimationDuration)
            .SetEase(lineAnimationEaseType).OnComplete(AnimationCompleted);

        Renderer rendererOff = lineRendererOffAnimation.gameObject.GetComponent<Renderer>();

        lineRendererOffAnimation.positionCount = 2;

        // Reversing moves the two newest on positions to the front in the opposite order, so the
        // fading-out segment covers the same step.
        onPositions.Reverse();

        lineRendererOffAnimation.SetPositions(onPositions.ToArray());

        // Starts fully visible and fades to zero with the same duration and ease. With no
        // completion callback on this tween, AnimationCompleted comes only from the on tween.
        rendererOff.material.SetFloat(SHADER_PROPERTY, SHADER_MAX_VALUE);

        DOTween.To(() => rendererOff.material.GetFloat(SHADER_PROPERTY), x => rendererOff.material.SetFloat(SHADER_PROPERTY, x), 0, lineAnimationDuration)
            .SetEase(lineAnimationEaseType);
    }
}
