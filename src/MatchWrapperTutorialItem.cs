/*
 * Keeps a tutorial sequence consistent on the match-3 board. On Awake it gives its
 * commonBoardConfig to each AbstractBoardTutorialItem found under it, so all steps share one board
 * setup. While the sequence plays, board shuffling is blocked, keyed by this object, and OnDestroy
 * releases that block.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class MatchWrapperTutorialItem : SequentialTutorialItem
{
    [Space(5f)]
    [Header("Tutorial match configuration")]
    public TutorialBoardConfig commonBoardConfig;

    override protected void Awake()
    {
        base.Awake();

        ConfigChildsBoardTutorialItems();
    }

    protected override void OnDestroy()
    {
        // The manager or its shuffle controller may already be gone during teardown, so the
        // unblock only runs when both exist.
        if (Match3Manager.IsInstanceValid  && Match3Manager.Instance.boardShuffleController != null)
        {
            Match3Manager.Instance.boardShuffleController.UnblockShuffle(this);
        }

        base.OnDestroy();
    }

    public override void PlayTutorial()
    {
        // The shuffle is blocked before the base sequence starts, so no step runs on a reshuffled
        // board.
        Match3Manager.Instance.boardShuffleController.BlockShuffle(this);
        base.PlayTutorial();
    }

    private void ConfigChildsBoardTutorialItems ()
    {
        // Without the includeInactive flag, only components on active objects are returned, so
        // children that are inactive during Awake keep their own config.
        var childs = GetComponentsInChildren<AbstractBoardTutorialItem>();
        if (childs != null)
        {
            foreach (var child in childs)
            {
                if(child == null){continue;}
                child.tutorialBoardConfig = commonBoardConfig;
            }
        }
    }
}
