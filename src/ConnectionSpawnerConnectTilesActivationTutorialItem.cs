/*
 * Tutorial step that sets the board connection spawner's canConnectTiles flag to activation and
 * finishes at once. It does nothing if the board has no spawner.
 */
using UnityEngine;
using ObnoNex.Utils;

public class ConnectionSpawnerConnectTilesActivationTutorialItem : AbstractTutorialItem
{
    [Header("ConnectionSpawner config")]
    public bool activation;

    private SWConnectionSpawner connectionSpawner;

    public override void PlayTutorial()
    {
        connectionSpawner = TutorialBoardController.Instance.GetConnectionSpawner();
        if (connectionSpawner == null) return;
        connectionSpawner.canConnectTiles = activation;
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
