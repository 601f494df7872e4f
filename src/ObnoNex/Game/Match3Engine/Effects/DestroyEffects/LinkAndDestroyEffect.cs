using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Links a chain of tiles one by one and then destroys them all at once. The targets are the tiles
/// passed as the first parameter, or else, from the owner on, up to maxTargets tiles of its colour nearest
/// to it (while the droid's tutorial plays, its lit tiles). Without any target the effect is cancelled.
/// OnLaunchedDestructionAnimation is raised when the chain goes.
/// </summary>
public class LinkAndDestroyEffect : DestroyEffect
{
    public static event Action<LinkAndDestroyEffect> OnLaunchedDestructionAnimation;

    public GameObject linkPrefab;
    public float linkDelay = 0.15f;
    public float destructionDelay = 0.3f;
    public int maxTargets = 10;

    protected const string DESTROY_EFFECT_TYPE = "Link";

    private readonly List<AbstractTile> targets = new List<AbstractTile>();
    private readonly List<GameObject> links = new List<GameObject>();

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = owner != null ? owner.tileColor : 0;
        if (owner != null)
        {
            transform.position = owner.transform.position;
        }

        targets.Clear();
        IEnumerable<AbstractTile> given = parameters != null && parameters.Length > 0 ? parameters[0] as IEnumerable<AbstractTile> : null;
        if (given != null)
        {
            foreach (AbstractTile tile in given)
            {
                AddTarget(tile);
            }
        }
        else if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.boardData != null)
        {
            // While the droid's tutorial plays, only the tiles it lit, as many as it gives.
            TutorialBoardController tutorial = Singleton<TutorialBoardController>.IsInstanceValid && Singleton<TutorialBoardController>.Instance.LinkAndDestroyTutorialTargets > 0
                ? Singleton<TutorialBoardController>.Instance : null;
            int limit = tutorial != null ? tutorial.LinkAndDestroyTutorialTargets : maxTargets;
            // The chain starts at the touched tile and goes on to the tiles of its colour nearest to it.
            List<AbstractTile> tiles = Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard();
            tiles.Sort((a, b) => (a.transform.position - transform.position).sqrMagnitude.CompareTo((b.transform.position - transform.position).sqrMagnitude));
            foreach (AbstractTile tile in tiles)
            {
                if (targets.Count >= limit)
                {
                    break;
                }
                if (tile != null && tile.canHaveColor && tile.tileColor == destroyColor
                    && (tutorial == null || (tile.BoardPiece != null && tutorial.IsHighlightedTile(tile.BoardPiece.BoardPosition.row, tile.BoardPiece.BoardPosition.col))))
                {
                    AddTarget(tile);
                }
            }
        }

        if (targets.Count == 0)
        {
            CancelEffect();
            return;
        }

        StartCoroutine(LinkAndDestroy());
    }

    private void AddTarget(AbstractTile tile)
    {
        if (tile != null && tile.isDestructible && !tile.isDestroying && !tile.cantBeTarget && !targets.Contains(tile))
        {
            targets.Add(tile);
        }
    }

    private IEnumerator LinkAndDestroy()
    {
        RequestSFX(0);
        foreach (AbstractTile tile in targets)
        {
            if (tile == null)
            {
                continue;
            }

            tile.cantBeTarget = true;
            if (tile.gravity != null)
            {
                tile.gravity.AffectsGravity = false;
            }
            if (linkPrefab != null)
            {
                GameObject link = Instantiate(linkPrefab, tile.transform.position, Quaternion.identity);
                link.transform.SetParent(transform, true);
                links.Add(link);
            }
            yield return new WaitForSeconds(linkDelay);
        }

        if (OnLaunchedDestructionAnimation != null)
        {
            OnLaunchedDestructionAnimation(this);
        }
        RequestSFX(1);

        yield return new WaitForSeconds(destructionDelay);

        foreach (AbstractTile tile in targets)
        {
            if (tile == null)
            {
                continue;
            }
            if (tile.gravity != null)
            {
                tile.gravity.AffectsGravity = true;
            }
            tile.cantBeTarget = false;
            tile.destroyedBy = DESTROY_EFFECT_TYPE;
            tile.Destroy(true, true, true, true);
        }

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Releases the linked tiles when the chain is stopped before it went.
    /// </summary>
    public override void CancelEffect()
    {
        foreach (AbstractTile tile in targets)
        {
            if (tile != null && !tile.isDestroying)
            {
                tile.cantBeTarget = false;
                if (tile.gravity != null)
                {
                    tile.gravity.AffectsGravity = true;
                }
            }
        }
        base.CancelEffect();
    }
}
