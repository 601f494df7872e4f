using UnityEngine;

public class LinkAndDestroyEffect : DestroyEffect
{
}
