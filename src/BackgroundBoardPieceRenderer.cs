/*
 * Draws a board cell's background and its border, and hides all of it when the cell counts as
 * empty. Otherwise it shortens or hides the inner lines and picks edge corners based on which of
 * the eight neighbours are empty. UpdateRenderer decides the cell's own state first. In the
 * non-empty branch UpdateLines fills the eight neighbour flags, and UpdateEdges then reads them,
 * so UpdateLines must run before UpdateEdges. Child objects are found by name on first use and
 * cached. InitComponent records the lines' starting scales, which UpdateLines restores before any
 * shrinking.
 */
using UnityEngine;

public class BackgroundBoardPieceRenderer : BoardPieceRenderer
{
    public Material defaultColoredMaterial;
    [Space(10)]
    private GameObject background;
    /// <summary>
    /// Transform.Find looks only among direct children, so a child named "Background" is required;
    /// the result is cached after the first access.
    /// </summary>
    public GameObject Background
    {
        get
        {
            if (background == null)
            {
                background = transform.Find("Background").gameObject;
            }
            return background;
        }
    }

    private GameObject lines;
    public GameObject Lines
    {
        get
        {
            if (lines == null)
            {
                lines = transform.Find("Lines").gameObject;
            }
            return lines;
        }
    }

    public Transform LinesTrans {  get { return Lines.transform; } }

    private Transform lineRT;
    /// <summary>
    /// The four line transforms are looked up under the Lines child by name and cached the same way
    /// as Background.
    /// </summary>
    public Transform LineRT
    {
        get
        {
            if (lineRT == null)
            {
                lineRT = LinesTrans.Find("LineRightTop").transform;
            }
            return lineRT;
        }
    }

    private Transform lineRB;
    public Transform LineRB
    {
        get
        {
            if (lineRB == null)
            {
                lineRB = LinesTrans.Find("LineRightBottom").transform;
            }
            return lineRB;
        }
    }

    private Transform lineBR;
    public Transform LineBR
    {
        get
        {
            if (lineBR == null)
            {
                lineBR = LinesTrans.Find("LineBottomRight").transform;
            }
            return lineBR;
        }
    }

    private Transform lineBL;
    public Transform LineBL
    {
        get
        {
            if (lineBL == null)
            {
                lineBL = LinesTrans.Find("LineBottomLeft").transform;
            }
            return lineBL;
        }
    }
    #region Init
    /// <summary>
    /// Must run before the first UpdateLines. Otherwise the cached scales are still Vector3.zero,
    /// and resetting to them would shrink every line to nothing.
    /// </summary>
    public override void InitComponent()
    {
        base.InitComponent();

        lineRT_initialScale = LineRT.localScale;
        lineRB_initialScale = LineRB.localScale;
        lineBL_initialScale = LineBL.localScale;
        lineBR_initialScale = LineBR.localScale;
    }
    #endregion

    #region Class Functionality

    public override void SetColor(Color _rendererColor)
    {
        base.SetColor(_rendererColor);

        // Reads rendererColor after base.SetColor has run, and pushes it into the material's
        // "_Color" property.
        this.defaultColoredMaterial.SetColor("_Color", this.rendererColor);
    }

    #endregion

    #region Update
    protected override void UpdateRenderer()
    {
        base.UpdateRenderer();
        // Emptiness of this cell is judged by the same rule as its neighbours, in
        // IsEmpty(Match3BoardPiece).
        bool isEmpty = IsEmpty(boardPiece);
        if (isEmpty)
        {
            Background.SetActive(false);
            Lines.SetActive(false);
        }
        else
        {
            Background.SetActive(true);
            Lines.SetActive(true);
            // UpdateLines only ever deactivates lines. Re-enabling all four here lets a line
            // hidden on an earlier update come back once its neighbour fills.
            LineRB.gameObject.SetActive(true);
            LineRT.gameObject.SetActive(true);
            LineBL.gameObject.SetActive(true);
            LineBR.gameObject.SetActive(true);
            UpdateLines();
        }
        // Runs in both branches so the edges are also hidden when the cell becomes empty.
        UpdateEdges(isEmpty);
    }

    /// <summary>
    /// True when the neighbour in that direction counts as empty. UpdateLines writes these flags
    /// and UpdateEdges reads them.
    /// </summary>
    bool emptyL, emptyT, emptyR, emptyB;
    bool emptyTL, emptyTR, emptyBL, emptyBR;

    private Vector3 lineRT_initialScale;
    private Vector3 lineRB_initialScale;
    private Vector3 lineBR_initialScale;
    private Vector3 lineBL_initialScale;

    protected virtual void UpdateLines()
    {
        // Shortened lines keep 70% of their Y scale; for example, an initial y of 1.0 becomes 0.7.
        float multiplyer = 0.7f;

        emptyL = IsEmpty(LinkSense.LEFT);
        emptyT = IsEmpty(LinkSense.TOP);
        emptyR = IsEmpty(LinkSense.RIGHT);
        emptyB = IsEmpty(LinkSense.BOTTOM);

        emptyTL = IsEmpty(LinkSense.TOP_LEFT);
        emptyTR = IsEmpty(LinkSense.TOP_RIGHT);
        emptyBL = IsEmpty(LinkSense.BOTTOM_LEFT);
        emptyBR = IsEmpty(LinkSense.BOTTOM_RIGHT);

        // Resetting first keeps repeated updates from compounding the shrink; without it, two
        // calls would leave y at 0.49.
        LineRT.localScale = lineRT_initialScale;
        LineRB.localScale = lineRB_initialScale;
        LineBL.localScale = lineBL_initialScale;
        LineBR.localScale = lineBR_initialScale;

        // Right-side lines appear only when the right neighbour is filled. Example: right filled
        // and top empty gives LineRT at 0.7 Y, while LineRB stays full if bottom and bottom-right
        // are both filled.
        if (!emptyR)
        {
            if (emptyT || emptyTR)
            {
                LineRT.localScale = new Vector3(lineRT_initialScale.x, lineRT_initialScale.y * multiplyer, lineRT_initialScale.z);
            }

            if (emptyB || emptyBR)
            {
                LineRB.localScale = new Vector3(lineRB_initialScale.x, lineRB_initialScale.y * multiplyer, lineRB_initialScale.z);
            }
        }
        else
        {
            LineRT.gameObject.SetActive(false);
            LineRB.gameObject.SetActive(false);
        }

        // Same rule for the bottom lines: they appear only with a filled bottom neighbour and
        // shorten toward an empty left/bottom-left or right/bottom-right.
        if (!emptyB)
        {
            if (emptyL || emptyBL)
            {
                LineBL.localScale = new Vector3(lineBL_initialScale.x, lineBL_initialScale.y * multiplyer, lineBL_initialScale.z);
            }

            if (emptyR || emptyBR)
            {
                LineBR.localScale = new Vector3(lineBR_initialScale.x, lineBR_initialScale.y * multiplyer, lineBR_initialScale.z);
            }
        }
        else
        {
            LineBL.gameObject.SetActive(false);
            LineBR.gameObject.SetActive(false);
        }
    }

    protected virtual void UpdateEdges(bool isEmpty)
    {

        // Edge renderers are looked up by name on every call. They require an "Edges" child
        // holding Left, Top, Right and Bottom.
        EdgeBackgroundBoardPieceRenderer[] edgesArray = new EdgeBackgroundBoardPieceRenderer[4];
        Transform edges = transform.Find("Edges");

        edgesArray[0] = edges.Find("Left").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgesArray[1] = edges.Find("Top").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgesArray[2] = edges.Find("Right").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgesArray[3] = edges.Find("Bottom").GetComponent<EdgeBackgroundBoardPieceRenderer>();

        // For each side: the line shows when that side is empty. A normal corner shows when that
        // side, the adjacent side and the diagonal between them are all empty. An inverted corner
        // shows when the side is empty but the diagonal is filled. Example for Left: left, bottom
        // and bottom-left empty gives Corner1, and left empty with top-left filled gives
        // Corner2Inv.
        if (isEmpty)
        {
            // The three-argument calls leave both inverted corners at their false defaults, so
            // everything on the edge is hidden.
            edgesArray[2].ShowEdge(false, false, false);
            edgesArray[3].ShowEdge(false, false, false);
            edgesArray[0].ShowEdge(false, false, false);
            edgesArray[1].ShowEdge(false, false, false);
        }
        else
        {
            // Left
            edgesArray[0].ShowEdge((emptyL && emptyB && emptyBL), emptyL, emptyL && emptyT && emptyTL, emptyL && !emptyBL, emptyL && !emptyTL);
            // Top
            edgesArray[1].ShowEdge((emptyT && emptyL && emptyTL), emptyT, emptyT && emptyR && emptyTR, emptyT && !emptyTL, emptyT && !emptyTR);
            // Right
            edgesArray[2].ShowEdge((emptyR && emptyT && emptyTR), emptyR, emptyR && emptyB && emptyBR, emptyR && !emptyTR, emptyR && !emptyBR);
            // Bottom
            edgesArray[3].ShowEdge((emptyB && emptyR && emptyBR), emptyB, emptyB && emptyL && emptyBL, emptyB && !emptyBR, emptyB && !emptyBL);
        }
    }

    /// <summary>
    /// nearPieces is indexed by the LinkSense value cast to int.
    /// </summary>
    protected virtual bool IsEmpty(LinkSense linkSense)
    {
        return IsEmpty(nearPieces[(int)linkSense]);
    }

    protected virtual bool IsEmpty(Match3BoardPiece piece)
    {
        // A neighbour counts as empty when it is missing or a tunnel piece, or when it is empty,
        // does not allow tile falling, and does not hold a CharacterAuxiliarTile. An empty piece
        // that allows falling therefore counts as filled.
        return piece == null || piece.isTunnelPiece || (piece.IsEmpty && !piece.AllowTileFalling && (!(piece.Tile is CharacterAuxiliarTile)));
    }
    #endregion
}
