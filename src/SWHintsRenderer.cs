using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// VFX of Hints flashes
/// </summary>
public class SWHintsRenderer : MonoBehaviour
{
    public HintsController hintsController;
    public Transform hintPrefab;
    private List<Transform> currentHints;

    void Reset()
    {
        hintsController = GetComponent<HintsController>();
    }

    private void Awake()
    {
        // hintsController must be assigned by this point, either by Reset in the editor or in the
        // inspector, or this throws.
        hintsController.OnAnimHintTiles += HandleOnAnimHintTiles;
        hintsController.OnStopAnimHintTiles += HandleOnStopAnimHintTiles;
        currentHints = new List<Transform>();
    }

    void OnDestroy()
    {
        if (hintsController != null)
        {
            hintsController.OnAnimHintTiles -= HandleOnAnimHintTiles;
            hintsController.OnStopAnimHintTiles -= HandleOnStopAnimHintTiles;
        }

        // Destroys only hints that are still active; inactive pooled hints parented to the board
        // are removed with the board.
        foreach(Transform hint in currentHints)
        {
            if (hint != null && hint.gameObject.activeSelf)
            {
                Destroy(hint.gameObject);
            }
        }
    }

    /// <summary>
    /// Creates a Hint Vfx for the decided match
    /// </summary>
    /// <param name="match"></param>
    private void HandleOnAnimHintTiles(PossibleMatch match)
    {
        if (match == null)
        {
            Debug.LogError("[SWHintsRenderer] match is null");
            return;
        }

        // Clearing only deactivates the hints, so ActivateHintEffect can use them again.
        ClearCurrentHints();

        foreach (AbstractTile tile in match.matcheableTiles)
        {
            if (tile == null)
                continue;


            ActivateHintEffect(tile);
        }
    }

    /// <summary>
    /// When Hints need to be stopped, clear the existing Hint Vfx
    /// </summary>
    private void HandleOnStopAnimHintTiles()
    {
        ClearCurrentHints();
    }

    /// <summary>
    /// Clears all existing hints
    /// </summary>
    private void ClearCurrentHints()
    {
        foreach (Transform hint in currentHints)
        {
            if (hint != null && hint.gameObject.activeSelf)
            {
                hint.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Actvates an existing Hint VFX and places it on the tile or instantiates a new one, placing it on the tlie
    /// </summary>
    /// <param name="tile"></param>
    private void ActivateHintEffect(AbstractTile tile)
    {
        // Reuses the first inactive pooled hint and only instantiates when none is free, so the
        // pool grows to the largest hint ever shown.
        foreach (Transform hint in currentHints)
        {
            if (hint != null && !hint.gameObject.activeSelf)
            {
                // The hint is re-parented to the board that is active now, as it may have been
                // under an earlier board.
                hint.SetParent(Match3Manager.Instance.ActiveBoard.transform);
                hint.position = tile.transform.position;
                hint.gameObject.SetActive(true);
                return;
            }
        }
        Transform newHint = Instantiate(hintPrefab, Match3Manager.Instance.ActiveBoard.transform);
        newHint.position = tile.transform.position;
        currentHints.Add(newHint);
    }
}
