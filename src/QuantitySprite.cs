using UnityEngine;

/// <summary>
/// One objective of a level goal as the goal data lists it: its picture and its quantity, kept as
/// text (a number to parse).
/// </summary>
[System.Serializable]
public class QuantitySprite
{
    public Sprite sprite;
    public string quantity;

    public QuantitySprite()
    {
    }

    public QuantitySprite(Sprite sprite, string quantity)
    {
        this.sprite = sprite;
        this.quantity = quantity;
    }
}
