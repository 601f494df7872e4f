/*
 * Shows one basic item count in a UI Text. On enable it fills the text with the gem count or the
 * lives count. For gems it also subscribes to hard-coin changes so the text refreshes, and it
 * unsubscribes on disable.
 */
using UnityEngine;
using UnityEngine.UI;

using ElmeNex.Core.Utils;
using ObnoNex.ItemSystem;
using ObnoNex.AppManager;
using ObnoNex.CurrencySystem;

namespace ObnoNex.UI
{
	[RequireComponent(typeof(Text))]
	public class ItemQuantityText : MonoBehaviour 
	{
		[Header("References")]
		public Text textUI;

		[Header("Settings")]
		public ItemController.BasicItemsEnum textToLoad;

		#region Private and protected methods
		private void Reset()
		{
			if (textUI == null)
			{
				textUI = GetComponent<Text>();

				Debug.Log("Getting Text Component", Color.yellow);
			}
		}

		private void OnEnable()
		{
			// Reset is reused at runtime so textUI is filled from the sibling Text even when the
			// inspector left it empty.
			Reset();

			string newText = string.Empty;

			switch (textToLoad) 
			{
			case ItemController.BasicItemsEnum.Gems :
				newText = InitGems();
				break;
			case ItemController.BasicItemsEnum.Lives :
                newText = Singleton<DordaTo>.Instance.memoryCard.health.Lives.ToString();
				break;
			// Any other item leaves the text empty.
			default :
				break;
			}

			textUI.text = newText;
		}

		private void OnDisable()
		{
			switch (textToLoad) 
			{
			case ItemController.BasicItemsEnum.Gems :
				CurrencyController.OnHardCoinsValueChanged -= HandleOnCurrencyValueChanged;
				break;
			case ItemController.BasicItemsEnum.Lives :
				break;
			default :
				break;
			}
		}

		private void HandleOnCurrencyValueChanged ()
		{
			textUI.text = GetGems();
		}
		#endregion
		private string InitGems()
		{
			// This is paired with the removal in OnDisable so enabling the component again does
			// not stack handlers.
			CurrencyController.OnHardCoinsValueChanged += HandleOnCurrencyValueChanged;
			
			return GetGems();
		}
		
		private string GetGems()
		{
			return Singleton<DordaTo>.Instance.currencyController.HardCoins.ToString();
		}
	}
}
