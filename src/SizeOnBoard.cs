/*
 * Gives a width and height in board cells, chosen by mode: the board's columns and rows, the
 * linked character's size, or fixed values. The character is neither copied nor serialized, so
 * SetCharacter must be called before CharacterSize mode returns a real size.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

using System.Collections.Generic;

public class SizeOnBoard
{
    #region DataClass
    public enum SelectTypes { BoardSize, CharacterSize, SpecificSize };
    public SelectTypes type = SelectTypes.BoardSize;
    public int xSize = 0;
    public int ySize = 0;
    /// <summary>
    /// Set only by SetCharacter; both constructors clear it.
    /// </summary>
    private Character character;
    #endregion

    #region LifeCicle
    public SizeOnBoard(SizeOnBoard other)
    {
        character = null;
        type = other.type;
        xSize = other.xSize;
        ySize = other.ySize;
    }

    public SizeOnBoard()
    {
        character = null;
        type = SelectTypes.BoardSize;
        xSize = 0;
        ySize = 0;
    }
    #endregion

    #region PublicAPI
    public void SetCharacter(Character _character)
    {
        character = _character;
    }

    public Vector2 GetSize()
    {
        // This fallback is returned when CharacterSize has no character and for any value outside
        // the three modes.
        Vector2 size = new Vector2(1f, 1f);
        switch (type)
        {
            case SelectTypes.BoardSize:
                {
                    BoardData board = Match3Manager.Instance.boardData;
                    size = new Vector2(board.numColumns, board.numRows);
                    break;
                }
            case SelectTypes.CharacterSize:
                {
                    if (this.character == null)
                    {
                        Debug.LogError("SizeOnBoard - Can not set the character size because character is null");
                        break;
                    }
                    size = this.character.Animator.sizeOnBoard;
                    break;
                }
            case SelectTypes.SpecificSize:
                {
                    size = new Vector2(xSize, ySize);
                    break;
                }
            default:
                break;
        }
        return size;
    }

    public Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {"type", (int)type},
            {"xSize", xSize},
            {"ySize", ySize}
        };
    }

    public void Deserialize(object jsonData)
    {
        Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
        // Reads the nested "size" entry, so it expects the parent dictionary, not the one
        // Serialize returns. Indexing a missing "size" key throws KeyNotFoundException; the null
        // check only covers an entry that is present but null.
        Dictionary<string, object> dic = (Dictionary<string, object>)dictionary["size"];
        if (dic != null)
        {
            // Missing keys give BoardSize mode and a size of 0 by 0.
            type = (SizeOnBoard.SelectTypes)StarWarsUtils.TryGetValue<int>(dic, "type", (int)SelectTypes.BoardSize);
            xSize = StarWarsUtils.TryGetValue<int>(dic, "xSize", 0);
            ySize = StarWarsUtils.TryGetValue<int>(dic, "ySize", 0);
        }
    }
    #endregion
}
