/*
 * Tweens the "_Steps" float on the renderer's material with DOTween so it tracks how far the
 * current chapter has progressed. Start sets the value with a zero-length tween. After a win on
 * the farthest level, it holds back one level so CleanAction can animate that last step over
 * cleanTime. OnCompletedClean is raised at the end of every tween, including the first one.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using System;
using UnityEngine;

public class CleanR2D2 : MonoBehaviour
{
    public float cleanTime = 2.0f;
    public Renderer renderer;

    private string currentChapter;
    private int fartherLevelFinished;
    private int totalLevels;

    private const string SHADER_PROPERTY = "_Steps";
    private const float SHADER_MAX_VALUE = 1f;

    public Action OnCompletedClean;

    protected void Start()
    {
        currentChapter = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        fartherLevelFinished = Singleton<DordaTo>.Instance.memoryCard.eventProgression.FarthestLevelFinished(currentChapter);
        totalLevels = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(currentChapter);

        bool doMiniClean = Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.cameFromGame 
            && Singleton<MapController>.Instance.levelNumberBlackBoardCached == fartherLevelFinished - 1
            && Singleton<MapController>.Instance.isWinBlackboardCached
            && Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached;

        // Example: the farthest finished level is 5 after just winning level 4, so the target is
        // level 4. The clamp keeps the level at 0 or above.
        TweenTo(0, !doMiniClean ? fartherLevelFinished : Mathf.Clamp(fartherLevelFinished - 1, 0, int.MaxValue));
    }

    public void CleanAction()
    {
        TweenTo(cleanTime, fartherLevelFinished);
    }

    protected void TweenTo(float time, int level)
    {
        // Maps a level to a share of SHADER_MAX_VALUE: with 10 levels, level 4 gives (4 + 1) / 10
        // = 0.5.
        float toValue = (level + 1) / (float)totalLevels * SHADER_MAX_VALUE;
        DOTween.To(() => { return renderer.material.GetFloat(SHADER_PROPERTY); },
                   (x) => { renderer.material.SetFloat(SHADER_PROPERTY, x); },
                   toValue,
                   time)
               .SetEase(Ease.InOutQuad)
               .OnComplete(() => { CleanCompleted(); });
    }

    private void CleanCompleted()
    {
        if (OnCompletedClean != null)
        {
            OnCompletedClean();
        }
    }
}
