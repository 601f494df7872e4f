/*
 * Shows or hides the five sprites along one side of a cell's border: two outer corners, a line and
 * two inverted corners. Each sprite is found by child name in Awake.
 */
using UnityEngine;

public class EdgeBackgroundBoardPieceRenderer : MonoBehaviour
{
    SpriteRenderer corner1;
    SpriteRenderer corner2;
    SpriteRenderer corner1Inv;
    SpriteRenderer corner2Inv;
    SpriteRenderer line;
    #region Init
    private void Awake()
    {
        corner1 = transform.Find("Corner1").GetComponent<SpriteRenderer>();
        line = transform.Find("Line").GetComponent<SpriteRenderer>();
        corner2 = transform.Find("Corner2").GetComponent<SpriteRenderer>();

        corner1Inv = transform.Find("Corner1Inv").GetComponent<SpriteRenderer>();
        corner2Inv = transform.Find("Corner2Inv").GetComponent<SpriteRenderer>();
    }
    #endregion

    #region Update
    /// <summary>
    /// Each flag sets its sprite's object active directly, and the inverted corners default to
    /// hidden. The fields are filled in Awake, so calls must come after it.
    /// </summary>
    public void ShowEdge(bool showCorner1 , bool showLine , bool showCorner2, bool showInverted1 = false, bool showInverted2 = false)
    {
        corner1.gameObject.SetActive(showCorner1);
        line.gameObject.SetActive(showLine);
        corner2.gameObject.SetActive(showCorner2);
        corner1Inv.gameObject.SetActive(showInverted1);
        corner2Inv.gameObject.SetActive(showInverted2);
    }
    #endregion
}
