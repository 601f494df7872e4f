using UnityEngine;

public class DirectionalDestroyTile : TriggerTile
{
}
