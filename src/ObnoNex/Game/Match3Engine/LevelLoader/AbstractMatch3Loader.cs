using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.LevelLoader
{
	/// <summary>
	/// Builds the level of the game scene: its boards (under Match3Manager's board container), goals,
	/// move limits and scenery. The game runs LoadLevel as a coroutine before the board starts.
	/// </summary>
	public abstract class AbstractMatch3Loader : MonoBehaviour
	{
		/// <summary>
		/// Whether the loaded board is centred in the game view; horizontal in-out levels keep the
		/// layout's own position.
		/// </summary>
		public bool centerToPosition = true;

		public abstract IEnumerator LoadLevel();
	}
}
