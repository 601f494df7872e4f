using UnityEngine;

public class ColorBombTile : TriggerTile
{
}
