using UnityEngine;

public class BlasterDestroy : DestroyEffect
{
}
