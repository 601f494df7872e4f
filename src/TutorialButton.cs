/*
 * Marks a UI button that a tutorial can lift out of its layout, move under another parent and
 * restore after the button is clicked. Start announces the button through a static event, but only
 * when it has an id. ApplyChange hooks the click, records the original parent and sibling index,
 * and disables the layout groups and content size fitters on the button and its ancestors. Reset
 * runs on that click and undoes each of those steps. ApplyChange must come before Reset, because
 * Reset restores whatever parent and index were recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class TutorialButton : MonoBehaviour 
{
	public static Action<TutorialButton> OnShowTutorialButton;
	public static Action<TutorialButton> OnInteractableTutorialButton;

	/// <summary>
	/// The button identifier to use the tutorial item that uses this tutorial button.
	/// </summary>
	public string buttonId = string.Empty;

	/// <summary>
	/// The hand point, that will be the hand reference position to show on the tutorial panel.
	/// </summary>
	public Transform handPoint = null;

	private Button button = null;

	private LayoutGroup[] layoutGroups = null;

	private ContentSizeFitter[] contetSizeFitters = null;

	private Transform origParentTransform = null;

	private int originalSiblingIndex = -1;

	private UnityEngine.Events.UnityAction actionOnClick = null;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		button = GetComponent<Button>();
		// Every instance gets this tag so tutorial code can find buttons by tag; Unity requires
		// the tag to exist in the project's tag list.
		tag = "TutorialButton";
	}

	private void Start()
	{
		// Buttons with an empty id are never announced, so no tutorial item can pick them up
		// through this event.
		if(OnShowTutorialButton != null && !string.IsNullOrEmpty(buttonId))
		{
			OnShowTutorialButton(this);
		}
	}

	private void OnDestroy()
	{
		if(button != null)
		{
			button.onClick.RemoveListener(Reset);
			if(actionOnClick != null)
			{
				button.onClick.RemoveListener(actionOnClick);
			}
		}

		StopAllCoroutines();
	}


//  ================================================================================================
//	Public methods.

	public bool ApplyChange(Transform newParent, UnityEngine.Events.UnityAction actionOnClick)
	{
		// A missing or non-interactable button is left untouched and reported as false, so the
		// caller can skip or retry.
		if(this.button == null || !button.IsInteractable())
		{
			return false;
		}

		button.onClick.AddListener(actionOnClick);
		// Reset is registered after the caller's action, so the tutorial action is hooked before
		// the restore.
		button.onClick.AddListener(Reset);

		origParentTransform = transform.parent;
		originalSiblingIndex = transform.GetSiblingIndex();

		// Layout groups and size fitters on the button and its ancestors are turned off so they
		// stop positioning or resizing it while it sits under the new parent; the arrays are kept
		// so Reset can turn the same ones back on.
		layoutGroups = GetComponentsInParent<LayoutGroup>();
		if(layoutGroups != null)
		{
			foreach(LayoutGroup layoutGroup in layoutGroups)
			{
				layoutGroup.enabled = false;
			}
		}

		contetSizeFitters = GetComponentsInParent<ContentSizeFitter>();
		if(contetSizeFitters != null)
		{
			foreach(ContentSizeFitter contetSizeFitter in contetSizeFitters)
			{
				contetSizeFitter.enabled = false;
			}
		}

		// SetParent keeps the world position by default, so the button stays where it appears on
		// screen under its new parent.
		transform.SetParent(newParent);

		// Stored so that Reset and OnDestroy can remove this same listener later.
		this.actionOnClick = actionOnClick;

		return true;
	}

	public void Reset()
	{
		if(button != null)
		{
			// Both listeners are removed first so later clicks no longer run the tutorial action
			// or Reset again.
			button.onClick.RemoveListener(Reset);
			if(actionOnClick != null)
			{
				button.onClick.RemoveListener(actionOnClick);
			}
		}

		if(layoutGroups != null)
		{
			foreach(LayoutGroup layoutGroup in layoutGroups)
			{
				layoutGroup.enabled = true;
			}
		}

		if(contetSizeFitters != null)
		{
			foreach(ContentSizeFitter contetSizeFitter in contetSizeFitters)
			{
				contetSizeFitter.enabled = true;
			}
		}

		/// restore siblings in hand workaround with parent
		transform.SetParent(origParentTransform);
		// The sibling index is set after reparenting because SetParent puts the button last among
		// its new siblings.
		transform.SetSiblingIndex(originalSiblingIndex);
	}
}
