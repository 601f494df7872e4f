/*
 * Three wrappers, Store, Tutorials and User, share one SWSlot_V_1_1 and each fills one section of
 * it from a parsed JSON dictionary, then reads and changes that section for the rest of the game.
 * Each constructor stores the slot first. When a dictionary is given, it copies the "store",
 * "tutorials" or "user" fragment into the slot's fields, replacing what was there. Later calls
 * change the slot's lists and values in place, so any other holder of the same slot sees the
 * changes. Lookups compare strings with ==, which is ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using SaveGame.Slots.V_1_1;
using ObnoNex.Utils;

namespace SaveGame.Areas.V_1_1
{
    /// <summary>
    /// Area that stores all the payments data.
    /// </summary>
    public class Store
    {
        //STORAGE VARIABLES
        private SWSlot_V_1_1 slot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Store"/> class.
        /// </summary>
        /// <param name="jsonDict">Json dictionary.</param>
        public Store(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict)
        {
            // The slot is stored before the null check, so an instance built without JSON still
            // works on whatever data the slot already holds.
            this.slot = slot;
            if (jsonDict == null)
                return;
            // A missing "store" key leaves the slot's store section untouched instead of clearing
            // it.
            if (jsonDict.ContainsKey("store"))
                Deserialize(jsonDict["store"] as Dictionary<string, object>);
        }

        /// <summary>
        /// Deserialize the specified json.
        /// </summary>
        /// <param name="store">Store json fragment.</param>
        void Deserialize(Dictionary<string, object> store)
        {
            if (store == null)
                return;
            // Each key is optional. If a value is not exactly a string[], the as cast yields null
            // and the field becomes an empty list, not null.
            if (store.ContainsKey("bundlesProductIdsPurchased"))
                slot.store.bundlesProductIdsPurchased = DeserializeStringList(store["bundlesProductIdsPurchased"] as string[]);
            if (store.ContainsKey("productIdsActives"))
                slot.store.productIdsActives = DeserializeStringList(store["productIdsActives"] as string[]);
            if (store.ContainsKey("showedPromotionsInfo"))
                slot.store.showedPromotionsInfo = DeserializeShowedPromotionsInfo(store["showedPromotionsInfo"] as Dictionary<string, object>[]);
        }

        /// <summary>
        /// Deserializes the showed promotions info.
        /// </summary>
        /// <returns>The showed promotions info.</returns>
        /// <param name="showedPromotions">Showed promotions.</param>
        List<ShownPromotionInfo> DeserializeShowedPromotionsInfo(Dictionary<string, object>[] showedPromotions)
        {
            // An empty list is returned for null, so later Add calls on showedPromotionsInfo have
            // a list to add to.
            if (showedPromotions == null)
                return new List<ShownPromotionInfo>();
            List<ShownPromotionInfo> infos = new List<ShownPromotionInfo>();
            foreach (Dictionary<string, object> show in showedPromotions)
            {
                // Empty string and the current unbiased time are passed as the fallback values. An
                // entry without "lastTimeShowed" therefore looks as if it was shown at load time.
                ShownPromotionInfo info = new ShownPromotionInfo(StarWarsUtils.TryGetValue<string>(show, "uid",string.Empty),
                                                                                     StarWarsUtils.TryGetValue<DateTime>(show, "lastTimeShowed",UnbiasedTime.Instance.Now()));
                infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// Copies the array into a new list, so later adds and removes do not touch the parsed JSON
        /// array.
        /// </summary>
        List<string> DeserializeStringList(string[] stringArray)
        {
            if (stringArray == null)
                return new List<string>();
            else
                return new List<string>(stringArray);
        }

        /// <summary>
        /// Adds the id only when it is absent, so repeated calls keep one copy. For example,
        /// calling this twice with "p1" leaves a single "p1".
        /// </summary>
        public void SaveProductIdActive(string productId)
        {
            if (!slot.store.productIdsActives.Contains(productId))
                slot.store.productIdsActives.Add(productId);
        }

        /// <summary>
        /// Linear scan that returns true on the first exact match. It returns false when the list
        /// is null or empty.
        /// </summary>
        public bool IsProductIdActive(string productId)
        {
            if (slot.store.productIdsActives == null)
                return false;
            for (int i = 0; i < slot.store.productIdsActives.Count; i++)
            {
                if (slot.store.productIdsActives[i] == productId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same add-if-absent rule as SaveProductIdActive, applied to purchased bundles.
        /// </summary>
        public void SaveBundleIdPurchased(string productId)
        {
            if (!slot.store.bundlesProductIdsPurchased.Contains(productId))
                slot.store.bundlesProductIdsPurchased.Add(productId);
        }

        public bool IsBundleIdPurchased(string productId)
        {
            if (slot.store.bundlesProductIdsPurchased == null)
                return false;
            for (int i = 0; i < slot.store.bundlesProductIdsPurchased.Count; i++)
            {
                if (slot.store.bundlesProductIdsPurchased[i] == productId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry whose uid equals productId, or null when nothing matches or the
        /// list is null.
        /// </summary>
        public ShownPromotionInfo GetPromotionShownInfo(string productId)
        {
            if (slot.store.showedPromotionsInfo == null)
                return null;
            for (int i = 0; i < slot.store.showedPromotionsInfo.Count; i++)
            {
                if (slot.store.showedPromotionsInfo[i].uid == productId)
                    return slot.store.showedPromotionsInfo[i];
            }
            return null;
        }

        /// <summary>
        /// Records a promotion only once. An existing entry keeps its original timestamp rather
        /// than being moved to now.
        /// </summary>
        public void SavePromotionAsShown(string uid)
        {
            if (!slot.store.showedPromotionsInfo.Any(p => p.uid == uid))
                slot.store.showedPromotionsInfo.Add(new ShownPromotionInfo(uid,UnbiasedTime.Instance.Now()));
        }
    }

    /// <summary>
    /// Class that stores all the tutorial flags.
    /// </summary>
    public class Tutorials
    {
        //STORAGE VARIABLES
        private SWSlot_V_1_1 slot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tutorials"/> class.
        /// </summary>
        /// <param name="jsonDict">Json dictionary.</param>
        public Tutorials(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict)
        {
            // Same order as Store: the slot is kept even when jsonDict is null.
            this.slot = slot;
            if (jsonDict == null)
                return;
            // Unlike Store, this reads "tutorials" with the indexer and no ContainsKey check, so
            // the key must be present.
            Deserialize(jsonDict["tutorials"] as Dictionary<string, object>);
        }

        /// <summary>
        /// Deserialize the specified json.
        /// </summary>
        /// <param name="tutorials">Json fragment.</param>
        void Deserialize(Dictionary<string, object> tutorials)
        {
            if (tutorials == null)
                return;
            // Both keys are read with the indexer and must exist. A value of any type other than
            // string[] becomes an empty list through the as cast.
            slot.tutorials.executedTutorialItems = DeserializeStringList(tutorials["executedTutorialItems"] as string[]);
            slot.tutorials.executedTutorialGroups = DeserializeStringList(tutorials["executedTutorialGroups"] as string[]);
        }

        List<string> DeserializeStringList(string[] stringArray)
        {
            if (stringArray == null)
                return new List<string>();
            else
                return new List<string>(stringArray);
        }

        /// <summary>
        /// Adds the item only if absent, so RemoveExecutedTutorialItem, which removes only the
        /// first occurrence, clears it in one call.
        /// </summary>
        public void SetExecutedTutorialItem(string itemId)
        {
            if (!slot.tutorials.executedTutorialItems.Contains(itemId))
                slot.tutorials.executedTutorialItems.Add(itemId);
        }

        /// <summary>
        /// List.Remove returns false when the id is absent. That result is ignored, so removing an
        /// unknown id does nothing.
        /// </summary>
        public void RemoveExecutedTutorialItem(string itemId)
        {
            slot.tutorials.executedTutorialItems.Remove(itemId);
        }

        /// <summary>
        /// Exact, case-sensitive match. It returns false when the list is null.
        /// </summary>
        public bool IsExecutedTutorialItem(string itemId)
        {
            if (slot.tutorials.executedTutorialItems == null)
                return false;
            for (int i = 0; i < slot.tutorials.executedTutorialItems.Count; i++)
            {
                if (slot.tutorials.executedTutorialItems[i] == itemId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same add-if-absent rule as SetExecutedTutorialItem, applied to groups.
        /// </summary>
        public void SetExecutedTutorialGroup(string groupId)
        {
            if (!slot.tutorials.executedTutorialGroups.Contains(groupId))
                slot.tutorials.executedTutorialGroups.Add(groupId);
        }

        /// <summary>
        /// Removes the first occurrence only. Absent ids are ignored.
        /// </summary>
        public void RemoveExecutedTutorialGroup(string groupId)
        {
            slot.tutorials.executedTutorialGroups.Remove(groupId);
        }

        /// <summary>
        /// Mirrors IsExecutedTutorialItem for the group list.
        /// </summary>
        public bool IsExecutedTutorialGroup(string groupId)
        {
            if (slot.tutorials.executedTutorialGroups == null)
                return false;
            for (int i = 0; i < slot.tutorials.executedTutorialGroups.Count; i++)
            {
                if (slot.tutorials.executedTutorialGroups[i] == groupId)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Class that stores all the user information
    /// </summary>
    public class User
    {
        //STORAGE VARIABLES
        private SWSlot_V_1_1 slot;

        /// <summary>
        /// Initializes a new instance of the <see cref="User"/> class.
        /// </summary>
        /// <param name="jsonDict">Json dictionary.</param>
        public User(SWSlot_V_1_1 slot, Dictionary<string, object> jsonDict)
        {
            // Reads "user" with the indexer, so the key must be present when jsonDict is given.
            this.slot = slot;
            if (jsonDict == null)
                return;
            Deserialize(jsonDict["user"] as Dictionary<string, object>);
        }

        void Deserialize(Dictionary<string, object> user)
        {
            // Each field falls back to a default when missing: isAdult false, age 1, currentMap
            // "Jakku", and both counters 0.
            slot.user.isAdult = StarWarsUtils.TryGetValue<bool>(user, "isAdult", false);
            slot.user.age = StarWarsUtils.TryGetValue<int>(user, "age", 1);
            slot.user.currentMap = StarWarsUtils.TryGetValue<string>(user, "currentMap", "Jakku");
            slot.user.timesBoot = StarWarsUtils.TryGetValue<int>(user, "timesBoot", 0);
            slot.user.totalWins = StarWarsUtils.TryGetValue<int>(user, "totalWins", 0);
        }

        public int GetAge()
        {
            return slot.user.age;
        }

        public bool IsAdult()
        {
            return slot.user.isAdult;
        }

        /// <summary>
        /// isAdult is derived from the age here, so the two stay consistent. For example,
        /// SetAge(17) gives false and SetAge(18) gives true. Deserialize, by contrast, reads them
        /// independently.
        /// </summary>
        public void SetAge(int newAge)
        {
            slot.user.age = newAge;
            slot.user.isAdult = newAge >= 18;
        }

        public void SetCurrentMap(string map)
        {
            slot.user.currentMap = map;
        }

        /// <summary>
        /// A null or empty map falls back to "Jakku", the same default that Deserialize uses.
        /// </summary>
        public string GetCurrentMap()
        {
            if (string.IsNullOrEmpty(slot.user.currentMap))
                return "Jakku";
            return slot.user.currentMap;
        }

        /// <summary>
        /// Increments the boot counter by one on each call. Nothing in this class resets it.
        /// </summary>
        public void AddBoot()
        {
            slot.user.timesBoot++;
        }

        public int GetBootTimes()
        {
            return slot.user.timesBoot;
        }

        /// <summary>
        /// Increments the win counter by one on each call. It is read back by GetTotalWins.
        /// </summary>
        public void AddWin()
        {
            slot.user.totalWins++;
        }

        public int GetTotalWins()
        {
            return slot.user.totalWins;
        }
    }
    
}
