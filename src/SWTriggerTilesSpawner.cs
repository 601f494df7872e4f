using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// For SW Trigger tiles spawn. The logic has been changed so the behaviour of the tiles chain remains cool (they don't appear all at once).
/// </summary>
public class SWTriggerTilesSpawner : TriggerTilesSpawner
{
    public float tileAnimDuration = .3f;
    public float tileAnimScaleMultiplier = 1f;
    public Ease tileAnimEaseCurve = Ease.Linear;

    /// <summary>
    /// Count of fake tiles still flying; spawned tiles stay frozen until it is back to 0.
    /// </summary>
    private int fakeTilesCounter;
    private List<Match3BoardPiece> affectedPieces = new List<Match3BoardPiece>();

    protected override void PrepareTilesForTriggerCreation(List<AbstractTile> match)
    {
        base.PrepareTilesForTriggerCreation(match);

        // here the tiles for the trigger swap are selected, so only they are affected
        foreach (AbstractTile tile in match)
        {
            if (tile != null)
            {
                tile.tileGraphicController.NullifyDestroyRendererPrefab();

                // freezes the tile from falling             
                if(tile.BoardPiece != null)
                {
                    // Falling is blocked until the fake-tile animation ends;
                    // ResetAllowTileFallingToAffectedTiles clears this.
                    affectedPieces.Add(tile.BoardPiece as Match3BoardPiece);
                    (tile.BoardPiece as Match3BoardPiece).AllowTileFalling = false;
                }
            }
        }
    }
    
    protected override void SpawnFakeTilesAndAnimate(SpawnAction spawnAction)
    {
        base.SpawnFakeTilesAndAnimate(spawnAction);

        // spawns all the fake tiles and attaches a movement animation to them
        foreach (AbstractTile fakeTileOriginal in spawnAction.tile.matchedWithTiles)
        {
            if (fakeTileOriginal == null)
                continue;

            GameObject fakeTile = GameObject.Instantiate(fakeTileOriginal.tileModelTransform.gameObject);
            fakeTile.transform.position = fakeTileOriginal.tileModelTransform.position;
            fakeTile.transform.SetParent(Match3Manager.Instance.fxPool);
            fakeTilesCounter++;
            
            SetOrderByProximity(fakeTile, spawnAction.tile);

            if (tileAnimScaleMultiplier != 1)
            {
                fakeTile.transform.DOScale(fakeTile.transform.localScale * tileAnimScaleMultiplier, tileAnimDuration).SetEase(tileAnimEaseCurve);
            }

            // The counter only goes down when the tween finishes, so a tween killed early leaves
            // the spawned tile frozen.
            fakeTile.transform.DOMove(spawnAction.tile.transform.position, tileAnimDuration).SetEase(tileAnimEaseCurve).OnComplete(() =>
            {
                GameObject.Destroy(fakeTile);
                fakeTilesCounter--;
            });
        }
    }

    protected override void SpawnTile(SpawnAction spawnAction)
    {
        // Holds the board as unstable until the coroutine below releases it, so no stable-board
        // logic runs during the animation.
        Match3Manager.Instance.logic.UnstableLock++;

        base.SpawnTile(spawnAction);

        // freezes the falling speed of the newly spawned tile
        AbstractTile spawnedTile = spawnAction.tile.BoardPiece.Tile;
        spawnedTile.gravity.AffectsGravity = false;
        spawnedTile.IsUserMoveable = false;

        // waits for the animation of the fake tiles to finish before moving the newly spawned tile
        StartCoroutine(WaitForAnimationToStartMovingSpawnedTile(spawnedTile));
    }

    /// <summary>
    /// Keeps the spawned tile frozen until the pre-spawn animation is finished
    /// </summary>
    /// <param name="spawnedTile"></param>
    /// <returns></returns>
    private IEnumerator WaitForAnimationToStartMovingSpawnedTile(AbstractTile spawnedTile)
    {
        // The counter is shared, so a spawn waits for every fake tile of every active trigger, not
        // only its own.
        while(fakeTilesCounter != 0)
        {
            yield return null;
        }

        spawnedTile.gravity.AffectsGravity = true;
        spawnedTile.IsUserMoveable = true;

        ResetAllowTileFallingToAffectedTiles(); //quita el lock de caida de los tiles afectados por la preanimacion

        Match3Manager.Instance.logic.UnstableLock--;
    }

    /// <summary>
    /// Sets the order in layer of a preanimated GO depending on the distance travelled
    /// </summary>
    /// <param name="fakeTile"></param>
    /// <param name="originalTile"></param>
    void SetOrderByProximity(GameObject fakeTile, AbstractTile originalTile)
    {
        SpriteRenderer[] spriteRenderers = fakeTile.GetComponentsInChildren<SpriteRenderer>();
        int distance = Mathf.RoundToInt(Vector3.Distance(fakeTile.transform.position, originalTile.transform.position));

        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sortingLayerName = "TileFront";
            // Closer fake tiles draw on top: a distance of 1 adds 4 to the order and a distance of
            // 5 adds 0.
            spriteRenderer.sortingOrder += (5 - distance);
        }
    }

    /// <summary>
    /// Sets again the AllowTileFalling value to true so the Tiles affected by a trigger can fall again and resets affectedPieces list
    /// </summary>
    void ResetAllowTileFallingToAffectedTiles()
    {
        for (int i = 0; i < affectedPieces.Count; i++)
        {
            affectedPieces[i].AllowTileFalling = true;
        }

        affectedPieces.Clear();
    }
}
