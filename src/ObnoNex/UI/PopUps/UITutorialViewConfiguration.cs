using UnityEngine;

namespace ObnoNex.UI.PopUps
{
	/// <summary>
	/// What a tutorial step shows in its popup (first parameter of the window configuration): the
	/// text (a localization key), whether the player may close it, an item picture, a hand and a
	/// hole over a point of the screen, and a button of the screen brought over the popup.
	/// </summary>
	public class UITutorialViewConfiguration
	{
		public string text;
		public bool hasContinueButton = true;
		/// <summary>
		/// { item name, item bundle }.
		/// </summary>
		public string[] itemBundle;

		[Header("Hand and hole")]
		public bool hasHoleOrHandHelper;
		/// <summary>
		/// Where the hand and hole point, in viewport coordinates (0..1).
		/// </summary>
		public Vector3 handViewportPosition;
		public bool hideHand;
		public bool hideHole;
		public Vector2 handHoleFactorScale = Vector2.one;
		public float handRotation;

		[Header("Tutorial button")]
		public bool activateTutorialButtonOnInit;
		public string tutorialButtonId;
		public int tutorialButtonIdIndex;
		public bool tutorialButtonIgnoreButtonAction;
		public bool tutorialButton_hasHandHelper;
		public Vector2 tutorialButton_handOffsetPosition = Vector2.one;
		public float tutorialButton_handRotation;

		public UITutorialViewConfiguration()
		{
		}

		public UITutorialViewConfiguration(UITutorialViewConfiguration other)
		{
			if (other == null)
			{
				return;
			}
			text = other.text;
			hasContinueButton = other.hasContinueButton;
			itemBundle = other.itemBundle;
			hasHoleOrHandHelper = other.hasHoleOrHandHelper;
			handViewportPosition = other.handViewportPosition;
			hideHand = other.hideHand;
			hideHole = other.hideHole;
			handHoleFactorScale = other.handHoleFactorScale;
			handRotation = other.handRotation;
			activateTutorialButtonOnInit = other.activateTutorialButtonOnInit;
			tutorialButtonId = other.tutorialButtonId;
			tutorialButtonIdIndex = other.tutorialButtonIdIndex;
			tutorialButtonIgnoreButtonAction = other.tutorialButtonIgnoreButtonAction;
			tutorialButton_hasHandHelper = other.tutorialButton_hasHandHelper;
			tutorialButton_handOffsetPosition = other.tutorialButton_handOffsetPosition;
			tutorialButton_handRotation = other.tutorialButton_handRotation;
		}
	}

	/// <summary>
	/// A tutorial popup with a character: its prefab (and bundle) and the dialog lines it says, one
	/// per Continue (localization keys).
	/// </summary>
	public class CharacterTutorialViewConfiguration : UITutorialViewConfiguration
	{
		public string characterBundle = string.Empty;
		public string characterPrefabName = string.Empty;
		public string[] characterDialog;

		public CharacterTutorialViewConfiguration()
		{
		}

		public CharacterTutorialViewConfiguration(UITutorialViewConfiguration other) : base(other)
		{
		}
	}
}
