using UnityEngine;

public class MetalGemBlockerTile : BlockerTile
{
}
