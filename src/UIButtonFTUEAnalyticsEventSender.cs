/*
 * Calls the inherited Send on each click of the required Button on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButtonFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
	private Button button;

	private void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(HandleOnClick);
	}

	private void OnDestroy()
	{
		// Unity reports a destroyed Button as null here.
		if( button != null)
		{
			button.onClick.RemoveListener(HandleOnClick);
		}
	}

	private void HandleOnClick ()
	{
		Send();
	}
}
