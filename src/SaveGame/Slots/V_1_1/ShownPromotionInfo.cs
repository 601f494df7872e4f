/*
 * Pairs a uid with a DateTime stamp. The only constructor takes both values.
 */
using System;
using UnityEngine;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class ShownPromotionInfo
	{
		public string uid;
		/// <summary>
		/// Set from the lastTimeShown argument.
		/// </summary>
		public DateTime lastTimeShowed;

		public ShownPromotionInfo(string uid, DateTime lastTimeShown)
		{
			this.uid = uid;
			this.lastTimeShowed = lastTimeShown;
		}
	}
}
