using UnityEngine;

public class CrystalBombTile : TriggerTile
{
}
