/*
 * In Awake, sets the user's current map to the chosen chapter name, skipping null or empty names.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

public class SetEventChapterAtInitialization : MonoBehaviour {
	[Chapter]
	public string chapterName;

	void Awake() {
		if ( !string.IsNullOrEmpty( chapterName ) ) {
			Singleton< DordaTo >.Instance.memoryCard.user.SetCurrentMap( chapterName );
		}
	}
}
