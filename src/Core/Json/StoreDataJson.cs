/*
 * Declares [Serializable] store and promotion data. It covers per-device store configs with
 * app-store purchases, virtual purchases, unit costs and pop-ups, plus currency conversion
 * settings and promotion entries with droid-bay and map elements. Promotion elements decide
 * visibility in HasToShow. It compares a progression value read from the shared singleton's
 * memoryCard with the element's level number. Text getters pass stored localization keys to
 * localization.Get, and the IEquatable classes compare only by their id field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json
{
	[Serializable]
	public class SwrvePromotionJson
	{
		public string uid;
		public string bundle;
		public string[] bundleDependencies;
		public string[] time;
		public int hoursToNextShow;
		public int priority;
		public int minBootsToShowBundle;
		public UserPayerType userType;
		public List<string> bundlesToStopShowing;
		[Space(5)]
		public List<DroidBayElement> droidBayElements;
		public List<MapElement> mapElements;
		[Space(5)]
		public string headerStore;
		public StoreDeviceConfig[] devicesConfig;
		/// <summary>
		/// Preallocated with two elements, so a freshly constructed instance never holds a null
		/// array; data can replace it with an array of any length.
		/// </summary>
		public float[] userLifeTimePaymentAmountRange = new float[2];
		[Space(5)]
		public DeviceConfigUsingMode deviceConfigUsingMode = DeviceConfigUsingMode.REPLACE;
	}

	/// <summary>
	/// Carries a device id and app-store payment configs, the same first two fields as
	/// StoreDeviceConfig.
	/// </summary>
	[Serializable]
	public class StorePromotionConfig
	{
		public string deviceId;
		public AppStorePaymentConfig[] appStorePaymentsConfig;
	}

	[Serializable]
	public class AbstractPromotionElement
	{
		public string prefab;
		public bool hasLevelActivation;
		public string map;
		public int levelNumber;

		/// <summary>
		/// Uses this element's own map field as the chapter.
		/// </summary>
		public bool HasToShow()
		{
			return HasToShow(map);
		}

		/// <summary>
		/// Elements without level activation always show. Otherwise FarthestLevelFinished(chapter,
		/// "coreMemories") must reach levelNumber - 1. Example: levelNumber 5 shows once that value
		/// is 4 or more, and levelNumber 1 compares against 0.
		/// </summary>
		public bool HasToShow(string chapter)
		{
			if (!this.hasLevelActivation)
			{
				return true;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.planetProgression
											    .FarthestLevelFinished(chapter, "coreMemories") >= (this.levelNumber - 1);					    
		}
	}

	[Serializable]
	public class DroidBayElement : AbstractPromotionElement
	{
		public PromotionsController.DroidBayElementsType element;
	}

	[Serializable]
	public class MapElement : AbstractPromotionElement
	{
		public PromotionsController.MapElementsType element;
	}

	[Serializable]
	public class StoreDataJson
	{
		public string headerStore;
		public string bundleHeaderStore;
		[Space(5)]
		public ConversionDataJson conversionDataJson;
		[Space(5)]
		public StoreDeviceConfig commonConfig;
		[Space(5)]
		public StoreDeviceConfig[] devicesConfig;
	}

	[Serializable]
	public class ConversionDataJson
	{
		[Header("Settings")]
		public bool enableConversion;
		public bool enableIncremental;

		[Header("Cost")]
		public int fromGems;
		public int toGems;
		public int quantityToIncrease;

		[Header("Target")]
		public int minimumLevelNumber;
		public bool isOnlyPayers;
		public int cooldownTimeInHours;
		public int numberOfTimesToShow;
	}

	[Serializable]
	public class StoreDeviceConfig
	{
		public string deviceId;
		public AppStorePaymentConfig[] appStorePaymentsConfig;
		public VirtualPaymentConfig[] virtualPaymentsConfig;
		public VirtualItemUnitaryCost[] virtualItemUnitaryCostConfig;
		public PaymentPopUpConfig[] appStorePopUpsConfig;
		public PaymentPopUpConfig[] virtualPopUpsConfig;
		/// <summary>
		/// Stays -1 on a new instance until data provides a factor.
		/// </summary>
		public float softToHardCurrencyConversionFactor = -1;
	}

	[Serializable]
	public class AppStorePaymentConfig : IEquatable<AppStorePaymentConfig>
	{
		public string appStorePaymentId;
		public VirtualPaymentItemConfig[] virtualPayments;
		public string imageAtlasKey;
		public string description;
		public bool bestOffer;
		public bool mostPopular;
		public bool promotionOffer;
		public string promotionOfferText;
		public string promotionOfferSubText;
		public string offerText;
		public bool isFree;
		public SceneAndLevelConfig minSceneAndLevel;

		public string GetDescription()
		{
			if (String.IsNullOrEmpty(this.description))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.description);
		}

		public string GetOfferText()
		{
			if (String.IsNullOrEmpty(this.offerText))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.offerText);
		}

		/// <summary>
		/// Compares only appStorePaymentId with ordinal string equality, so two null ids match and
		/// every other field is ignored. EqualityComparer&lt;T&gt;.Default picks this up, so
		/// List&lt;T&gt;.Contains, IndexOf and Remove treat same-id entries as equal.
		/// </summary>
		public bool Equals(AppStorePaymentConfig other)
		{
			return other != null && appStorePaymentId == other.appStorePaymentId;
		}
	}

	[Serializable]
	public class SceneAndLevelConfig
	{
		public string chapterName;
		/// <summary>
		/// The level starts at -1 on a new instance.
		/// </summary>
		public int level = -1;
	}

	[Serializable]
	public class VirtualPaymentItemConfig
	{
		public VirtualItemData.VirtualItemIds virtualItemId;
		public string imageAtlasKey;
		public int amount;
	}

	[Serializable]
	public class PaymentPopUpConfig : IEquatable<PaymentPopUpConfig>
	{
		public string popUpId;
		public string[] paymentIds;
		public string title;
		public string description;
		public string imageAtlasName;

		/// <summary>
		/// Both text getters return null for a null or empty key and otherwise the localized text.
		/// </summary>
		public string GetTitle()
		{
			if (String.IsNullOrEmpty(this.title))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.title);
		}

		public string GetDescription()
		{
			if (String.IsNullOrEmpty(this.description))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.description);
		}

		public bool Equals(PaymentPopUpConfig other)
		{
			// Equality by popUpId only, in the same way as the other config classes.
			return other != null && popUpId == other.popUpId;
		}
	}

	[Serializable]
	public class VirtualPaymentConfig : IEquatable<VirtualPaymentConfig>
	{
		public string virtualPaymentId;
		public string category;
		public string itemName;
		public VirtualPaymentItemConfig[] virtualPayments;
		public string description;
		public string[] extraText;
		public VirtualPaymentCurrencyType currencyType;
		public VirtualPaymentCostType packageCostType;
		public int packageCost;
		public bool bestOffer;
		public bool mostPopular;
		public string offerText;

		/// <summary>
		/// Unlike the other getters, this passes description to localization.Get without a null or
		/// empty check.
		/// </summary>
		public string GetDescription()
		{
			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.description);
		}

		/// <summary>
		/// A null array gives null. Otherwise every entry is localized in order, one output per
		/// input, so an empty array yields an empty array.
		/// </summary>
		public string[] GetExtraText()
		{
			if (this.extraText == null)
			{
				return null;
			}

			List<string> res = new List<string>();

			for (int i = 0; i < this.extraText.Length; i++)
			{
				res.Add(ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.extraText[i]));
			}

			return res.ToArray();
		}

		public string GetOfferText()
		{
			if (String.IsNullOrEmpty(this.offerText))
			{
				return null;
			}

			return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(this.offerText);
		}

		public bool Equals(VirtualPaymentConfig other)
		{
			// Equality by virtualPaymentId only; other fields such as cost and currency are not
			// compared.
			return other != null && virtualPaymentId == other.virtualPaymentId;
		}
	}

	[Serializable]
	public class VirtualItemUnitaryCost : IEquatable<VirtualItemUnitaryCost>
	{
		public VirtualItemData.VirtualItemIds virtualItemId;
		public int unitaryCost;

		/// <summary>
		/// Compares the virtualItemId enum only; with duplicate ids in a list, IndexOf and Contains
		/// stop at the first.
		/// </summary>
		public bool Equals(VirtualItemUnitaryCost other)
		{
			return other != null && virtualItemId == other.virtualItemId;
		}
	}
}
