/*
 * Settings wraps one SettingsDataJson and exposes its values, mostly passing fields straight
 * through as properties or getters. Every member reads through the wrapped object without a null
 * check, so the constructor must be given non-null data. The methods that do real work are the key
 * lookups in the atlas arrays, the threshold pick for item icons, and the hard-coin cost by time.
 * That cost uses a gate list, which can be rebuilt from JSON text by
 * DeserializeCostHardCoinsPerTime and stored through the CostHardCoinsPerTime setter. That setter
 * is the only member that changes the wrapped data.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using Core.Json.Areas;
using ObnoNex.Utils;

namespace Core.Json.Areas {
    /// <summary>
    /// Settings configuration class for the generation of missions
    /// </summary>
    public class Settings {
        private SettingsDataJson settings;

        public Settings( SettingsDataJson settingsData ) {
            settings = settingsData;
        }

        public Match3Settings Match3 { get { return settings.match3Settings; } }

        public int MaxLives { get { return settings.MaxLives; } }

        public int RegenerationTimeInSeconds { get { return settings.RegenerationTimeInSeconds; } }

        public int CostOfLifeRefill { get { return settings.CostOfLifeRefill; } }

        /// <summary>
        /// Picks the entry with a matching name whose quantity is the smallest one still at or
        /// above the requested quantity, and returns that entry's key. Example: "coin" entries at
        /// 10, 50 and 100 with a quantity of 30 give the key of the 50 entry. A quantity of 200
        /// matches nothing, so the input key itself comes back. Only thresholds below 9999 can ever
        /// be chosen.
        /// </summary>
        public string GetIconFromKeyAndQuantity( string key, int quantity ) {
            int min = 9999;
            int position = -1;
            for( int i = 0; i < settings.ItemsQuanitityToImageSettings.Length; i++ ) {
                if( settings.ItemsQuanitityToImageSettings[ i ].name == key && 
                    quantity <= settings.ItemsQuanitityToImageSettings[ i ].quantity &&
                    min > settings.ItemsQuanitityToImageSettings[ i ].quantity ) {
                        min = settings.ItemsQuanitityToImageSettings[ i ].quantity;
                        position = i;
                }
            }

            // The value -1 means no entry qualified.
            if( position != -1 )
                return settings.ItemsQuanitityToImageSettings[ position ].key;
            else
                return key;
        }
    
        /// <summary>
        /// Linear scan in which the first entry with an equal name wins. The empty string marks a
        /// missing key, so callers must test for it rather than for null.
        /// </summary>
        public string GetSpriteNameFromKey(string key) {
            for( int i = 0; i < settings.atlasImageSettings.Length; i++ ) {
                if( settings.atlasImageSettings[ i ].name == key )
                    return settings.atlasImageSettings[ i ].spriteName;
            }

            return string.Empty; 
        }

        /// <summary>
        /// Same first-match scan as GetSpriteNameFromKey, keyed on the tile number.
        /// </summary>
        public string GetSpriteNameFromTile(int key) {
            for( int i = 0; i < settings.atlasTileSettings.Length; i++ ) {
                if( settings.atlasTileSettings[ i ].tile == key )
                    return settings.atlasTileSettings[ i ].spriteName;
            }

            return string.Empty; 
        }

        /// <summary>
        /// Same first-match scan, keyed on the color number.
        /// </summary>
        public string GetSpriteNameFromColor(int key) {
            for( int i = 0; i < settings.atlasColorSettings.Length; i++ ) {
                if( settings.atlasColorSettings[ i ].color == key )
                    return settings.atlasColorSettings[ i ].spriteName;
            }

            return string.Empty; 
        }

        public int OldSavedGameDefaultSoftCoins { get { return settings.oldSavedGameDefaultSoftCoins; } }

        public TipsSettings Tips { get { return settings.tipSettings; } }

        public RateSettings Rate { get { return settings.rateSettings; } }

        public LocalNotificationSettings LocalNotifications { get { return settings.localNotificationSettings; } }

        public ComingSoonSettings ComingSoon { get { return settings.comingSoonSettings; } }

		public bool ShowShareDroids(string chapterName) {
			if( settings.shareDroidsSettings == null || settings.shareDroidsSettings.chapterNamesToShow == null ) {
				return false;
			}
			// Matching is exact and case-sensitive, and a missing settings block reads as false.
			return settings.shareDroidsSettings.chapterNamesToShow.Contains( chapterName );
		}

		public bool AutoOpenMissionPopups {
			get{ return settings.autoOpenMissionsPopup; }
		}

		public string MasterDifficultyPopupChapter {
			get{ return settings.masterDifficultyPopupChapter; }
		}

		public List<TimeCostGateJson> CostHardCoinsPerTime{
			get {return settings.costHardCoinsPerTime; }
			// Replaces the gate list that GetCostPerMinute reads.
			set {settings.costHardCoinsPerTime = value; }
		}
		/// <summary>
		/// Two cases. If any gate's time covers the requested minutes, the lowest cost among those
		/// gates is returned. Otherwise the cost of the longest gate is used, plus a per-block
		/// surcharge for the minutes past it. Example with gates (30 min, 10) and (60 min, 20): a
		/// request of 45 returns 20. A request of 150 with 60-minute blocks at 5 each gives 90
		/// extra minutes, 90/60 = 1 block, so 20 + 5 = 25.
		/// </summary>
		public int GetCostPerMinute(int minutes){

			int gates = settings.costHardCoinsPerTime.Count;
			// This is the min cost of the gates that cover the requested minutes.
			int min_gate_time = 99999; 

			// This is the max gate time and cost in configuration
			int max_cost_gate = 0; int max_costToPer = 0;
			for (int i = 0; i < gates; i++) {
				// The strict comparison means that when two gates share the longest time, the cost
				// of the earlier one is kept.
				if (max_cost_gate < settings.costHardCoinsPerTime [i].time) {
					max_cost_gate = settings.costHardCoinsPerTime [i].time;
					max_costToPer = settings.costHardCoinsPerTime [i].cost;
				}

				// Despite its name, min_gate_time holds a cost, not a time.
				if (minutes <= settings.costHardCoinsPerTime [i].time && min_gate_time >= settings.costHardCoinsPerTime [i].cost) {
					min_gate_time = settings.costHardCoinsPerTime [i].cost;
				}
			}

			//Cost if it's the gate time - requested minutes = 0
			if (min_gate_time != 99999){
				return  min_gate_time;
			}

			//Requested max_cost_gate - minutes
			int rmm = minutes - max_cost_gate;
			//Up to 60 minxutes = 0, 60-120 = 1 * costPerBlock
			int cost_block = (rmm / settings.blockOfMinutesAfterLimit) * settings.costPerBlock;

			return max_costToPer + cost_block;

		}

		/// <summary>
		/// Returns an empty list when the key is absent or its value is not an array of objects.
		/// The result is not stored here, so callers must pass it to the CostHardCoinsPerTime
		/// setter for GetCostPerMinute to use it.
		/// </summary>
		public List<TimeCostGateJson> DeserializeCostHardCoinsPerTime( string data ) {

			//Object with data of JSON
			List<TimeCostGateJson> converted_data = new List<TimeCostGateJson>();

			//Data already readed
			Dictionary<string, object> json = JsonReader.Deserialize<Dictionary<string,object>>( data );

			//Get list of gates
			if(json.ContainsKey("costHardCoinsPerTime")){

				Debug.Log (json.GetType ().ToString ());

				if (json["costHardCoinsPerTime"].GetType() == typeof(Dictionary<string,object>[] )) {

					foreach (Dictionary<string, object> json_costPerTime_gate in json["costHardCoinsPerTime"] as Dictionary<string,object>[] ) {

						TimeCostGateJson time_cost_gate = new TimeCostGateJson();

						time_cost_gate.cost = RenneZoUtils.TryGetValue<int>( json_costPerTime_gate, "cost", 40);
						time_cost_gate.time = RenneZoUtils.TryGetValue<int>( json_costPerTime_gate, "time", 60);

						converted_data.Add (time_cost_gate);
					}
				}
			}

			return converted_data;

		}

		public bool IsEnableTimeCheating(){
			return settings.enableTimeCheating;
		}

        public bool DynamicDifficultyEnabled { get { return settings.dynamicDifficultyEnabled; } }
		public DynamicDifficultyConfigurationByTimeSpan DynamicDifficultyTimeSpanGlobalConfiguration { get { return settings.globalTimeSpanConfiguration; } }
		public DynamicDifficultyConfiguration DynamicDifficultyRetriesGlobalConfiguration { get { return settings.globalRetriesConfiguration; } }

        /// <summary>
        /// When useTestsAdsIds is set, the test id is returned instead of the live id.
        /// </summary>
        public string RewardsBoostVideoAdId () {
			if (settings.useTestsAdsIds) {
				return settings.testRewardsBoostVideoAdIdAndroid;
			} else{
				return settings.rewardsBoostVideoAdIdAndroid;
			}
        }

        public bool IsRewardBoostVideoAdEnabled () {
            return settings.enableVideoAds;
        }

        public int GetMinLevelIndex () {
            return settings.minProgressionLevelIndex;
        }

        public string GetMinChapter () {
            return settings.minProgressionChapterIndex;
        }

        public float GetMaxPaymentForAdsDisplay () {
            return settings.maxPaymentForAdsDisplay;
        }

        public string GetItunesAppId () {
            return settings.itunesAppId;
        }


        public float GetRewardTimeInMinutes ()
        {
            return settings.rewardTimeInMinutes;
        }


        public float GetRewardMultiplier ()
        {
            return settings.rewardMultiplier;
        }


        public float GetInitialChance ()
        {
            return settings.initialChance;
        }

        public float GetBaseChance ()
        {
            return settings.baseChance;
        }

        public float GetChanceIncrement ()
        {
            return settings.chanceIncrement;
        }

        public float GetCoolDownTimeBetweenVideos ()
        {
            return settings.coolDownTimeBetweenVideos;
        }
    }
}
