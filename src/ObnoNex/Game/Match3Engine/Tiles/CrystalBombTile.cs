using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Trigger whose effect sends trails at chosen targets. GetBestTarget picks each target: first a
/// manual target offered by the level (ManualTargetForMagnet), then custom and goal actions found
/// in the scene, then the AI search, and at last any valid tile of the board (custom searches
/// first, then normal tiles, then blockers).
/// </summary>
public class CrystalBombTile : TriggerTile
{
    /// <summary>
    /// Raised when the bomb looks for targets: listeners add their tile to manualTargetsForCryB.
    /// </summary>
    public static event Action<CrystalBombTile> OnCrystalBombSeeksManualTargets;

    /// <summary>
    /// Raised when one of the manual targets was chosen.
    /// </summary>
    public static event Action<CrystalBombTile, AbstractTile> OnCrystalBombChooseManualTarget;

    /// <summary>
    /// Raised when the bomb's targets are board pieces rather than the tiles on them.
    /// </summary>
    public static event Action<List<AbstractBoardPiece>, AbstractTile> OnTargettingPiecesAndNotTiles;

    [NonSerialized]
    public List<AbstractTile> manualTargetsForCryB = new List<AbstractTile>();

    /// <summary>
    /// The next target of the bomb, marked so nothing else picks it; null when the board has none.
    /// </summary>
    public AISearchController.AISearchTarget GetBestTarget()
    {
        AbstractTile chosen = GetManualTarget();
        if (chosen != null)
        {
            return Choose(chosen);
        }

        chosen = PickFromGroups(GetCustomTargets());
        if (chosen != null)
        {
            return Choose(chosen);
        }

        chosen = PickFromGroups(GetGoalTargets());
        if (chosen != null)
        {
            return Choose(chosen);
        }

        AISearchController aiController = FindObjectOfType<AISearchController>();
        if (aiController != null)
        {
            aiController.OwnerTile = this;
            AISearchController.AISearchTarget target = aiController.GetTarget(new AbstractAISearch.AISearchData(true));
            if (target != null && !target.IsNull && target.Tile != this)
            {
                return target;
            }
        }

        chosen = PickFromGroups(GetBoardTargets());
        return chosen != null ? Choose(chosen) : null;
    }

    private AISearchController.AISearchTarget Choose(AbstractTile tile)
    {
        tile.cantBeTarget = true;
        return new AISearchController.AISearchTarget(tile);
    }

    private AbstractTile GetManualTarget()
    {
        manualTargetsForCryB.Clear();
        if (OnCrystalBombSeeksManualTargets != null)
        {
            OnCrystalBombSeeksManualTargets(this);
        }

        List<AbstractTile> valid = new List<AbstractTile>();
        foreach (AbstractTile tile in manualTargetsForCryB)
        {
            if (tile != null && tile != this && !tile.isDestroying && !tile.cantBeTarget)
            {
                valid.Add(tile);
            }
        }

        if (valid.Count == 0)
        {
            return null;
        }

        AbstractTile chosen = valid[UnityEngine.Random.Range(0, valid.Count)];
        if (OnCrystalBombChooseManualTarget != null)
        {
            OnCrystalBombChooseManualTarget(this, chosen);
        }
        return chosen;
    }

    private List<List<AbstractTile>> GetCustomTargets()
    {
        List<List<AbstractTile>> result = new List<List<AbstractTile>>();
        foreach (AbstractCustomActionForCrystalBomb action in FindObjectsOfType<AbstractCustomActionForCrystalBomb>())
        {
            List<List<AbstractTile>> groups = action.GetCustomTargets();
            if (groups != null)
            {
                result.AddRange(groups);
            }
        }
        return result;
    }

    private List<List<AbstractTile>> GetGoalTargets()
    {
        List<List<AbstractTile>> result = new List<List<AbstractTile>>();
        foreach (AbstractActionForCrystalBomb action in FindObjectsOfType<AbstractActionForCrystalBomb>())
        {
            List<List<AbstractTile>> groups = new List<List<AbstractTile>>();
            action.GetGoalTargets(action.GetComponent<AbstractWinCondition>(), this, ref groups);
            if (groups != null)
            {
                result.AddRange(groups);
            }
        }
        return result;
    }

    /// <summary>
    /// Every valid tile of the board, in priority groups.
    /// </summary>
    private List<List<AbstractTile>> GetBoardTargets()
    {
        List<AbstractTile> beforeNormals = new List<AbstractTile>();
        List<AbstractTile> normals = new List<AbstractTile>();
        List<AbstractTile> beforeBlockers = new List<AbstractTile>();
        List<AbstractTile> blockers = new List<AbstractTile>();
        List<AbstractTile> others = new List<AbstractTile>();

        BoardData boardData = board;
        if (boardData == null && Singleton<Match3Manager>.IsInstanceValid)
        {
            boardData = Singleton<Match3Manager>.Instance.boardData;
        }

        if (boardData != null)
        {
            AbstractCustomSearchForCrystalBomb[] searches = FindObjectsOfType<AbstractCustomSearchForCrystalBomb>();
            foreach (AbstractBoardPiece piece in boardData.GetAllPieces())
            {
                if (piece == null || piece.Tile == null || !IsValidBoardTarget(piece.Tile))
                {
                    continue;
                }

                foreach (AbstractCustomSearchForCrystalBomb search in searches)
                {
                    AddIfValid(beforeNormals, search.GetTilesBeforeNormalTiles(piece));
                    AddIfValid(beforeBlockers, search.GetTilesBeforeBlockerTiles(piece));
                }

                if (piece.Tile.IsBlocker)
                {
                    blockers.Add(piece.Tile);
                }
                else if (!piece.Tile.isTrigger && piece.Tile.CanBeMatched)
                {
                    normals.Add(piece.Tile);
                }
                else
                {
                    others.Add(piece.Tile);
                }
            }
        }

        return new List<List<AbstractTile>> { beforeNormals, normals, beforeBlockers, blockers, others };
    }

    private void AddIfValid(List<AbstractTile> list, AbstractTile tile)
    {
        if (tile != null && IsValidBoardTarget(tile) && !list.Contains(tile))
        {
            list.Add(tile);
        }
    }

    private bool IsValidBoardTarget(AbstractTile tile)
    {
        return tile != null && tile != this && tile != theOtherTileSwitched && tile.isDestructible &&
               !tile.isDestroying && !tile.isBroken && !tile.cantBeTarget && !tile.IsMoving;
    }

    /// <summary>
    /// A random valid tile of the first group that has one.
    /// </summary>
    private AbstractTile PickFromGroups(List<List<AbstractTile>> groups)
    {
        if (groups == null)
        {
            return null;
        }

        foreach (List<AbstractTile> group in groups)
        {
            if (group == null)
            {
                continue;
            }

            List<AbstractTile> valid = group.FindAll(IsValidBoardTarget);
            if (valid.Count > 0)
            {
                return valid[UnityEngine.Random.Range(0, valid.Count)];
            }
        }

        return null;
    }
}
