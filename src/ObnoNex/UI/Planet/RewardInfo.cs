/*
 * Displays one reward entry: writes the amount as text and sets the icon sprite, skipping
 * whichever of the two is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Planet
{
	public class RewardInfo : MonoBehaviour
	{
		public Text amountText;
		public Image icon;

		public void Configure(int amount, Sprite iconSprite)
		{
			if(this.amountText != null)
			{
				this.amountText.text = amount.ToString();
			}

			if(this.icon != null)
			{
				this.icon.sprite = iconSprite;
			}
		}
	}
}
