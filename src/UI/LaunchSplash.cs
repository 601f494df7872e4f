using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace UI
{
	/// <summary>
	/// Shows each sprite in textures in turn with in, idle and out animations, loading the next
	/// scene in the background, then destroys itself.
	/// </summary>
	public class LaunchSplash : MonoBehaviour 
	{
		#region Public fields
		public Sprite[] textures;	//<textures to animate between each texture animation is Zoom-in wait time - Zoom-out
		public bool tapToSkip;		// bool if the player can skip the splash sceen by tapping on the screen

		public Image splashImage;
		public string nextSceneName;

		public float idleTime = 1f;
		#endregion

		#region Private or protected fields
		private bool startLoadNextScene = false;
		private Animator myAnimator;

		private AsyncOperation async;
		#endregion

		#region Unity methods
		private void Awake()
		{
			myAnimator = gameObject.GetComponent<Animator>();
			// Kept across the scene change so the last splash can finish animating over the newly
			// loaded scene.
			DontDestroyOnLoad(gameObject);
		}

		private void Start()
		{
			StartCoroutine(LoadGame(LevelToLoad()));
			// Throws when textures is empty, so at least one sprite must be assigned.
			splashImage.sprite = textures[0];
		}
		#endregion

		private void AnimationInEnded()
		{
			StartCoroutine(AnimationIdle());
		}

		private void AnimationOutStart()
		{
			// Only the last splash waits for loading; it lets the scene activate and holds the out
			// animation until the load reaches 0.9.
			if (textures.Length == 1) 
			{
				startLoadNextScene = true;
				// With activation held back, progress stops at 0.9, so that value means the scene
				// is loaded and waiting to activate.
				if (async.progress >= 0.9f) 
				{
					myAnimator.SetTrigger ("out");
				} 
				else 
				{
					// Polls every 0.05 seconds until the load is ready; re-invoking also keeps
					// AnimationIdle's wait loop running.
					Invoke("AnimationOutStart", 0.05f);
				}

			} 
			else 
			{
				myAnimator.SetTrigger("out");
			}
		}
		
		/// <summary>
		/// Drops the sprite just shown by shifting the rest left; with 3 sprites, it runs twice
		/// before the last one triggers loading.
		/// </summary>
		private void AnimationOutEnded()
		{
			//one texture ended so we remove it leaving only those that needs to be animated
			for(int i = 1; i<textures.Length; i++)
			{
				textures[i-1] = textures[i];
			}
			System.Array.Resize(ref textures, textures.Length-1);

			if (textures.Length > 0) 
			{
				splashImage.sprite = textures[0];
				myAnimator.SetTrigger ("in");
			} 
			else 
			{
				Destroy(gameObject);//and we destroy the splash//since at the start of the animation it was not destroyed
			}
		}
		
		/// <summary>
		/// whiles the splash is in idle state this method is runing waiting for the user to touch or the time for the splash to end
		/// </summary>
		/// <returns>The idle.</returns>
		private IEnumerator AnimationIdle()
		{
			// The last splash waits only 0.2 seconds because it then waits on loading as well.
			Invoke ("AnimationOutStart", textures.Length == 1 ? 0.2f : idleTime);
			while (IsInvoking("AnimationOutStart"))
			{
				yield return null;
				
				//if the player can skip the splash this is canceling the AnimationOutStart invokation
				if (tapToSkip) 
				{
					if (Input.GetMouseButtonDown(0)) 
					{
						CancelInvoke("AnimationOutStart");
						AnimationOutStart();
					}
				}
			}
		}
		
		/// <summary>
		/// Loads the game if is configured to load
		/// </summary>
		private IEnumerator LoadGame(string levelName)
		{
			async = SceneManager.LoadSceneAsync (levelName);
			// Activation waits until the last splash starts its out animation, which sets
			// startLoadNextScene.
			async.allowSceneActivation = false;

			while (!startLoadNextScene) 
			{
				yield return null;
			}

			async.allowSceneActivation = true;
			yield return async;
		}

		private string LevelToLoad()
		{
			return nextSceneName;
		}
	}
}
