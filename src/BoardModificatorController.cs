using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shrinks or grows the board one row or column at a time from each edge, and tracks how many lines
/// each edge has currently removed.
/// </summary>
public abstract class BoardModificatorController : AbstractBoardController
{
    #region events
    /// <summary>
    /// Cuando me modifica el tablero
    /// </summary>
    public static System.Action<BoardModificatorAction, BoardModificatorSense> OnBoardModified;
    #endregion

    #region variables
    public int minRowsInBoard = 2;
    public int minColsInBoard = 2;

    /// <summary>
    /// Propiedad rapida para acceder a los datos del board
    /// </summary>
    protected BoardData Board
    {
        get
        {
            return Match3Manager.Instance.boardData;
        }
    }

    //Guarda las reducciones actuales por cada direccion
    Dictionary<BoardModificatorSense, int> sensesReduction = new Dictionary<BoardModificatorSense, int>();

    /// <summary>
    /// Propiedad rapida que informa del numero de filas que hay actualmente
    /// </summary>
    public int CurrentRows
    {
        get
        {
            // Example: with 8 rows and TOP 1, BOTTOM 2, CurrentRows is 5.
            return this.Board.numRows - (sensesReduction[BoardModificatorSense.TOP] + sensesReduction[BoardModificatorSense.BOTTOM]);
        }
    }
    /// <summary>
    /// Propiedad rapida que informa del numero de columnas que hay actualmente
    /// </summary>
    public int CurrentCols
    {
        get
        {
            return this.Board.numColumns - (sensesReduction[BoardModificatorSense.LEFT] + sensesReduction[BoardModificatorSense.RIGHT]);
        }
    }
    #endregion

    #region constants
    [System.Serializable]
    public enum BoardModificatorAction
    {
        COMPACT,
        EXPAND
    }
    [System.Serializable]
    public enum BoardModificatorSense
    {
        TOP,
        RIGHT,
        BOTTOM,
        LEFT
    }
    #endregion

    #region methods
    public override void InitComponent()
    {
        sensesReduction.Add(BoardModificatorSense.TOP, 0);
        sensesReduction.Add(BoardModificatorSense.RIGHT, 0);
        sensesReduction.Add(BoardModificatorSense.BOTTOM, 0);
        sensesReduction.Add(BoardModificatorSense.LEFT, 0);
    }

    /// <summary>
    /// Modifica la estructura del tablero en la accion y direccion especificadas
    /// </summary>
    public bool ModifyBoard(BoardModificatorAction action, BoardModificatorSense sense)
    {
        bool hasChanged = false;

        if (action == BoardModificatorAction.COMPACT)
        {
            hasChanged = CompactBoard(sense);
        }
        else if (action == BoardModificatorAction.EXPAND)
        {
            hasChanged = ExpandBoard(sense);
        }

        if (hasChanged)
        {
            if (OnBoardModified != null)
            {
                OnBoardModified.Invoke(action, sense);
            }
        }

        return hasChanged;
    }

    /// <summary>
    /// Comprueba si se puede modificar en la accion y direccion especificadas
    /// </summary>
    public bool CanModifyBoard(BoardModificatorAction action, BoardModificatorSense sense)
    {
        bool can = false;
        if (action.Equals(BoardModificatorAction.COMPACT))
        {
            can = CanCompactBoard(sense);
        }
        else if (action.Equals(BoardModificatorAction.EXPAND))
        {
            can = CanExpandBoard(sense);
        }

        return can;
    }

    #region COMPACT
    /// <summary>
    /// Determina si se puede compactar el tablero en la direccion especificada
    /// </summary>
    protected bool CanCompactBoard(BoardModificatorSense sense)
    {
        bool can = false;
        switch (sense)
        {
            case BoardModificatorSense.TOP:
            case BoardModificatorSense.BOTTOM:
                can = CanCompactRow();
                break;

            case BoardModificatorSense.RIGHT:
            case BoardModificatorSense.LEFT:
                can = CanCompactCol();
                break;
        }
        return can;
    }

    /// <summary>
    /// Comprueba si se puede compactar una fila
    /// </summary>
    protected bool CanCompactRow()
    {
        // Example: with minRowsInBoard 2, compacting is allowed down to exactly 2 rows.
        return (CurrentRows - 1) >= minRowsInBoard;
    }
    /// <summary>
    /// Comprueba si se puede compactar una columna
    /// </summary>
    protected bool CanCompactCol()
    {
        return (CurrentCols - 1) >= minColsInBoard;
    }

    /// <summary>
    /// Reduce el tablero en la direccion especificada
    /// </summary>
    private bool CompactBoard(BoardModificatorSense sense)
    {
        // The edge's current reduction is the index of the next line to remove from that edge.
        // Example: if TOP has removed 1, row 1 is compacted next; BOTTOM with 10 rows and 1
        // removed compacts row 8.
        int reductionIndex = sensesReduction[sense];

        bool hasChanged = false;
        if (CanCompactBoard(sense))
        {
            switch (sense)
            {
                case BoardModificatorSense.TOP:
                    hasChanged = Board.CompactRow(reductionIndex);
                    break;
                case BoardModificatorSense.BOTTOM:
                    hasChanged = Board.CompactRow(Board.numRows - reductionIndex - 1);
                    break;
                case BoardModificatorSense.LEFT:
                    hasChanged = Board.CompactColumn(reductionIndex);
                    break;
                case BoardModificatorSense.RIGHT:
                    hasChanged = Board.CompactColumn(Board.numColumns - reductionIndex - 1);
                    break;
            }
        }

        if (hasChanged)
        {
            // The count goes up only when BoardData reports a change, so a failed compact does not
            // shift later indices.
            sensesReduction[sense]++;
        }

        return hasChanged;
    }
    #endregion

    #region EXPAND
    /// <summary>
    /// Determina si se puede expandir el tablero en la direccion especificada
    /// </summary>
    protected bool CanExpandBoard(BoardModificatorSense sense)
    {
        bool can = false;
        switch (sense)
        {
            case BoardModificatorSense.TOP:
            case BoardModificatorSense.BOTTOM:
                // This checks the total board size and that this edge has removed a line.
                can = (CurrentRows + 1) <= Board.numRows && sensesReduction[sense] > 0;
                break;

            case BoardModificatorSense.RIGHT:
            case BoardModificatorSense.LEFT:
                can = (CurrentCols + 1) <= Board.numColumns && sensesReduction[sense] > 0;
                break;
        }
        return can;
    }

    /// <summary>
    /// Expande el tablero en la direccion especificada
    /// </summary>
    private bool ExpandBoard(BoardModificatorSense sense)
    {
        int reductionIndex = sensesReduction[sense];

        bool hasChanged = false;

        if (CanExpandBoard(sense))
        {
            switch (sense)
            {
                case BoardModificatorSense.TOP:
                    // This mirrors CompactBoard: the last line removed from an edge sits at
                    // reduction minus one. Example: with TOP at 2, row 1 is restored.
                    hasChanged = Board.ExpandRow(reductionIndex - 1);
                    break;
                case BoardModificatorSense.BOTTOM:
                    hasChanged = Board.ExpandRow(Board.numRows - reductionIndex);
                    break;
                case BoardModificatorSense.LEFT:
                    hasChanged = Board.ExpandColumn(reductionIndex - 1);
                    break;
                case BoardModificatorSense.RIGHT:
                    hasChanged = Board.ExpandColumn(Board.numColumns - reductionIndex);
                    break;
            }
        }

        if (hasChanged)
        {
            sensesReduction[sense]--;
        }

        return hasChanged;
    }
    #endregion
    #endregion
}
