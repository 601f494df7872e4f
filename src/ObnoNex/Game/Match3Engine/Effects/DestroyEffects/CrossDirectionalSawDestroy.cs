using UnityEngine;

public class CrossDirectionalSawDestroy : DestroyEffect
{
}
