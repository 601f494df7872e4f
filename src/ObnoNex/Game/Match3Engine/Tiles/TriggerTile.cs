using UnityEngine;

public class TriggerTile : SpecialTile
{
}
