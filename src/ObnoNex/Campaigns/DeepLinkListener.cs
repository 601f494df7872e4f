/*
 * Receives custom button actions from Swrve messaging and treats each one as a URI. A "swpd" URI
 * has its query parsed into key/value pairs, which can fire a named Swrve event and start a store
 * purchase. Any other scheme is handed to Application.OpenURL, and malformed strings are logged.
 */
using UnityEngine;
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using ObnoNex.AppManager;
using ObnoNex.Campaigns;

namespace ObnoNex.Campaigns
{
	public class DeepLinkListener : SwrveUnity.Messaging.ISwrveCustomButtonListener {
		private const string protocol = "swpd";

		public void OnAction (string customAction) 
		{
			Debug.Log ("Received deep link: " + customAction);
			HandleDeeplink (customAction);
		}

		private void HandleDeeplink(string deeplink)
		{
			Debug.Log (" DeepLinkListener.HandleDeeplink: " + deeplink);

			try
			{
				Uri uri = new Uri (deeplink);

				if (uri.Scheme == protocol)
				{
					NameValueCollection query = EvaluateRegularExpression (uri);
					ProcessEvent (query);
					ProcessPurchaseIAP (query);
				}
				else
				{
					Application.OpenURL (deeplink);
				}
			}
			catch (UriFormatException ex)
			{
				Debug.LogError ("UriFormatException " + ex.Message);
			}
		}

		#region EVALUATE_QUERIES

		protected static NameValueCollection EvaluateRegularExpression (Uri uri)
		{
			NameValueCollection query = new NameValueCollection ();
			// "?a=1&b" gives a="1" and b=""; "a=1=2" splits into three parts and stores "a" with
			// an empty value; an empty query adds an empty key. NameValueCollection joins repeated
			// keys with commas when read through Get.
			string[] pairs = Regex.Split(uri.Query.TrimStart(new char[] { '?' }), "&");
			foreach (string pair in pairs)
			{
				string[] parameters = Regex.Split (pair, "=");
				if (parameters.Length == 2)
				{
					query.Add (parameters [0], parameters [1]);
				}
				else
				{
					query.Add (parameters [0], string.Empty);
				}
			}

			return query;
		}

		protected static void ProcessEvent (NameValueCollection _query)
		{
			string _event_name = _query.Get ("event");
			// An absent or empty "event" value sends nothing.
			if (!string.IsNullOrEmpty (_event_name))
			{
				Debug.Log ("EVENT: " + _event_name);
				SwrveComponent.Instance.SDK.NamedEvent (_event_name);
			}
		}

		// This method process the Purchase string.
		protected static void ProcessPurchaseIAP (NameValueCollection _query)
		{
			string _iap = _query.Get ("purchase_iap");

			// The value is passed to the payments manager unchanged as the product identifier.
			if (!string.IsNullOrEmpty (_iap))
			{
				Debug.Log ("PURCHASE IAP: " + _iap);

				// send the IAP to the Store Controller to perform the operation
				DordaTo.Instance.paymentsManager.PurchaseStoreProduct (_iap);
			}
		}

		// This method process the Item purchase string.
		protected static void ProcessPurchaseItem (NameValueCollection _query)
		{
			string _item_name = _query.Get ("purchase_item");
			// Logs only when both the item name and item_cost are present and non-empty.
			if (!string.IsNullOrEmpty (_item_name))
			{
				string _item_cost = _query.Get ("item_cost");
				if (!string.IsNullOrEmpty (_item_cost))
				{
					Debug.Log ("PURCHASE Item: " + _item_name + " at cost " + _item_cost);
				}
			}
		}

		// This method process the go to sreens string.
		protected static void ProcessGoTo (NameValueCollection _query)
		{
			string _screen = _query.Get("goto");

			if (!string.IsNullOrEmpty (_screen))
			{
				Debug.Log ("GO TO SCREEN: " + _screen);
			}
		}

		// This method process an item gift.
		protected static void ProcessGiftItem (NameValueCollection _query)
		{
			string _item = _query.Get ("gift_item");

			if (!string.IsNullOrEmpty (_item))
			{
				Debug.Log ("GIFT ITEM: " + _item);
			}
		}

		// This method process a currency gift.
		protected void ProcessGiftCurrency (NameValueCollection _query)
		{
			string _currency = _query.Get("gift_currency");

			// Logs only when both the currency and gift_amount are present and non-empty.
			if (!string.IsNullOrEmpty (_currency))
			{
				string _amount = _query.Get ("gift_amount");
				if (!string.IsNullOrEmpty (_amount))
				{
					Debug.Log ("Gift Currency: " + _currency + " amount " + _amount);
				}
			}
		}

		// This method process the enable push loginc.
		protected static void ProcessEnablePush(NameValueCollection _query)
		{
			string _push = _query.Get("permission");

			if (!string.IsNullOrEmpty (_push))
			{
				Debug.Log ("Enable Push Permission: " + _push);
			}
		}

		#endregion
	}
}
