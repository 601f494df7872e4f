/*
 * Inspector-editable table mapping special tile types to the audio event names played when a tile
 * is created, activated, destroyed, matched or falling, with a separate set for free-fall tiles.
 */
using System;
using Fabric;
using UnityEngine;

public class AutoAssignAudioEvents : MonoBehaviour
{
	[Serializable]
	public class BasicTileAudioHack
	{
		[TileTypeAttribute]
		public int tileType;

		public string created;
		public string activated;
		public string destroyed;
		public string matched;
		public string falling;

		public string freeFallCreated;
		public string freeFallActivated;
		public string freeFallDestroyed;
		public string freeFallMatched;
		public string freeFallFalling;
	}

	public BasicTileAudioHack[] specialTilesAudioEvents;
}
