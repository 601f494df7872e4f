/*
 * Decides whether voice-over audio should be checked on the map and asks the scene's
 * VOAudioController to do it for the relevant level. CheckCondition stores respFirstCheck and
 * Action reuses it, so Action relies on the condition having run first.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.Maps;
using UnityEngine;

public class CheckVOEventAudio : FlowAction
{
    /// <summary>
    /// When set, a chapter with no finished level also triggers the check, not only a win on
    /// returning from a game.
    /// </summary>
    public bool checkFirstLevel = false;
    private VOAudioController voController = null;
    private bool respFirstCheck;

    protected override void Init()
    {
        voController = GameObject.FindObjectOfType<VOAudioController>();
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        EventProgressionSlot eventProgressionSlot = ObnoNex.AppManager.DordaTo.Instance.memoryCard.eventProgression.GetEventProgression(ObnoNex.AppManager.DordaTo.Instance.memoryCard.user.GetCurrentMap(), "coreMemories");

        bool respDefault = ObnoNex.Maps.MapController.Instance.isWinBlackboardCached && ObnoNex.Maps.MapController.Instance.cameFromGameBlackBoardCached;
        // A farthestLevelFinished of -1 marks progression with no finished level; a missing slot
        // counts as false.
        respFirstCheck = eventProgressionSlot != null && eventProgressionSlot.farthestLevelFinished == -1;

        if (checkFirstLevel)
        {
            hasToRun(respDefault || respFirstCheck);
        }
        else
        {
            hasToRun(respDefault);
        }

            yield return null;
    }

    protected override void Action()
    {
        if (voController != null)
        {
            // -1 is passed in the first-level case; otherwise the level cached from the game just
            // played is used.
            if (respFirstCheck)
            {
                voController.CheckVOAudio(-1);
            }
            else
            {
                int lvlIndex = Singleton<MapController>.Instance.levelNumberBlackBoardCached;
                voController.CheckVOAudio(lvlIndex);
            }    
        }

        ActionCompleted();
    }
}
