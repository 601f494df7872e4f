using UnityEngine;

public class SpecialTile : AbstractTile
{
}
