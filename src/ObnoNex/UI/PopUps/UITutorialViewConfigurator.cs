/*
 * Each new configuration first restores any button taken over by the previous one, then reads the
 * UITutorialViewConfiguration and sets the text, item picture, hand and hole. The tutorial button
 * is looked up among the active TutorialButtons by id and index. When none matches yet, the
 * configurator listens to TutorialButton.OnShowTutorialButton until one does. A click on the
 * applied button calls the window's TutorialPanelWindowLogic.Continue, and hiding or destroying
 * the popup unsubscribes and restores the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
	/// <summary>
	/// Fills a tutorial popup from the UITutorialViewConfiguration in its first parameter: the
	/// localized text, the continue button, the item picture, the hand and hole over the target and
	/// the screen's TutorialButton with that id, brought over the popup (at once, or when
	/// ActivateTutorialButton is called): a click on it continues the tutorial.
	/// </summary>
	public class UITutorialViewConfigurator : WindowViewConfigurator
	{
		[Space(5), Header("References")]
		public Text tutorialText;
		public GameObject continueButton;
		public GameObject itemContainer;
		public Image itemImage;
		public RectTransform helperHand;
		public RectTransform hole;
		/// <summary>
		/// Where the tutorial button is moved while it is shown over the popup.
		/// </summary>
		public Transform tutorialButtonContainer;
		public RectTransform tutorialButtonHand;

		/// <summary>
		/// Set by each DynamicConfigure; null when the first parameter is not a
		/// UITutorialViewConfiguration, which makes ActivateTutorialButton do nothing.
		/// </summary>
		private UITutorialViewConfiguration info;
		/// <summary>
		/// appliedButton is the button currently moved over the popup, and waitingForButton is true
		/// only while subscribed to OnShowTutorialButton; ResetTutorialButton undoes both.
		/// </summary>
		private TutorialButton appliedButton;
		private bool waitingForButton;

		#region WindowViewConfigurator
		protected internal override void StaticConfigure()
		{
			if (Window != null)
			{
				// Paired with the unsubscription in OnDestroy, so that each hide restores the
				// tutorial button.
				Window.OnHideLogic += HandleOnHide;
			}
		}

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			// Restores a button taken by the previous configuration before this one is read, so a
			// reused popup does not keep it.
			ResetTutorialButton();
			info = null;
			if (configuration != null && configuration.parameters != null && configuration.parameters.Count > 0)
			{
				info = configuration.parameters[0] as UITutorialViewConfiguration;
			}
			if (info == null)
			{
				return;
			}

			if (tutorialText != null)
			{
				tutorialText.text = Localize(info.text);
				// An empty key gives empty text and also hides the label.
				tutorialText.enabled = !string.IsNullOrEmpty(info.text);
			}
			if (continueButton != null)
			{
				continueButton.SetActive(info.hasContinueButton);
			}
			ConfigureItem();
			ConfigureHandAndHole();

			if (info.activateTutorialButtonOnInit)
			{
				ActivateTutorialButton();
			}
		}
		#endregion

		#region Public
		/// <summary>
		/// Brings the screen's button with the tutorial button id over the popup; when it is not on
		/// screen yet, as soon as it shows.
		/// </summary>
		public void ActivateTutorialButton()
		{
			// Returns early while a button is already applied, so calling this again does not take
			// over a second one.
			if (info == null || string.IsNullOrEmpty(info.tutorialButtonId) || appliedButton != null)
			{
				return;
			}
			TutorialButton button = FindTutorialButton(info.tutorialButtonId, info.tutorialButtonIdIndex);
			if (button != null)
			{
				ApplyTutorialButton(button);
			}
			else if (!waitingForButton)
			{
				// The flag keeps the handler from being added twice when this runs again before
				// the button shows.
				waitingForButton = true;
				TutorialButton.OnShowTutorialButton += HandleOnShowTutorialButton;
			}
		}
		#endregion

		#region Private
		private void OnDestroy()
		{
			TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
			if (Window != null)
			{
				Window.OnHideLogic -= HandleOnHide;
			}
			ResetTutorialButton();
		}

		private void ConfigureItem()
		{
			if (itemContainer == null)
			{
				return;
			}
			// Only the first entry, the item name, is read; the container is hidden when it is
			// missing or empty, and otherwise the picture is loaded from Resources by that name.
			string itemName = info.itemBundle != null && info.itemBundle.Length > 0 ? info.itemBundle[0] : null;
			itemContainer.SetActive(!string.IsNullOrEmpty(itemName));
			if (!string.IsNullOrEmpty(itemName) && itemImage != null)
			{
				itemImage.sprite = Resources.Load<Sprite>(itemName);
			}
		}

		private void ConfigureHandAndHole()
		{
			bool show = info.hasHoleOrHandHelper;
			if (helperHand != null)
			{
				helperHand.gameObject.SetActive(show && !info.hideHand);
				// The hand always keeps scale one; only the hole uses handHoleFactorScale.
				PlaceAtViewport(helperHand, info.handViewportPosition, Vector2.one);
				helperHand.localEulerAngles = new Vector3(0f, 0f, info.handRotation);
			}
			if (hole != null)
			{
				hole.gameObject.SetActive(show && !info.hideHole);
				PlaceAtViewport(hole, info.handViewportPosition, info.handHoleFactorScale);
			}
		}

		/// <summary>
		/// Anchors the element on the viewport point of its parent.
		/// </summary>
		private static void PlaceAtViewport(RectTransform element, Vector3 viewportPosition, Vector2 scale)
		{
			Vector2 point = new Vector2(viewportPosition.x, viewportPosition.y);
			// Putting both anchors on the same point pins the element to that fraction of its
			// parent: (0.5, 0.25) puts it at the horizontal middle, a quarter of the height from
			// the bottom. The z value is ignored.
			element.anchorMin = point;
			element.anchorMax = point;
			element.anchoredPosition = Vector2.zero;
			element.localScale = new Vector3(scale.x, scale.y, 1f);
		}

		private static TutorialButton FindTutorialButton(string buttonId, int index)
		{
			List<TutorialButton> found = new List<TutorialButton>();
			// FindObjectsOfType returns only active objects, so a button that is not on screen is
			// not found here.
			foreach (TutorialButton button in FindObjectsOfType<TutorialButton>())
			{
				if (button.buttonId == buttonId)
				{
					found.Add(button);
				}
			}
			// Sorting by instance id gives the index a fixed meaning among buttons with equal ids:
			// index 1 is the one with the second-lowest id. An index outside the list gives null.
			found.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
			return index >= 0 && index < found.Count ? found[index] : null;
		}

		private void ApplyTutorialButton(TutorialButton button)
		{
			Transform container = tutorialButtonContainer != null ? tutorialButtonContainer : transform;
			// When ApplyChange refuses, nothing is recorded and no hand is shown.
			if (!button.ApplyChange(container, HandleOnTutorialButtonClicked))
			{
				return;
			}
			appliedButton = button;
			if (tutorialButtonHand != null)
			{
				tutorialButtonHand.gameObject.SetActive(info.tutorialButton_hasHandHelper);
				Transform handPoint = button.handPoint != null ? button.handPoint : button.transform;
				// The hand is placed in world space at the button's hand point, shifted by the
				// offset, which defaults to (1, 1).
				tutorialButtonHand.position = handPoint.position + new Vector3(info.tutorialButton_handOffsetPosition.x, info.tutorialButton_handOffsetPosition.y, 0f);
				tutorialButtonHand.localEulerAngles = new Vector3(0f, 0f, info.tutorialButton_handRotation);
			}
		}

		private void HandleOnShowTutorialButton(TutorialButton button)
		{
			if (info == null || button == null || button.buttonId != info.tutorialButtonId)
			{
				return;
			}
			// Any button with this id triggers the handler, but only the one at the configured
			// index is applied; the handler stays subscribed until that one exists.
			TutorialButton target = FindTutorialButton(info.tutorialButtonId, info.tutorialButtonIdIndex);
			if (target == null)
			{
				return;
			}
			TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
			waitingForButton = false;
			ApplyTutorialButton(target);
		}

		/// <summary>
		/// The button restores itself on click (TutorialButton.Reset); the tutorial goes on.
		/// </summary>
		private void HandleOnTutorialButtonClicked()
		{
			appliedButton = null;
			if (tutorialButtonHand != null)
			{
				tutorialButtonHand.gameObject.SetActive(false);
			}
			// For a CharacterTutorialWindowLogic, Continue shows the next dialog line rather than
			// closing the popup.
			TutorialPanelWindowLogic logic = Window != null ? Window.WindowLogic as TutorialPanelWindowLogic : null;
			if (logic != null)
			{
				logic.Continue();
			}
		}

		private void HandleOnHide(Window window)
		{
			ResetTutorialButton();
		}

		private void ResetTutorialButton()
		{
			if (waitingForButton)
			{
				TutorialButton.OnShowTutorialButton -= HandleOnShowTutorialButton;
				waitingForButton = false;
			}
			if (appliedButton != null)
			{
				TutorialButton button = appliedButton;
				// The field is cleared before Reset so that a later ActivateTutorialButton can
				// apply a button again.
				appliedButton = null;
				button.Reset();
			}
		}

		private static string Localize(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			// Without a valid DordaTo localization, the key itself is shown.
			if (DordaTo.IsInstanceValid && DordaTo.Instance.localization != null)
			{
				return DordaTo.Instance.localization.Get(key);
			}
			return key;
		}
		#endregion
	}
}
