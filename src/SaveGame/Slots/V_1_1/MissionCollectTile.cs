/*
 * Serializable tile-collection progress for one mission identifier.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SaveGame.Slots.V_1_1
{
	[System.Serializable]
	public class MissionCollectTile
	{
		public string missionId;
		public List<CollectTileSlot> previousTilesCollected;
		public List<CollectTileSlot> tilesCollected;

		/// <summary>
		/// Only tilesCollected is created, so missionId and previousTilesCollected stay null until
		/// assigned.
		/// </summary>
		public MissionCollectTile()
		{
			this.tilesCollected	= new List<CollectTileSlot>();
		}
	}
}
