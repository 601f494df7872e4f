/*
 * Component that passes item requests to the save data on DordaTo.Instance.memoryCard and reads
 * definitions from DordaTo.Instance.configuration. Power-ups whose configured type is DROIDPOWERUP
 * all map to the single save name DroidPowerUpName, so they share one saved entry. The in-game
 * power-up methods throw through Error when no saved entry exists. Infinite mode is a HashSet that
 * Awake ties to SceneManager.sceneLoaded and OnDestroy unties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.AppManager;
using Core.Json;

namespace ObnoNex.ItemSystem
{
    /// <summary>
    /// Front end over the save data (memoryCard) and configuration on DordaTo. Power-up names
    /// pass through GetPowerUpSaveGameName before any save access. Infinite mode lives only in
    /// memory and is cleared on every scene load.
    /// </summary>
    public class ItemController : MonoBehaviour
    {
        #region typedefs
        public enum BasicItemsEnum
        {
            Gems = 0,
            Lives = 1,
            DroidPowerUp = 2,
        }

        #endregion

        /// <summary>
        /// Always throws, so the guard clauses that call it end the calling method before any save
        /// access.
        /// </summary>
        void Error( string sender )
        {
            throw new System.ArgumentException("ItemController error: " + sender);
        }

        #region energy_and_lifeslogic

        #endregion

        #region powerUpslogic
        #region save_game_management
        /// <summary>
        /// Because of the name mapping, asking about any droid-type power-up checks the same shared
        /// entry.
        /// </summary>
        public bool ExistsPowerUp( string name )
        {
            string realName = GetPowerUpSaveGameName( name );
            return AppManager.DordaTo.Instance.memoryCard.items.powerUps.ExistsPowerUp(realName);
        }

        /// <summary>
        /// The quantity is applied only when AddPowerUp returns true; on false nothing is
        /// incremented and false is passed back.
        /// </summary>
        public bool NewPowerUp( string name, int quantity )
        {
            string realName = GetPowerUpSaveGameName( name );
            bool result = AppManager.DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp( realName );

            if( result )
                AppManager.DordaTo.Instance.memoryCard.items.powerUps.IncrementPowerUp( realName, quantity );

            return result;
        }

        public bool AddPowerUp( string name )
        {
            string realName = GetPowerUpSaveGameName( name );
            return AppManager.DordaTo.Instance.memoryCard.items.powerUps.AddPowerUp( realName );
        }

        /// <summary>
        /// Quantity is forwarded unchecked, with no existence test, so any limits are whatever the
        /// save data's own method enforces.
        /// </summary>
        public void IncrementPowerUp( string name, int quantity )
        {
            string realName = GetPowerUpSaveGameName( name );
            AppManager.DordaTo.Instance.memoryCard.items.powerUps.IncrementPowerUp( realName, quantity );
        }

        public void DecrementPowerUp( string name, int quantity )
        {
            string realName = GetPowerUpSaveGameName( name );
            AppManager.DordaTo.Instance.memoryCard.items.powerUps.DecrementPowerUp( realName, quantity );
        }
        #endregion
        #region management_powerup_ingame

        /// <summary>
        /// Example: with a saved quantity of 0, this returns true only if the key was put into
        /// infinite mode. The infinite check uses the key as passed, not the mapped save name.
        /// </summary>
        public bool CanUsePowerUp(string key)
        {
            if( !ExistsPowerUp( key ) )  Error( key + "doesn't exist" );
            return ( GetPowerUp(key).quantity > 0  || IsInInfiniteMode(key) );
        }

        /// <summary>
        /// Reads only the saved count and ignores infinite mode, so it can return 0 while
        /// CanUsePowerUp returns true.
        /// </summary>
        public int GetPowerUpUsesLeft(string key)
        {
            if( !ExistsPowerUp( key ) )  Error( key + "doesn't exist" );
            return GetPowerUp(key).quantity;
        }

        public void IncrementUsesOfPowerUp(string key, int quantity)
        {
            if( !ExistsPowerUp( key ) )  Error( key + "doesn't exist" );
            IncrementPowerUp(key, quantity);
        }

        /// <summary>
        /// Always subtracts exactly 1 and does not consult infinite mode.
        /// </summary>
        public void ReduceUsesOfPowerUp(string key)
        {
            if( !ExistsPowerUp( key ) )  Error( key + "doesn't exist" );
            DecrementPowerUp(key, 1);
        }

        #region infinite_mode
        /// <summary>
        /// A missing entry is created and saved first, so later CanUsePowerUp calls pass their
        /// existence check instead of throwing. Adding a key that is already in the set leaves it
        /// unchanged.
        /// </summary>
        public void ActivatePowerUpInfiniteMode(string key)
        {
            if( !ExistsPowerUp( key ) )
            {
                AddPowerUp(key);
                AppManager.DordaTo.Instance.SaveGame(false, null);
            }
            powerUpKeysInfiniteMode.Add( key );
        }

        public void DeactivatePowerUpInfiniteMode(string key)
        {
            // Removing a key that is not in infinite mode does nothing.
            if(powerUpKeysInfiniteMode.Contains(key)) powerUpKeysInfiniteMode.Remove(key);
        }

        public bool IsInInfiniteMode(string key)
        {
            // Matches the raw key, so two droid-type names are tracked separately here even though
            // they share one save entry.
            return powerUpKeysInfiniteMode.Contains(key);
        }
        #endregion

        #endregion
        #region index_powerup_management

        /// <summary>
        /// Creates the entry when missing and then overwrites its quantity, so unlike the guarded
        /// methods above it never throws for an unknown key.
        /// </summary>
        public void SetPowerUp(string key, int quantity)
        {
            if( !ExistsPowerUp( key ) )
                AddPowerUp(key);

            string realName = GetPowerUpSaveGameName(key);
            AppManager.DordaTo.Instance.memoryCard.items.powerUps.SetPowerUp(realName, quantity);
        }

        /// <summary>
        /// Returns whatever the save data gives for the mapped name; the public callers check
        /// existence before calling it.
        /// </summary>
        PowerUp GetPowerUp(string name)
        {
            string realName = GetPowerUpSaveGameName(name);
            return AppManager.DordaTo.Instance.memoryCard.items.powerUps.GetPowerUp(realName);
        }


        /// <summary>
        /// Names come from configuration in list order, not from save data, so they include
        /// power-ups the player has never owned.
        /// </summary>
        public string[] GetAllPowerUpsNames()
        {
            List<string> names = new List<string>();

            for(int i = 0; i < AppManager.DordaTo.Instance.configuration.items.PowerUps.Count; i++)
            {
                names.Add(AppManager.DordaTo.Instance.configuration.items.PowerUps[i].name);
            }

            return names.ToArray();
        }

        #endregion
        /// <summary>
        /// Only an exact, first-found match whose type is DROIDPOWERUP is renamed. Example: a
        /// configured entry A of that type returns DroidPowerUpName, while a null list, an unknown
        /// name or any other type returns the name unchanged.
        /// </summary>
        public string GetPowerUpSaveGameName(string name)
        {
            List<BasicItemDataJson> powerUpList = AppManager.DordaTo.Instance.configuration.items.PowerUps;
            if(powerUpList == null)
                return name;

            BasicItemDataJson powerUp = null;

            for(int i = 0; i < powerUpList.Count; i++)
            {
                if(powerUpList[i].name == name)
                {   
                    powerUp = powerUpList[i];
                    break;
                }
            }

            if(powerUp == null)
                return name;    

             if(powerUp.itemType == BasicItemType.DROIDPOWERUP)
                return AppManager.DordaTo.Instance.configuration.items.DroidPowerUpName;

            return name;
        }

        #endregion

        #region consumibles_management
        /// <summary>
        /// Consumables bypass the power-up name mapping and existence checks and go straight to the
        /// save data.
        /// </summary>
        public void AddConsumible(string key, int value)
        {
            AppManager.DordaTo.Instance.memoryCard.items.AddConsumible(key, value);
        }

        public void RemoveConsumible(string key, int value)
        {
            AppManager.DordaTo.Instance.memoryCard.items.RemoveConsumible(key, value);
        }

        public int GetConsumibleQuantiy(string key)
        {
            return AppManager.DordaTo.Instance.memoryCard.items.GetConsumibleQuantity(key);
        }
        #endregion
        #region keys_management

        /// <summary>
        /// Returns the save data's key count for one chapter.
        /// </summary>
        public int GetKeys(string chapter)
        {
            return AppManager.DordaTo.Instance.memoryCard.items.GetKey(chapter);
        }

        /// <summary>
        /// Reads the current count and writes it back plus one. Example: a chapter holding 2 keys
        /// is stored as 3.
        /// </summary>
        public void AddKey(string chapter)
        {
            int value = GetKeys(chapter);
            AppManager.DordaTo.Instance.memoryCard.items.AddKey(chapter, value+1);
        }

        /// <summary>
        /// Sets the chapter's count to 0 through the same AddKey call that AddKey uses to store the
        /// new total.
        /// </summary>
        public void ClearKeys(string chapter)
        {
            int value = GetKeys(chapter);
            AppManager.DordaTo.Instance.memoryCard.items.AddKey(chapter, 0);
        }

        #endregion

        #region Chest_Management
        /// <summary>
        /// Holds raw keys, is never written to the save, and is emptied by HandleSceneLoaded on
        /// each scene load.
        /// </summary>
        private HashSet<string> powerUpKeysInfiniteMode = new HashSet<string>();

        void Awake()
        {
            // Subscribing to the static sceneLoaded event is what ties the clearing of infinite
            // mode to scene loads.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        void OnDestroy() 
        {
            // Unsubscribing stops the static event from calling into a destroyed component.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;
        }

        public void InitComponent()
        {
        
        }
        private void HandleSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // It is always called before scripts are initialize.
            // Maybe there's a better way to be aware of the change.
            // I need to clear the infinite mode when the level starts
            powerUpKeysInfiniteMode.Clear();
        }
        #endregion

        #region Box_Management
        /// <summary>
        /// Linear search of configured boxes by exact name. The first match is returned, and null
        /// when none matches.
        /// </summary>
        public BoxesJson GetBox(string name)
        {
            int boxesCount = AppManager.DordaTo.Instance.configuration.items.Boxes.Count;

            for (int i = 0; i < boxesCount; i++)
            {
                if (AppManager.DordaTo.Instance.configuration.items.Boxes[i].name == name)
                    return AppManager.DordaTo.Instance.configuration.items.Boxes[i];
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when no reward entry has this name, so a missing item and a zero-valued one
        /// look the same.
        /// </summary>
        public int GetHardCoinsValueForAnItem(string name)
        {
            int itemsCount = AppManager.DordaTo.Instance.configuration.items.ItemRewards.Count;

            for (int i = 0; i < itemsCount; i++)
            {
                if (AppManager.DordaTo.Instance.configuration.items.ItemRewards[i].name == name)
                    return AppManager.DordaTo.Instance.configuration.items.ItemRewards[i].valueInHardCoins;
            }

            return 0;
        }
        #endregion
    }
}
