/*
 * Plays the Chewbacca floor-opening sequence. An animation event reads a target board piece from
 * temporal data and waits for a named animator state. It then either throws a tile or finishes at
 * once. The throw waits for a settled board, locks input and fires the Open trigger, and after
 * timeToFinish seconds it finishes and unlocks input.
 */
using ObnoNex.Utils;
using System.Collections;
using UnityEngine;

//<summary>
// This component manages all the Chewbacca animations.
//</summary>
public class ChewbaccaAnimator : CharacterAnimator
{
    public StarWarsUtils.TweenMoveProperties throwTileAnim;
    public float timeToFinish;

    private SpawnTileOnBoardAction spawnTileAction;

    /// <summary>
    /// Animator state that must be reached before OpenFloor decides whether to throw a tile.
    /// </summary>
    public string animToWaitToSapwn = "Closed";

    public ChewbaccaAnimator()
    {

    }

    public override void InitController(Character _character)
    {
        base.InitController(_character);
    }

    protected override void InitCustomRenderer()
    {
        spawnTileAction = MyCharacter.GetComponentInChildren<SpawnTileOnBoardAction>();
        wasRendererInitializated = true;
    }

    [AnimatorMethod]
    public void OpenFloor()
    {
        string key = AbstractAction.boardPieceKey;
        // AbstractAction.defaultVector serves as the no-target value, both as the fallback here
        // and in the check below.
        Vector2 target = GetTemporalData<Vector2>(key, AbstractAction.defaultVector);

        MyCharacter.DoWhenAnimatorState(animToWaitToSapwn, () =>
        {
            if (!target.Equals(AbstractAction.defaultVector))
            {
                StartCoroutine(ThrowTile());
            }
            else
            {
                RaiseManualFinish();
            }
        });
    }

    public IEnumerator ThrowTile()
    {
        // Polls once per frame until no reshuffle is running and the board reports itself stable.
        while (Match3Manager.Instance.boardShuffleController.IsBoardReshuffling || !Match3Manager.Instance.logic.IsBoardStable)
        {
            yield return null;
        }

        StarWarsUtils.Instance.LockInput(false);
        MyAnimator.SetTrigger("Open");

        StarWarsUtils.Instance.DoAfterSeconds(timeToFinish, () =>
        {
            RaiseManualFinish();
            StarWarsUtils.Instance.UnlockInput(false);
        });
    }
}
