/*
 * Slides the active board in from the right when it is shown and out to the left when it is
 * hidden, but only for levels with horizontal in-out set. Those same levels are skipped by the
 * alpha fade in RenderCameraFade.
 */
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class InOutHorizontalBoardGame : MonoBehaviour
{
    public Ease ease;

    private void Awake()
    {
        Match3Logic.OnShowBoard += HandleOnShowBoard;
        Match3Logic.OnHideBoard += HandleOnHideBoard;
    }

    private void OnDestroy()
    {
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        Match3Logic.OnHideBoard -= HandleOnHideBoard;
    }

    private void Update()
    {
    }

    private void HandleOnShowBoard( float delayedTime, float durationTime )
    {
        if ( Singleton<BlackBoard>.Instance.Level.isHorizontalInOut == false ) { return; }

        var transform = Singleton<Match3Manager>.Instance.ActiveBoard.transform;

        // The board starts 15 units right of its rest position, with y and z set to 0, and eases
        // to x 0 over the given duration.
        transform.localPosition = new Vector2( 15, 0 );
        transform.DOLocalMoveX( 0, durationTime ).SetEase( ease );
    }

    private void HandleOnHideBoard( float delayedTime, float durationTime )
    {
        if ( Singleton<BlackBoard>.Instance.Level.isHorizontalInOut == false ) { return; }

        var transform = Singleton<Match3Manager>.Instance.ActiveBoard.transform;

        transform.DOLocalMoveX( -15, durationTime ).SetEase( Ease.InCubic );
    }
}
