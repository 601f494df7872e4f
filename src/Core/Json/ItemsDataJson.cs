/*
 * Declares [Serializable] item data. It covers reward items valued in hard coins, basic power-up
 * items, and reward boxes whose variants list possible rewards with quantity and percent. It also
 * covers store entries for coins and power-ups. The classes hold data only, with no methods, and
 * refer to one another by string names.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

namespace Core.Json
{
    [Serializable]
    public class ItemsDataJson
    {
		[UnityEngine.Space(5)] public List<ItemReward> itemRewards;
		[UnityEngine.Space(5)] public List<BasicItemDataJson> powerUps;
		[UnityEngine.Space(5)] public List<BoxesJson> boxes;
		[UnityEngine.Space(5)] public string droidsPowerUpNameForSaveGame = "Droid";
    }

    [Serializable]
    public class ItemReward
    {
        public string name;
        public int valueInHardCoins;
        public FamilyRewards family;
    }

	[Serializable]
    public class BoxesJson
	{
        public string name;
		public string prefabName;
		public string assetBundle;
        public int ammount;
        public List<BoxVariant> boxVariant;
		/// <summary>
		/// HideInInspector only hides the field in the Unity inspector; it is still serialized, so
		/// each box starts as FamilyRewards.Chest unless data sets another value.
		/// </summary>
		[UnityEngine.HideInInspector]
        public FamilyRewards family = FamilyRewards.Chest;		
	}

    [Serializable]
    public class BoxVariant
    { 
        /// <summary>
        /// Each variant is its own list of possible rewards, and a box may carry several variants.
        /// </summary>
        public List<BoxReward> BoxPossibleRewards;
    }

    [Serializable]
    public class BoxReward
    {
        [ItemReward] public string itemRewards;
		[UnityEngine.HideInInspector]
        public FamilyRewards family;
        public int quantity;   
        public int percent;
    }

	[Serializable]
	public class BasicItemDataJson
	{
		public string name;
		public BasicItemType itemType;
		public CurrencyEnum key;
		public int cost;
		public string assetBundle;
	}

	[Serializable]
	public class CoinStoreItem
	{
		public string name;
		public string key;
		public int quantity;
		/// <summary>
		/// A float here, while PowerUpStoreItem.cost is an int.
		/// </summary>
		public float cost;
		public bool isBestOffer;
		public bool isBestValue;
		public string currencyKey;
	}

	[Serializable]
	public class PowerUpStoreItem
	{
		public string name;
		public string key;
		public string powerupKey;
		public int quantity;
		public int cost;
		public bool isBestOffer;
		public bool isBestValue;
	}
}
