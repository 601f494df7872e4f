/*
 * Drives a droid's animator and audio events. EnterScreen and ExitScreen toggle the Enter
 * parameter, GoForward and GoBack toggle GoToTable, and the Play methods send named audio events
 * through the broadcaster. The isForward flag makes GoForward and GoBack act once each until the
 * other is called.
 */
using UnityEngine;
using ElmeNex;

namespace ObnoNex.DroidBay
{
	public class Droid : MonoBehaviour 
	{

		[Space(5)]
		[Header("References")]
		[SerializeField]
		protected Animator animator;

		[SerializeField]
		protected string[] droidBeepAudioEvents;

		public GameObject projectorPoint;
		public Transform droidTransform;
		public string enterAudioEvent;
		public string exitAudioEvent;

		/// <summary>
		/// Mirrors the GoToTable parameter as last set here and starts false.
		/// </summary>
		private bool isForward;

		private void Start()
		{
		}

		void OnDestroy()
		{
			StopAllCoroutines();
		}

		public void EnterScreen()
		{
			animator.SetBool("Enter", true);
		}

		public void ExitScreen()
		{
			animator.SetBool("Enter", false);			
		}

		public void PlayEnterSound()
		{
			// Empty event names are skipped, so a droid can have no enter sound.
			if(!string.IsNullOrEmpty(enterAudioEvent))
			{
				AudioEventsBroadcaster.SendAudioEvent(enterAudioEvent, MasterSoundManager.EventOption.PLAY, null);
			}
		}

		public void PlayExitSound()
		{
			if(!string.IsNullOrEmpty(exitAudioEvent))
			{
				AudioEventsBroadcaster.SendAudioEvent(exitAudioEvent, MasterSoundManager.EventOption.PLAY, null);
			}
		}

		public void PlayRandomBeep()
		{
			if(droidBeepAudioEvents != null && droidBeepAudioEvents.Length > 0)
			{
				// Random.Range with int arguments excludes the upper bound, so the index stays
				// inside the array.
				AudioEventsBroadcaster.SendAudioEvent(droidBeepAudioEvents[UnityEngine.Random.Range(0, droidBeepAudioEvents.Length)], MasterSoundManager.EventOption.PLAY, null);
			}
		}

		public void PlayBackBeep()
		{
			AudioEventsBroadcaster.SendAudioEvent("DroidBay_BB8_Droid_Back", MasterSoundManager.EventOption.PLAY, null);
		}
		
		public void OnOutAnimationEnded()
		{
		}

		public void GoForward()
		{
			if (isForward)
            {
                return;
            }
            animator.SetBool("GoToTable", true);
            isForward = true;
		}

		public void GoBack()
		{
			if (!isForward)
            {
                return;
            }
            animator.SetBool("GoToTable", false);
            isForward = false;
		}
	}
}
