using UnityEngine;

public class BombTile : TriggerTile
{
}
