/*
 * Sets the title and message of an OK dialog. The power-up-bought context uses two fixed
 * localization keys; any other context treats the first and second configuration parameters as
 * keys and leaves a text empty when its parameter is absent.
 */
using System;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.PopUps
{
	public class DialogOkViewConfigurator : WindowViewConfigurator
	{
		#region PRIVATE_CONSTS
		private const int TITLE_TEXT_PARAM_INDEX = 0;
		private const int DESCRIPTION_TEXT_PARAM_INDEX = 1;
		#endregion

		[Header("References")]
		[Space(5)]
		public TextMeshPro dialogUpperText;
		public Text dialogUpperTextNonRomanic;

		public Text dialogText;
		/// <summary>
		/// Keys that can be edited in the inspector, used only for the power-up-bought context.
		/// </summary>
		public string key_title_DialogOk_PowerUpBought = "dialogok_powerupbought_title";
		public string key_msg_DialogOk_PowerUpBought = "dialogok_powerupbought_message";

		#region PROTECTED_METHODS
		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			string titleText = string.Empty;
			string dialogText = string.Empty;

			if (configuration.Context == WindowContext.DialogOk_PowerUpBought)
			{
				titleText = DordaTo.Instance.localization.Get(key_title_DialogOk_PowerUpBought);
				dialogText = DordaTo.Instance.localization.Get(key_msg_DialogOk_PowerUpBought);
			}
			else
			{
				if (configuration.parameters.Count > TITLE_TEXT_PARAM_INDEX)
					titleText = DordaTo.Instance.localization.Get(configuration.parameters[TITLE_TEXT_PARAM_INDEX] as String);

				if (configuration.parameters.Count > DESCRIPTION_TEXT_PARAM_INDEX)
					dialogText = DordaTo.Instance.localization.Get(configuration.parameters[DESCRIPTION_TEXT_PARAM_INDEX] as String);
			}

			// Only one title label stays visible: the TextMeshPro one for Romanic locales, the
			// Text one otherwise; the message field is the same for both.
			if (DordaTo.Instance.localization.IsRomanic)
			{
				dialogUpperText.text = titleText;
				dialogUpperTextNonRomanic.gameObject.SetActive(false);
			}
			else
			{
				dialogUpperTextNonRomanic.text = titleText;
				dialogUpperText.gameObject.SetActive(false);
			}
			this.dialogText.text = dialogText;
		}
		#endregion
	}
}
