/*
 * Draws a battle board cell as four quadrant sprites whose shapes depend on which of the eight
 * surrounding cells share this cell's owner. The inherited UpdateRenderer refreshes the cached
 * neighbours, and then CreateSlot picks a sprite, flip and rotation for each quadrant. An
 * ownership change on any piece re-runs CreateSlot one frame later against neighbours that are
 * already cached. The material setters recolour all four quadrants at once and leave their shapes
 * alone. Awake must run first, since every other method reads the slot array it fills.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

public class BattleBoardPieceRenderer : BoardPieceRenderer 
{
    [Header("Battle Materials")]
    public Material enemyMat;
    public Material playerMat;
    public Material emptyMat;

    [Header("Piece Slots")]
    public Sprite rounded;
    public Sprite normalBorder;
    public Sprite normal;
    public Sprite corner;

    /// <summary>
    /// The order of these members matches the indices of slotsRenderer filled in Awake, and
    /// CreateSlot pairs them by that order.
    /// </summary>
    private enum PieceSlot
    {
        TOPLEFT,
        TOPRIGHT,
        BOTTOMLEFT,
        BOTTOMRIGHT
    }

    /// <summary>
    /// One SpriteRenderer per quadrant: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right. The
    /// slot and material methods assume all four entries are set.
    /// </summary>
    private SpriteRenderer[] slotsRenderer = new SpriteRenderer[4];

    protected void Awake()
    {
        // Each child must exist under exactly this name, otherwise Find returns null and the
        // GetComponent call throws.
        slotsRenderer[0] = transform.Find("TopLeft").GetComponent<SpriteRenderer>();
        slotsRenderer[1] = transform.Find("TopRight").GetComponent<SpriteRenderer>();
        slotsRenderer[2] = transform.Find("BottomLeft").GetComponent<SpriteRenderer>();
        slotsRenderer[3] = transform.Find("BottomRight").GetComponent<SpriteRenderer>();
    }

    public override void InitComponent()
    {
        base.InitComponent();
        // Draws the quadrants at once from whatever neighbours can be found now. The base
        // coroutine redraws once the piece has a board position and the board is shown.
        UpdateRenderer();

        // The event is static, so every battle renderer reacts to an owner change on any piece,
        // because a changed owner in one cell alters the same-owner tests of the cells around it.
        BattleBoardPiece.OnBattelBoardPieceOwnerChanged += BattleBoardPiece_OnBattelBoardPieceOwnerChanged;
    }

    protected override void UpdateRenderer()
    {
        // The base call must come first, because it refills the neighbour cache that CreateSlot
        // reads through GetNearPiece.
        base.UpdateRenderer();
        CreateSlot();
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so that it stops calling this destroyed renderer and
        // stops holding a reference to it.
        BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= BattleBoardPiece_OnBattelBoardPieceOwnerChanged;
    }

    private void BattleBoardPiece_OnBattelBoardPieceOwnerChanged(BattleBoardPiece battlePiece)
    {
        // The changed piece is ignored. The slots are rebuilt from the cached neighbours,
        // rereading only their owners, one frame after the event.
        StartCoroutine(CreateSlotNextFrame());        
    }

    /// <summary>
    /// Sets the player material on all four quadrants; the quadrant sprites are not touched.
    /// </summary>
    public void SetPlayerOwnedSprite()
    {
        AssignMaterial(playerMat);
    }

    public void SetEnemyOwnedSprite()
    {
        AssignMaterial(enemyMat);
    }

    public void SetEmptySprite()
    {
        AssignMaterial(emptyMat);
    }

    /// <summary>
    /// Only the material changes; the sprites, flips and rotations chosen by CreateSlot stay as
    /// they were.
    /// </summary>
    private void AssignMaterial(Material mat)
    {
        foreach(SpriteRenderer s in slotsRenderer)
        {
            s.material = mat;
        }     
    }

    private IEnumerator CreateSlotNextFrame()
    {
        // Yielding null resumes on the next frame, so CreateSlot runs after the rest of the
        // current frame has finished.
        yield return null;
        CreateSlot();
    }

    private void CreateSlot()
    {
        SetSlotSprite(PieceSlot.TOPLEFT, ref slotsRenderer[0]);
        SetSlotSprite(PieceSlot.TOPRIGHT, ref slotsRenderer[1]);
        SetSlotSprite(PieceSlot.BOTTOMLEFT, ref slotsRenderer[2]);
        SetSlotSprite(PieceSlot.BOTTOMRIGHT, ref slotsRenderer[3]);
    }

    /// <summary>
    /// Returns true only when the cached neighbour in that direction exists, is a BattleBoardPiece
    /// and has an equal ownedBy. Off-board cells, null cells and other piece types all count as a
    /// different owner, so the quadrant facing them gets an edge. This piece itself must be a
    /// BattleBoardPiece, because bBP is dereferenced without a check.
    /// </summary>
    private bool IsSameOwner(LinkSense sense)
    {
        bool result = false;

        AbstractBoardPiece near = GetNearPiece(sense);

        if (near != null)
        {
            BattleBoardPiece bBP = boardPiece as BattleBoardPiece;
            BattleBoardPiece nBP = near as BattleBoardPiece;

            if (nBP != null)
            {
                result = nBP.ownedBy == bBP.ownedBy;
            }          
        }

        return result;
    }

    /// <summary>
    /// For each quadrant, tests the two side neighbours touching that corner, and tests the
    /// diagonal only when both sides match. If neither side matches, the quadrant gets the rounded
    /// sprite. If only the vertical side matches, it gets an upright normalBorder; if only the
    /// horizontal side matches, it gets normalBorder turned 90 degrees. If both match, the diagonal
    /// chooses between normal and corner. Every branch sets the sprite, both flips and the
    /// rotation, because the same renderers are reused on each redraw and a value left from an
    /// earlier case would otherwise remain.
    /// </summary>
    private void SetSlotSprite(PieceSlot _type, ref SpriteRenderer spriteRenderer)
    {
        switch(_type)
        {
            case PieceSlot.TOPLEFT:
                bool leftSame = IsSameOwner(LinkSense.LEFT);
                bool topSame = IsSameOwner(LinkSense.TOP);

                if (!leftSame && !topSame) //rounded
                {
                    spriteRenderer.sprite = rounded;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if (!leftSame && topSame) //normalborder
                {
                    // Example: the left neighbour belongs to another side and the top neighbour to
                    // this side, so leftSame is false and topSame is true, which gives
                    // normalBorder with no flip or rotation.
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if (leftSame && !topSame) //normalborder
                {
                    spriteRenderer.sprite = normalBorder;
                    //rotacion 90                  
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    // Only z is overwritten and the current x and y Euler angles are kept. The -90
                    // turn lays the border along the top, the side that is not shared here.
                    Vector3 eu = spriteRenderer.transform.rotation.eulerAngles;
                    eu.z = -90;
                    spriteRenderer.transform.rotation = Quaternion.Euler(eu);
                }
                else if (leftSame && topSame)
                {
                    // Both sides match, so only the diagonal decides: a same-owner diagonal gives
                    // normal, and any other diagonal gives corner.
                    bool sameOwner = IsSameOwner(LinkSense.TOP_LEFT);
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                    spriteRenderer.sprite = sameOwner ?  normal : corner;
                }
                break;

            case PieceSlot.TOPRIGHT:
                bool rightSame = IsSameOwner(LinkSense.RIGHT);
                bool top2Same = IsSameOwner(LinkSense.TOP);

                if(!rightSame && !top2Same)
                {
                    spriteRenderer.sprite = rounded;
                    // Top-right reuses the top-left art mirrored with flipX, except in the rotated
                    // border case, which needs no flip.
                    spriteRenderer.flipX = true;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if(!rightSame && top2Same)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = true;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if(rightSame && !top2Same)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    Vector3 eu = spriteRenderer.transform.rotation.eulerAngles;
                    eu.z = -90;
                    spriteRenderer.transform.rotation = Quaternion.Euler(eu);
                }
                else if(rightSame && top2Same)
                {
                    bool topSameOwner = IsSameOwner(LinkSense.TOP_RIGHT);
                    if(topSameOwner)
                    {
                        spriteRenderer.sprite = normal;
                        spriteRenderer.flipX = false;
                        spriteRenderer.flipY = false;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                    else
                    {
                        spriteRenderer.sprite = corner;
                        spriteRenderer.flipX = true;
                        spriteRenderer.flipY = false;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                }
                break;

            case PieceSlot.BOTTOMLEFT:
                bool left2same = IsSameOwner(LinkSense.LEFT);
                bool bottomSame = IsSameOwner(LinkSense.BOTTOM);

                if(!left2same && !bottomSame)
                {
                    spriteRenderer.sprite = rounded;
                    spriteRenderer.flipX = false;
                    // Bottom quadrants mirror vertically with flipY, and their horizontal border
                    // turns +90 instead of -90.
                    spriteRenderer.flipY = true;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if(!left2same && bottomSame)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if(left2same && !bottomSame)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    Vector3 eu = spriteRenderer.transform.rotation.eulerAngles;
                    eu.z = 90;
                    spriteRenderer.transform.rotation = Quaternion.Euler(eu);
                }
                else if(left2same&&bottomSame)
                {
                    bool bottomSameOwner = IsSameOwner(LinkSense.BOTTOM_LEFT);
                    if(bottomSameOwner)
                    {
                        spriteRenderer.sprite = normal;
                        spriteRenderer.flipX = false;
                        spriteRenderer.flipY = false;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                    else
                    {
                        spriteRenderer.sprite = corner;
                        spriteRenderer.flipX = false;
                        spriteRenderer.flipY = true;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                }
                break;
            case PieceSlot.BOTTOMRIGHT:
                bool right2Same = IsSameOwner(LinkSense.RIGHT);
                bool bottom2Same = IsSameOwner(LinkSense.BOTTOM);

                if (!right2Same && !bottom2Same)
                {
                    spriteRenderer.sprite = rounded;
                    spriteRenderer.flipX = true;
                    // Bottom-right needs both flips to mirror the top-left art into this corner.
                    spriteRenderer.flipY = true;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if (!right2Same && bottom2Same)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = true;
                    spriteRenderer.flipY = false;
                    spriteRenderer.transform.rotation = Quaternion.identity;
                }
                else if (right2Same && !bottom2Same)
                {
                    spriteRenderer.sprite = normalBorder;
                    spriteRenderer.flipX = false;
                    spriteRenderer.flipY = false;
                    Vector3 eu = spriteRenderer.transform.rotation.eulerAngles;
                    eu.z = 90;
                    spriteRenderer.transform.rotation = Quaternion.Euler(eu);
                }
                else if (right2Same && bottom2Same)
                {
                    bool bottomSameOwner = IsSameOwner(LinkSense.BOTTOM_RIGHT);
                    if (bottomSameOwner)
                    {
                        spriteRenderer.sprite = normal;
                        spriteRenderer.flipX = false;
                        spriteRenderer.flipY = false;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                    else
                    {
                        spriteRenderer.sprite = corner;
                        spriteRenderer.flipX = true;
                        spriteRenderer.flipY = true;
                        spriteRenderer.transform.rotation = Quaternion.identity;
                    }
                }
                break;
            // Unreachable for the four PieceSlot values; leaves the renderer untouched.
            default:
                break;
        }
    }
}
