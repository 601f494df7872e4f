/*
 * Shows a fixed set of reward icons with counts by copying each image and quantity pair into the
 * preassigned slot at the same index. When the number of inputs differs from the number of slots,
 * it logs an error and neither activates nor changes anything.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class ImageQuantityItem
{
	public Sprite image;
	public int quantity;
}
[Serializable]
public class SoftLoseItem
{
	public Image icons;
	public Transform counterTransform;
	public TextMeshProUGUI counterText;
	public ImageQuantityItem item;
}

public class VirtualPurchaseSoftLoseItems : MonoBehaviour
{
	public SoftLoseItem[] softLoseItems;

	public void InitComponent(ImageQuantityItem[] items)
	{
		if (items.Length != softLoseItems.Length)
		{
			Debug.LogError("No corresponde la cantidad de items con el número de elementos");
			return;
		}

		this.gameObject.SetActive(true);

		for (int i=0, c= items.Length; i<c;i++)
        {
			softLoseItems[i].item.image = items[i].image;
			softLoseItems[i].item.quantity = items[i].quantity;
			softLoseItems[i].icons.sprite = softLoseItems[i].item.image;

			// The counter is shown only for quantities above 1 and is never hidden here, so a
			// reused slot keeps any counter it showed before.
			if (items[i].quantity > 1)
            {
				softLoseItems[i].counterTransform.gameObject.SetActive(true);
				softLoseItems[i].counterText.text = items[i].quantity.ToString();
			}
		}
    }
}
