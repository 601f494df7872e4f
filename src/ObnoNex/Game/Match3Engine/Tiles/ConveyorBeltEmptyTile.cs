using UnityEngine;

public class ConveyorBeltEmptyTile : AbstractTile
{
}
