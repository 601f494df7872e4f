using UnityEngine;

public class TimeBombTile : SpecialTile
{
}
