using UnityEngine;

public class SWConnectionTile : SpecialTile
{
}
