/*
 * Loads and updates the store section of a save slot: purchase counters per product ID, total
 * amount spent, the payer flag, active and bundle product IDs, and the times promotions were last
 * shown. The constructor reads the optional "store" object. Each list field is replaced only when
 * its key is present, and scalar fields fall back to defaults. The public methods then read and
 * change the same slot data in place.
 */
using System.Collections.Generic;
using SaveGame.Slots;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class Store
	{
		SWSlot slot;

		public Store (SWSlot slot, Dictionary<string, object> jsonDict)
		{	
			this.slot = slot;
			if (jsonDict == null) {
				return;
			}

			// This validation is needed because in the firts time, the format is different
			if (jsonDict.ContainsKey("store"))
			{
				this.Deserialize (jsonDict ["store"] as Dictionary<string, object>);
			}
		}

		private void Deserialize(Dictionary<string, object> store)
		{              
			if (store == null)
				return;

			if (store.ContainsKey("bundlesProductIdsPurchased"))
			{
				this.slot.store.bundlesProductIdsPurchased = DeserializeStringList(store["bundlesProductIdsPurchased"] as string[]);
			}
			if (store.ContainsKey("productIdsActives"))
			{
				this.slot.store.productIdsActives = DeserializeStringList(store["productIdsActives"] as string[]);
			}

			if (store.ContainsKey("showedPromotionsInfo"))
			{
				this.slot.store.showedPromotionsInfo = DeserializeShowedPromotionsInfo(store["showedPromotionsInfo"] as Dictionary<string, object>[]);
			}

			// Missing keys give defaults: not a payer, 0 spent, DateTime.MinValue for the next
			// offer, and 0 showings.
			slot.store.isPayerUser = StarWarsUtils.TryGetValue (store, "isPayerUser", false);
			slot.store.totalAmountSpent = StarWarsUtils.TryGetValue (store, "totalAmountSpent", 0f);
			slot.store.nextDateConversionOffer = StarWarsUtils.TryGetValue (store, "nextDateConversionOffer", System.DateTime.MinValue);
			slot.store.numbersOfTimesShowed = StarWarsUtils.TryGetValue (store, "numbersOfTimesShowed", 0);

			if (store.ContainsKey ("purchases")) {
				this.DeserializePurchases (store ["purchases"] as Dictionary<string, object>);
			}
		}

		private void DeserializePurchases(Dictionary<string, object> purchases)
		{
			// The counters are rebuilt from scratch. The (int) unboxing cast throws
			// InvalidCastException for any value that is not a boxed int.
			this.slot.store.purchases = new Dictionary<string, int> ();
			foreach (KeyValuePair<string, object> keyValue in purchases) {
				this.slot.store.purchases.Add(keyValue.Key, (int)keyValue.Value);
			}
		}

		private List<ShownPromotionInfo> DeserializeShowedPromotionsInfo(Dictionary<string, object>[] showedPromotions)
		{
			if (showedPromotions == null)
				return new List<ShownPromotionInfo>(); // returns empty list

			List<ShownPromotionInfo> showedPromotionsInfo = new List<ShownPromotionInfo>();
			foreach (Dictionary<string, object> promotionItem in showedPromotions) {
				// A missing uid becomes an empty string, and a missing timestamp becomes the
				// current unbiased time.
				ShownPromotionInfo slot = new ShownPromotionInfo (
					StarWarsUtils.TryGetValue (promotionItem, "uid", string.Empty),
					StarWarsUtils.TryGetValue (promotionItem, "lastTimeShowed", UnbiasedTime.Instance.Now())
				);
				showedPromotionsInfo.Add (slot);
			}
			return showedPromotionsInfo;
		}

		private List<string> DeserializeStringList(string[] stringArray)
		{
			if (stringArray == null)
				return new List<string>();

			// Copies the array into a new list, so later Adds do not touch the parsed JSON.
			return new List<string>(stringArray);
		}

		public bool IsPayerUser {
			get {
				return slot.store.isPayerUser;
			}
		}

		public float TotalAmountSpent {
			get {
				return slot.store.totalAmountSpent;
			}
		}

		public void AddProductPurchased(string productID, int quantity, float price)
		{
			// Add product purcharsed to product counter
			if (slot.store.purchases.ContainsKey(productID))
				slot.store.purchases[productID] += quantity;
			else
				slot.store.purchases.Add(productID, quantity);

			// Add total amount
			slot.store.totalAmountSpent += (quantity * price);

			// Update if is a payer user
			if (!slot.store.isPayerUser)
				slot.store.isPayerUser = true;

			Debug.Log("Product pucharsed: " + productID + ", total ammount spent " + slot.store.totalAmountSpent, UnityEngine.Color.green);
		}

		public void SaveProductIdActive(string productId)
		{
			// Each product ID is stored at most once.
			if (!slot.store.productIdsActives.Contains(productId))
				slot.store.productIdsActives.Add(productId);
		}

		public bool IsProductIdActive(string productId)
		{
			if (slot.store.productIdsActives == null)
				return false;

			for (int i = 0; i < slot.store.productIdsActives.Count; i++) {
				if (slot.store.productIdsActives[i] == productId)
					return true;
			}

			return false;
		}

		public void SaveBundleIdPurchased(string productId)
		{
			if (!slot.store.bundlesProductIdsPurchased.Contains(productId))
				slot.store.bundlesProductIdsPurchased.Add(productId);
		}

		public bool IsBundleIdPurchased(string productId)
		{
			if (slot.store.bundlesProductIdsPurchased == null)
				return false;

			for (int i = 0; i < slot.store.bundlesProductIdsPurchased.Count; i++) {
				if (slot.store.bundlesProductIdsPurchased[i] == productId)
					return true;
			}

			return false;
		}

		public ShownPromotionInfo GetPromotionShownInfo(string productId)
		{
			if (slot.store.showedPromotionsInfo == null)
				return null;

			for (int i = 0; i < slot.store.showedPromotionsInfo.Count; i++) {
				if (slot.store.showedPromotionsInfo[i].uid == productId)
					return slot.store.showedPromotionsInfo[i];
			}

			return null;
		}

		public void SavePromotionAsShown(string uid)
		{
			// j caches the count so an append below cannot extend the scan; a known uid only gets
			// a new timestamp.
			for (int i = 0, j = slot.store.showedPromotionsInfo.Count; i< j; i++)
			{
				if (slot.store.showedPromotionsInfo[i].uid == uid) {
					slot.store.showedPromotionsInfo[i].lastTimeShowed = UnbiasedTime.Instance.Now();
					return;
				}
			}

			slot.store.showedPromotionsInfo.Add(new ShownPromotionInfo(uid, UnbiasedTime.Instance.Now()));
		}

		public System.DateTime NextDateConversionOffer {
			get {
				return slot.store.nextDateConversionOffer;
			}
			set {
				slot.store.nextDateConversionOffer = value;
			}
		}

		public int NumbersOfTimesShowed {
			get {
				return slot.store.numbersOfTimesShowed;
			}
			set {
				slot.store.numbersOfTimesShowed = value;
			}
		}
	}
}
