/*
 * Runs the missions manager's map-missions process for the current event and completes when that
 * process signals its end. Init refreshes the map mission data and caches the chapter that
 * CheckCondition reads.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.Maps;
using Core.Json.Levels;
using ObnoNex.Missions;
using ObnoNex.AppManager;
using System;

public class ShowEventMissions : FlowAction
{
    EventChapter eventChapter = new EventChapter();

    public ShowEventMissions()
    {
    }

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
        Singleton<DordaTo>.Instance.missionsManager.UpdateMapMissionsData();
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Without an event pass, the process always runs. With a pass, it runs only right after a
        // won game; returning from a loss, or entering from outside a game, gives false.
        if (!eventChapter.eventPass)
            hasToRun.Invoke(true);
        else
        {
            if (Singleton<MapController>.Instance.cameFromGameBlackBoardCached 
                && Singleton<MapController>.Instance.isWinBlackboardCached)
                hasToRun.Invoke(true);
            else
                hasToRun.Invoke(false);
        }

        yield return null;
    }

    protected override void Action()
    {    
        // Subscribing before the process starts means a finish signal raised during
        // ExecuteMapMissionsProcess is still caught.
        MissionsManager.OnFinishMapMissionsProcess += OnFinishMapMissionsProcess;
        Singleton<DordaTo>.Instance.missionsManager.ExecuteMapMissionsProcess(false, false, true);
    }

    private void OnFinishMapMissionsProcess()
    {
        MissionsManager.OnFinishMapMissionsProcess -= OnFinishMapMissionsProcess;
        ActionCompleted();
    }
}
