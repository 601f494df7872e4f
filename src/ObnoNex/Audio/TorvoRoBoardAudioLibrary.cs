using UnityEngine;

namespace ObnoNex.Audio
{
	/// <summary>
	/// Holds all the logic for playing the audio events
	/// </summary>
	public class TorvoRoBoardAudioLibrary : Match3BoardAudioLibrary {
		

		public string[] droidCombosAudioEvents;
		private int droidAudioIndex = 0;

		public override void ReproduceComboClip (int combo)
		{
			base.ReproduceComboClip (combo);
			// Wraps to 0 before incrementing, so the index runs 1..Length; the droid's combo
			// events are not sent here.
			if(droidAudioIndex >= droidCombosAudioEvents.Length){
				droidAudioIndex = 0;
			}
			droidAudioIndex++;
		}

		void OnDestroy(){
			// Cancels coroutines started by the base library so none run after destruction.
			StopAllCoroutines();
		}
	}
}
