using UnityEngine;

public class DropTile : SpecialTile
{
}
