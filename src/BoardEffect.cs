/*
 * Places a spawned effect over a board tile and can destroy it after a delay. Start schedules the
 * destroy only when startDestroyDelay is above -1, so the default of -1 keeps the object alive.
 * SetOnBoard finds the piece at a board coordinate, offsets the effect from that piece by a
 * quarter of the given size, and records the coordinate in BoardPos. BoardPos stays (-1, -1) until
 * a placement succeeds.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using UnityEngine;

public class BoardEffect : MonoBehaviour
{
    public float startDestroyDelay = -1;

    private Vector2 boardPos = new Vector2(-1, -1);

    public Vector2 BoardPos
    {
        get
        {
            return boardPos;
        }
    }

    public void Start()
    {
        if(startDestroyDelay > -1)
        {
            Singleton<StarWarsUtils>.Instance.DoAfterSeconds(startDestroyDelay, () =>
            {
                Destroy(this.gameObject);
            });
        }
    }

    public void SetOnBoard(Vector2 _boardPos, Vector2 boardSize, bool overrideDefaultSize = true)
    {
        if (!_boardPos.Equals(new Vector2(-1, -1)) && !boardSize.Equals(new Vector2(-1, -1)))
        {
            var board = Singleton<Match3Manager>.Instance.boardData;
            if (board != null)
            {
                // The board is indexed row first, so y picks the row and x the column. The int
                // cast truncates fractional coordinates.
                var target = board[(int)_boardPos.y, (int)_boardPos.x] as AbstractBoardPiece;
                if (target != null)
                {
                    var targetSize = new Vector3(boardSize.x, boardSize.y, 1);
                    var pos = target.transform.position;
                    // Example: a boardSize of (2, 2) moves the effect 0.5 right and 0.5 down from
                    // the piece's position.
                    pos.x += targetSize.x / 4;
                    pos.y -= targetSize.y / 4;


                    if (overrideDefaultSize)
                    {
                        transform.localScale = targetSize;
                    }
                    transform.position = pos;
                    this.boardPos = _boardPos;
                }
            }
        }
    }
}
