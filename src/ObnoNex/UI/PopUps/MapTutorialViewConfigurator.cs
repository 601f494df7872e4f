/*
 * Fills a tutorial popup from positional parameters: slot 0 is the main text and slot 1 the
 * secondary text. An empty or non-string value hides that part (for the main text, the panel image
 * and character object too), while a slot missing from the list leaves its UI untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class MapTutorialViewConfigurator : WindowViewConfigurator
	{
		[Space(5), Header("References")]
		public Text tutorialText;
		public RectTransform helperHand;
		public GameObject secondaryTutorialTextContainer;
		public Text secondaryTutorialText;
		public Image c3poPanelImage;
		public GameObject c3poCharacterGameObject;

		/// <summary>
		/// Positions in configuration.parameters; a list with a single entry configures only the
		/// main text.
		/// </summary>
		private const int TUTORIAL_TEXT_PARAM_INDEX = 0;
		private const int SECONDARY_TUTORIAL_TEXT_PARAM_INDEX = 1;

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			if (configuration == null ||
				configuration.parameters == null)
				return;
			// Count must exceed the index, so with zero parameters nothing changes, not even
			// visibility.
			if (configuration.parameters.Count > TUTORIAL_TEXT_PARAM_INDEX)
			{
				if (this.tutorialText != null)
				{
					// The as-cast gives null for a value that is not a string, so it is treated
					// like empty text and hides the panel.
					var tutorialText = configuration.parameters[TUTORIAL_TEXT_PARAM_INDEX] as string;
					if (!string.IsNullOrEmpty(tutorialText))
					{
						this.tutorialText.text = tutorialText;
						this.c3poPanelImage.enabled = true;
						this.c3poCharacterGameObject.SetActive(true);
						this.tutorialText.enabled = true;
					}
					else
					{
						this.c3poPanelImage.enabled = false;
						this.c3poCharacterGameObject.SetActive(false);
						this.tutorialText.enabled = false;
					}
				}
			}
			if (configuration.parameters.Count > SECONDARY_TUTORIAL_TEXT_PARAM_INDEX)
			{
				if (this.secondaryTutorialText != null && this.secondaryTutorialTextContainer != null)
				{
					// Same cast as the main text: a non-string value hides the secondary
					// container.
					var secondaryTutorialText = configuration.parameters[SECONDARY_TUTORIAL_TEXT_PARAM_INDEX] as string;
					if (!string.IsNullOrEmpty(secondaryTutorialText))
					{
						this.secondaryTutorialTextContainer.SetActive(true);
						this.secondaryTutorialText.text = secondaryTutorialText;
					}
					else
					{
						this.secondaryTutorialTextContainer.SetActive(false);
					}
				}
			}
		}
	}
}
