using UnityEngine;

public class BlockerTile : AbstractTile
{
}
