using UnityEngine;

public class DestroyTilesPair
{
}
