/*
 * Holds a sprite array assigned in the Inspector, with no logic.
 */
using UnityEngine;

public class CustomAtlasShopLoader : MonoBehaviour
{
    public Sprite[] sprite;
}
