/*
 * A spawner that is set up in Awake to spawn Pipe tiles in the Pipe colour. Around each spawn, it
 * drives its renderer's before and after effects, choosing the before-effect's side from the sense
 * of the nearby match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class PipeSpawnerTile : SpawnerTile
{
    private PipeSpawnerRenderer spawnerRenderer;


    #region MBehaviour

    protected override void Awake()
    {
        base.Awake();
        spawnData = new AbstractAction.AbstractActionData.TileSpawnData();
        spawnData.toSpawnType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("Pipe");
        spawnData.toSpawnColor = Singleton<Match3Manager>.Instance.colorsAsset.GetIndex("Pipe");

        StartCoroutine(GetRenderer());
    }

    #endregion MBehaviour

    #region Initialization Functions

    protected override NearListenerHelper CreateNearListener()
    {
        // Built from layers with the flag set to true.
        return new NearListenerHelper(this, layers, true);
    }

    private IEnumerator GetRenderer()
    {
        while (!tileGraphicController.AreGraphicsLoaded)
        {
            yield return null;
        }
        // The renderer stays null until graphics load, and both spawn effects are skipped until
        // then.
        spawnerRenderer = GetComponentInChildren<PipeSpawnerRenderer>();
    }

    #endregion Initialization Functions

    #region Spawn

    protected override void RaiseOnBeforeSpawn(AbstractTile spawnedTile)
    {
        base.RaiseOnBeforeSpawn(spawnedTile);

        // Left is kept for diagonal or zero senses. For example, a sense of (0,3) normalises to
        // (0,1) and maps to Right, and (2,0) maps to Down.
        PipeSpawnerRenderer.MatchSense ms = PipeSpawnerRenderer.MatchSense.Left;
        if(nearMatch != null)
        {
            Vector2 sens = nearMatch.MatchSense.normalized;
            if (sens.y > 0 && sens.x == 0)
            {
                ms = PipeSpawnerRenderer.MatchSense.Right;
            }
            else if (sens.y < 0 && sens.x == 0)
            {
                ms = PipeSpawnerRenderer.MatchSense.Left;
            }
            else if (sens.y == 0 && sens.x > 0)
            {
                ms = PipeSpawnerRenderer.MatchSense.Down;
            }
            else if (sens.y == 0 && sens.x < 0)
            {
                ms = PipeSpawnerRenderer.MatchSense.Up;
            }
        }
        if(spawnerRenderer != null)
        {
            spawnerRenderer.DoBeforeSpawnEffect(this, ms);
        }
    }

    protected override void RaiseOnAfterSpawn(AbstractTile spawnedTile)
    {
        base.RaiseOnAfterSpawn(spawnedTile);
        if (spawnerRenderer != null)
        {
            spawnerRenderer.DoAfterSpawnEffect(spawnedTile);
        }
    }


    #endregion Spawn
}
