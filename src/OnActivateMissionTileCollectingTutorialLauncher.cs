/*
 * Launches its tutorial items in two stages. It first waits for a tile-collecting mission to be
 * activated, then waits for the next match-3 game start. Each handler unsubscribes itself, so each
 * stage fires once.
 */
using DG.Tweening;
using UnityEngine;
using ObnoNex.Missions;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;

public class OnActivateMissionTileCollectingTutorialLauncher : AbstractTutorialLauncher
{
    private void Awake()
    {
        MissionsManager.OnActivateMissionTileCollecting += HandleOnActivateMissionTileCollecting;
    }

    private void OnDestroy()
    {
        MissionsManager.OnActivateMissionTileCollecting -= HandleOnActivateMissionTileCollecting;
        // Removing both handlers covers destruction at any stage; removing a handler that was
        // never added is harmless.
        Match3Logic.OnStartGame -= HandleOnStartGame;
    }

    void HandleOnActivateMissionTileCollecting(string missionId)
    {
        MissionsManager.OnActivateMissionTileCollecting -= HandleOnActivateMissionTileCollecting;
        // The tutorial is armed for the next board start, not the current one.
        Match3Logic.OnStartGame += HandleOnStartGame;
    }

    void HandleOnStartGame(int boardNum)
    {
        Match3Logic.OnStartGame -= HandleOnStartGame;
        PlayTutorialItems();
    }
}
