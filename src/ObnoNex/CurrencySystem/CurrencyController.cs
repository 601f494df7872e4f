/*
 * Wraps the saved currency store reached through AppManager.DordaTo.Instance.memoryCard, exposing
 * hard and soft coin balances and the operations that change them. Each change rejects
 * non-positive amounts, writes the new value, saves the game, then raises the static event for
 * that coin type, so listeners read a balance that is already saved. Decrements also refuse
 * amounts larger than the current balance, so they never take a balance below zero. A per-instance
 * event is raised when the component is destroyed.
 */
using System;
using UnityEngine;
using ObnoNex.Utils;

namespace ObnoNex.CurrencySystem
{
	public class CurrencyController : MonoBehaviour
	{
		public static event Action OnHardCoinsValueChanged;
		public static event Action OnSoftCoinsValueChanged;

		public event Action OnCurrencyControllerDestroy;

		public void InitComponent()
		{
		}

		private void OnDestroy()
		{
			if(OnCurrencyControllerDestroy != null)
			{
				OnCurrencyControllerDestroy();
			}
		}

		//-------------------------------------------------
		// HARD COINS
		//-------------------------------------------------
		public int HardCoins
		{
			get 
			{	
				return AppManager.DordaTo.Instance.memoryCard.currency.GetHardCoins();
			}
		}	

		public bool SetHardCoins(int value)
		{
			// Zero is rejected as well, so a balance cannot be set to 0 here; only
			// DecrementHardCoins can reach 0.
			if(value <= 0)
			{
				return false;
			}
			AppManager.DordaTo.Instance.memoryCard.currency.SetHardCoins(value);
			AppManager.DordaTo.Instance.SaveGame(false, null);
			if(OnHardCoinsValueChanged != null)
			{
				OnHardCoinsValueChanged();
			}
            return true;
		}

		public bool IncrementHardCoins(int value)
		{
			if(value <= 0)
			{
				return false;
			}
			AppManager.DordaTo.Instance.memoryCard.currency.AddHardCoins(value);
			AppManager.DordaTo.Instance.SaveGame(false, null);
			if(OnHardCoinsValueChanged != null)
			{
				OnHardCoinsValueChanged();
			}
			return true;
		}

		public bool DecrementHardCoins(int value)
		{
			// With 10 coins, a value of 10 passes and leaves 0, while 11 returns false and nothing
			// is saved or raised.
			if (value > HardCoins || value <= 0)
 			{
 				return false;
 			}
 			AppManager.DordaTo.Instance.memoryCard.currency.AddHardCoins(-value);
			AppManager.DordaTo.Instance.SaveGame(false, null);

			if(OnHardCoinsValueChanged != null)
			{
				OnHardCoinsValueChanged();
			}
			return true;
		}

		public int SoftCoins
		{
			get
			{	
				return AppManager.DordaTo.Instance.memoryCard.currency.GetSoftCoins();
			
			}
		}	
		//-------------------------------------------------
		// SOFT COINS
		//-------------------------------------------------
		public bool IncrementSoftCoins(int value)
		{
			if(value <= 0)
			{
				return false;
			}
			AppManager.DordaTo.Instance.memoryCard.currency.AddSoftCoins(value);
			AppManager.DordaTo.Instance.SaveGame(false, null);
			if(OnSoftCoinsValueChanged != null)
			{
				OnSoftCoinsValueChanged();
			}
			return true;	
		}

		public bool SetSoftCoins(int value)
		{
			if(value <= 0)
			{
				return false;
			}
			AppManager.DordaTo.Instance.memoryCard.currency.SetSoftCoins(value);
			AppManager.DordaTo.Instance.SaveGame(false, null);
			if(OnSoftCoinsValueChanged != null)
			{
				OnSoftCoinsValueChanged();
			}
			return true;	
		}

		public bool DecrementSoftCoins(int value)
		{
			// Same balance check as the hard-coin decrement.
			if(value > SoftCoins || value <= 0)
			{
				return false;
			}
			AppManager.DordaTo.Instance.memoryCard.currency.AddSoftCoins(-value);
			AppManager.DordaTo.Instance.SaveGame(false, null);
			if(OnSoftCoinsValueChanged != null)
			{
				OnSoftCoinsValueChanged();
			}
			return true;	
		}

		public string DoubleRewardTimeToString()
		{
			// Formats the remaining double-reward time reported by the ads manager as text.
			return ObnoNex.Utils.StarWarsUtils.Instance.GetStringFromTime(Ads.AdsManager.GetTimeToEndDoubleReward());
		}
	}
}
