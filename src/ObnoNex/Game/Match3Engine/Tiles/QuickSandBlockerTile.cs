using UnityEngine;

public class QuickSandBlockerTile : BlockerTile
{
}
