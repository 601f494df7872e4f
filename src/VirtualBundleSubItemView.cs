using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages visual information about a sub item of an in game pack.
/// </summary>
public class VirtualBundleSubItemView : MonoBehaviour
{
	/// <summary>
	/// A reference to the view's image.
	/// </summary>
	public Image image;

	/// <summary>
	/// A reference to the view's label which will be used to show this sub item's amount.
	/// </summary>
	public TextMeshProUGUI amount;

	/// <summary>
	/// Configures the view with the details provided.
	/// </summary>
	/// <param name="itemInfo">All necessary information that can be shown in the view.</param>
	public void Configure(VirtualPopUpSubItemInfo itemInfo)
	{
		// Both amount and image must be assigned in the prefab; only a null item is guarded.
		if (itemInfo == null)
		{
			return;
		}
		this.amount.text = itemInfo.amount.ToString();
		this.image.sprite = itemInfo.image;
	}
}
