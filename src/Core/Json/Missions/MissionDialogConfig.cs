/*
 * Holds one mission dialog entry's bundle, prefab, text and keyVO fields, and turns the text field
 * into a localized string through the app's localization service.
 */
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

namespace Core.Json.Missions
{
	public class MissionDialogConfig
	{
		public global::System.String bundle;

		public global::System.String prefabName;

		public global::System.String text;

		public global::System.String keyVO;

		public MissionDialogConfig()
		{
		}

		/// <summary>
		/// Null or empty text returns null without any lookup; otherwise text is used as the
		/// localization key.
		/// </summary>
		public global::System.String GetText()
		{
			if (global::System.String.IsNullOrEmpty(text))
			{
				return null;
			}
			return global::ElmeNex.Core.Utils.Singleton<global::ObnoNex.AppManager.DordaTo>.Instance.localization.Get(text);
		}
	}
}
