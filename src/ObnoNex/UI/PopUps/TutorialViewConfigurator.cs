/*
 * Fills a tutorial pop-up from a positional parameter list. Index 0 is the main text, 1 the
 * secondary text, 2 the continue-button flag, 3 the dark-background flag and 4 the helper-hand
 * flag. Each entry is read only when the list is long enough to contain it, so a shorter list
 * leaves the later elements in whatever state they already had. The two text entries hide their
 * panels when empty, and the three flag entries are cast straight to bool.
 */
namespace ObnoNex.UI.PopUps
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Tutorial view configurator.
	/// </summary>
	public class TutorialViewConfigurator : WindowViewConfigurator
	{
		/// <summary>
		/// The index of the tutorial text param in the window configuration parameters array.
		/// </summary>
		private const int TUTORIAL_TEXT_PARAM_INDEX = 0;

		/// <summary>
		/// These positions must match the order in which the caller builds
		/// configuration.parameters.
		/// </summary>
		private const int SECONDARY_TUTORIAL_TEXT_PARAM_INDEX = 1;
		private const int HAS_CONTINUE_BUTTON_PARAM_INDEX = 2;
		private const int DARK_BACK_PARAM_INDEX = 3;
		private const int HELPER_HAND_PARAM_INDEX = 4;
		/// <summary>
		/// The reference to the text that will be showed in the tutorial.
		/// </summary>
		[Space(5), Header("References")]
		public Text tutorialText;

		public GameObject secondaryTutorialTextContainer;
		public Text secondaryTutorialText;
		public RawImage background;
		public GameObject[] darkBackgroundPowerup;
		public RectTransform helperHand;
		public Image c3poPanelImage;
		public GameObject c3poCharacterGameObject;

		public GameObject continueButton;

		/// <summary>
		/// Configure the view with the correct data retrieved from the tutorial configuration
		/// </summary>
		/// <param name="configuration">The configuration that describes the parameters the view needs</param>
		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			// A null configuration or parameter list leaves every element of the view unchanged.
			if (configuration == null || configuration.parameters == null)
			{
				return;
			}

			if (configuration.parameters.Count > 0 && tutorialText != null)
			{
				// The "as" cast gives null for a non-string entry, so such an entry takes the
				// hiding branch.
				string tutorialTextString = configuration.parameters[TUTORIAL_TEXT_PARAM_INDEX] as string;
				if (!string.IsNullOrEmpty(tutorialTextString))
				{
					this.tutorialText.text = tutorialTextString;
					// The panel image and character are shown only alongside non-empty text, and a
					// null or empty entry hides all three together.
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

			// The secondary text is set only when both the text and its container are assigned.
			if (configuration.parameters.Count > 1 && this.secondaryTutorialText != null && this.secondaryTutorialTextContainer != null)
			{
				string secondaryTutorialTextString = configuration.parameters[SECONDARY_TUTORIAL_TEXT_PARAM_INDEX] as string;
				if (!string.IsNullOrEmpty(secondaryTutorialTextString))
				{
					this.secondaryTutorialTextContainer.SetActive(true);
					this.secondaryTutorialText.text = secondaryTutorialTextString;
				}
				else
				{
					this.secondaryTutorialTextContainer.SetActive(false);
				}
			}
			// This entry must be a boxed bool, because a null or any other type makes the cast
			// throw.
			if (configuration.parameters.Count > HAS_CONTINUE_BUTTON_PARAM_INDEX && continueButton != null)
			{
				bool isContinueButtonActive = (bool)configuration.parameters[HAS_CONTINUE_BUTTON_PARAM_INDEX];
				// A false value only hides the button, and a true value leaves its current active
				// state as it is.
				if(!isContinueButtonActive)
					continueButton.SetActive(false);
			}
			// The dark overlays are switched off and the background made a raycast target on every
			// call, so a dark setting from an earlier call does not carry over.
			for (int i = 0; i < darkBackgroundPowerup.Length; i++)
			{
				darkBackgroundPowerup[i].SetActive(false);
			}
			background.raycastTarget = true;
			if (configuration.parameters.Count > DARK_BACK_PARAM_INDEX && (bool)configuration.parameters[DARK_BACK_PARAM_INDEX])
			{
				for (int i = 0; i < darkBackgroundPowerup.Length; i++)
				{
					darkBackgroundPowerup[i].SetActive(true);
				}
				// While the dark overlays are shown, the background stops receiving raycasts.
				background.raycastTarget = false;
			}
			if (configuration.parameters.Count > HELPER_HAND_PARAM_INDEX && (bool)configuration.parameters[HELPER_HAND_PARAM_INDEX])
			{
				// The helper hand is only ever switched on here, so a false or missing entry
				// leaves it as it was.
				helperHand.gameObject.SetActive(true);
			}
		}
	}
}
