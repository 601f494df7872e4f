/*
 * Resolves string sound event names to SoundEvent settings and plays them through SoundManager5.
 * Settings come from SoundEventList assets and are grouped into one pack per context, where the
 * context is the part of the event name before the first underscore. Init loads the
 * inspector-assigned lists synchronously. A lookup for a context that has no pack starts an
 * asynchronous load from the "soundfx" bundle and drops that request. CleanUnusedLists discards
 * packs whose life-span scenes are no longer loaded. Queued and end-of-frame playback use static
 * state that Awake resets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using UnityEngine.SceneManagement;
using ObnoNex.Utils;

namespace ObnoNex.Audio
{
	public class SoundManagerUnity : SoundManagerBase
	{
		/// <summary>
		/// Holds one context's events keyed by KeyName, together with the scenes whose presence
		/// keeps the pack loaded.
		/// </summary>
		[Serializable]
		public class SoundEventPack
		{
			public string context;
			public Dictionary<string, SoundEvent> soundEvents;
			public List<SoundEventList.SceneLifeSpan> lifeSpan;
			public SoundEventPack (string _context, Dictionary<string, SoundEvent> _soundEvents, List<SoundEventList.SceneLifeSpan> _lifeSpan)
			{
				context = _context;
				soundEvents = _soundEvents;
				CopyLifeSpan (_lifeSpan);
			}

			protected void CopyLifeSpan (List<SoundEventList.SceneLifeSpan> _lifeSpan)
			{
				lifeSpan = _lifeSpan;
			}

			/// <summary>
			/// Matches each loaded scene's name against the ToString of every lifeSpan entry, so a
			/// life span of [Menu] stays alive while a scene named "Menu" is loaded; an empty life
			/// span returns false and CleanUnusedLists removes the pack.
			/// </summary>
			public bool ShouldBeAlive ()
			{
				for (int i = 0; i <SceneManager.sceneCount; i++)
				{
					for (int j = 0; j < lifeSpan.Count; j++)
					{
						if (lifeSpan[j].ToString () == SceneManager.GetSceneAt (i).name)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		public List<SoundEventList> preLoadedsoundEventsLists;
		/// <summary>
		/// LoadSoundEventList appends without checking for an existing pack of the same context,
		/// and the lookup's Find returns the first match.
		/// </summary>
		[SerializeField] protected List<SoundEventPack> soundEventPacks;

		/// <summary>
		/// These are static, so they are shared by every instance; playQueues is recreated in
		/// Awake, and list holds a per-clip pending flag for PlayOnEndOfFrame.
		/// </summary>
		private static class StaticFieldList
		{
			public static List<PlayQueue> playQueues;
			public static Dictionary<AudioClip, bool> list = new Dictionary<AudioClip, bool>();
		}

		public SoundManagerUnity (MasterSoundManager owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Holds the contexts loaded at least once; PreLoadSoundEventLists passes membership as the
		/// reloading flag to LoadBundle.
		/// </summary>
		private List<string> reloadedContexts;
		protected List<string> ReloadedContexts
		{
			get
			{
				if (reloadedContexts == null)
					reloadedContexts = new List<string> ();
				return reloadedContexts;
			}

			set { reloadedContexts = value; }
		}

		/// <summary>
		/// When reloading, loads synchronously and runs the callback before any yield; otherwise it
		/// yields on the asynchronous bundle wait and the callback runs when the asset arrives.
		/// </summary>
		protected IEnumerator LoadBundle (string bundle, string fileName, bool reloading, Action<ScriptableObject> onDoneCallback)
		{
			ScriptableObject o = null;
			if (reloading)
			{
				o = GalsaTec.Instance.LoadAsset<ScriptableObject> (bundle, fileName);
				if (onDoneCallback != null)
					onDoneCallback(o);
			}
			else
			{
				yield return StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<ScriptableObject> (bundle, fileName, ((ScriptableObject obj) => 
				{
					if (onDoneCallback != null)
						onDoneCallback (obj);
				}));
			}
		}

		/// <summary>
		/// For example, "menu_click_big" gives "menu", and "__menu_click" also gives "menu" because
		/// empty parts are removed; an empty or all-underscore key yields no parts, so indexing [0]
		/// throws.
		/// </summary>
		protected string GetContextForKey (string key)
		{
			char[] seperators = {'_'};
			return key.Split (seperators, StringSplitOptions.RemoveEmptyEntries) [0];
		}

		protected bool LoadSoundEventList (SoundEventList soundEventList)
		{
			if (soundEventPacks == null)
				soundEventPacks = new List<SoundEventPack> ();
			if (soundEventList == null)
			{
				Debug.LogError ("[SoundManagerUnity] " + "SoundEventList null");
				return false;
			}
			
			// If this is a poiner, just redirect to the corresponding list
			if (soundEventList.pointerToList != null)
			{
				Debug.Log ("[SoundManagerUnity] " + "Asked list " + soundEventList.contextName + " is a pointer to list " + soundEventList.pointerToList.contextName + ". Loading that one instead.");
				// The pack is stored under the target list's contextName, not the requested one,
				// so lookups resolve through that context.
				return LoadSoundEventList (soundEventList.pointerToList);
			}
			if (soundEventList.SoundEvents == null || soundEventList.SoundEvents.Count == 0)
			{
				Debug.LogError ("[SoundManagerUnity] " + "SoundEventList Empty");
				return false;
			}

			// ConvertToDictionary uses Dictionary.Add, so two events with the same KeyName throw
			// here and no pack is added.
			SoundEventPack soundEventPack = new SoundEventPack (soundEventList.contextName, 
				ConvertToDictionary (soundEventList), 
				soundEventList.lifeSpan);
			soundEventPacks.Add (soundEventPack);

			// Recording the context makes later loads of the same name take the synchronous path
			// in LoadBundle.
			if (!ReloadedContexts.Contains (soundEventPack.context))
				ReloadedContexts.Add (soundEventPack.context);
			return true;
		}

		public override bool IsPlaying (string eventname)
		{
			return false;
		}

		protected bool UnloadSoundEventList (SoundEventList soundEventList)
		{
			if (soundEventPacks == null)
				soundEventPacks = new List<SoundEventPack> ();
			if (soundEventList == null)
			{
				Debug.LogError ("[SOUND MANAGER UNITY] " + "SoundEventList null");
				return false;
			}

			// Only the first pack with a matching context is removed, and returning immediately
			// after Remove keeps the enumerator from advancing over the changed list.
			foreach (SoundEventPack pack in soundEventPacks)
			{
				if (pack.context == soundEventList.contextName)
				{
					soundEventPacks.Remove (pack);
					Debug.Log ("[SOUND MANAGER UNITY] " + "Unloaded entries of " + soundEventList.contextName);
					return true;
				}
			}

			Debug.LogWarning ("[SOUND MANAGER UNITY] " + "Not found entries of " + soundEventList.contextName + ". Could not unload.");
			return false;
		}

		protected Dictionary<string, SoundEvent> ConvertToDictionary (SoundEventList list)
		{
			Dictionary<string, SoundEvent> dic = new Dictionary<string, SoundEvent> ();

			foreach (SoundEvent soundEvent in list.SoundEvents)
				dic.Add (soundEvent.KeyName, soundEvent);

			return dic;
		}

		/// <summary>
		/// Returns false with a null setting when the context has no pack or the pack lacks the
		/// exact event name.
		/// </summary>
		protected bool SafeGetSoundEvent (string eventName, out SoundEvent setting)
		{
			setting = null;
			
			string context = GetContextForKey (eventName);
			SoundEventPack soundEventPack = soundEventPacks.Find ((SoundEventPack x) => {return x.context == context;});
			if (soundEventPack == null)
			{
				// The request is dropped after the load starts, so the first event of an unloaded
				// context plays nothing, and later calls succeed once the pack exists.
				StartCoroutine (PreLoadSoundEventLists (new string[]{context}));
				return false;
			}
			
			if (!soundEventPack.soundEvents.ContainsKey (eventName))
			{
				return false;
			}
			setting = soundEventPack.soundEvents [eventName];
			return true;
		}


		public override IEnumerator PreLoadSoundEventLists(params string[] lists)
		{
			foreach (string list in lists) 
			{
				// Each list name is used both as the asset file name and as the context, and lists
				// load one after another; the "as" cast passes null for a non-SoundEventList
				// asset, which LoadSoundEventList logs and rejects.
				yield return StartCoroutine (LoadBundle ("soundfx", list, ReloadedContexts.Contains (list), (ScriptableObject obj) =>
				{
					LoadSoundEventList (obj as SoundEventList);
				}));
			}
		}

		public override void CleanUnusedLists ()
		{
			// Packs are removed first, so their clips are no longer referenced from this list when
			// Resources.UnloadUnusedAssets runs.
			soundEventPacks.RemoveAll ((SoundEventPack x) => {return !x.ShouldBeAlive ();});
			Resources.UnloadUnusedAssets ();
		}

		/// <summary>
		/// This method only loads settings. Should be helpful for sync initialization
		/// </summary>
		public override void Init ()
		{
			foreach (SoundEventList soundEventList in preLoadedsoundEventsLists)
			{
				// Failures are logged inside LoadSoundEventList, and only successes are logged
				// here.
				if (LoadSoundEventList (soundEventList))
				{
					Debug.Log ("[SOUND MANAGER UNITY] " + "LOADED list. READY TO USE " + soundEventList.contextName);
				}
			}
		}

		public override void SetVOMute(bool muted)
		{
		}

		public override void SendSoundEvent (string eventName, MasterSoundManager.EventOption option, Action OnFinish = null)
		{
			SoundEvent soundEvent;
			if (SafeGetSoundEvent (eventName, out soundEvent))
			{
				// Sound 
				if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Play)
				{

					// Fx
					if (!soundEvent.IsMusic)
					{
						// A TimeDelay of zero or less plays immediately, and a positive delay goes
						// through PlayDelayedSound; music always fades in with a value of 1.
						if (soundEvent.TimeDelay <= 0f)
						{
							SoundManager5.Instance.PlaySound (soundEvent.AudioClip, soundEvent.Loop, null, soundEvent.AudioChannel);

						}
						else
						{
							SoundManager5.Instance.PlayDelayedSound (soundEvent.AudioClip, soundEvent.TimeDelay, soundEvent.Loop, soundEvent.AudioChannel);
						}
					}
					else // Music
					{
						SoundManager5.Instance.MusicFadeIn (soundEvent.AudioClip, 1, soundEvent.Loop, soundEvent.IgnoreCurrentMusic);
					}
				}
				else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Stop)
				{
					// Finds a source in the event's channel pool that holds the clip; if none is
					// found, nothing is stopped.
					AudioSource audioSourceStop = SoundManager5.Instance.getChannel(soundEvent.AudioChannel).audioPoolManager.GeneralPool.FindAudioSourceForClip(soundEvent.AudioClip);
					if (audioSourceStop != null) 
					{
						audioSourceStop.Stop ();
					}
				}
				else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.PlayQueued)
				{
					// All queued events share a minimum delay of 0 and a maximum of 0.5; the queue
					// for a clip keeps whatever delays it was first created with.
					PlayQueued (soundEvent.AudioClip, 0.0F, 0.5F);
				}
			}

		}

		public override void SendSoundEvent3D (string eventName, AudioSource audioSource,MasterSoundManager.EventOption option)
		{
			SoundEvent soundEvent;

			if (SafeGetSoundEvent(eventName, out soundEvent))
			{
				if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Play)
				{
					// The caller's AudioSource gets its clip and loop overwritten, so anything it
					// was playing is replaced.
					audioSource.clip = soundEvent.AudioClip;
					audioSource.loop = soundEvent.Loop;
					audioSource.Play ();
				}
				else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.Stop)
				{
					audioSource.Stop();

				}
				else if (soundEvent.SoundAction == SoundEvent.SoundEventAction.PlayQueued)
				{
				}
			}
		}

		public override void SendSoundEvent3D(string eventName, GameObject audioSource,MasterSoundManager.EventOption option)
		{
		}

		public override string[] GetLoadedAssetsNames ()
		{
			return null;
		}

		public override void ChangeMusicState (string stateName, MasterSoundManager.EventOption option, Action OnFinish = null)
		{
		}

		public override void SetMusicMute(bool muted)
		{
            // MIN_VOLUME (-80) is the muted level; mute state is read back by comparing volumes to it exactly.
            if (!muted)
                SoundManager5.Instance.ResetMusicVolume();
            else
                SoundManager5.Instance.SetMusicVolume(SoundManager5.MIN_VOLUME);

			// Master is muted only when music and SFX both sit at MIN_VOLUME, so unmuting either
			// one also resets the master volume.
			SetMasterMute (IsMusicMute () && IsSFXMute ());
		}

		public override void SetSFXMute(bool muted)
		{
            if (!muted)
                SoundManager5.Instance.ResetSFXVolume();
            else
                SoundManager5.Instance.SetMasterSFXVolume(SoundManager5.MIN_VOLUME);

			SetMasterMute (IsMusicMute () && IsSFXMute ());
		}

		public override void SetMasterMute (bool muted)
		{
            if (!muted)
                SoundManager5.Instance.ResetMasterVolume();
            else
                SoundManager5.Instance.SetMasterVolume(SoundManager5.MIN_VOLUME);
        }

		public override bool IsVOMute()
		{
			return false;
		}

		public override bool IsMusicMute()
		{
			// The check is an exact float comparison, so any volume other than MIN_VOLUME counts
			// as unmuted.
			return SoundManager5.Instance.GetMusicVolume () == SoundManager5.MIN_VOLUME;
		}

		public override bool IsSFXMute()
		{
			return SoundManager5.Instance.GetSFXVolume () == SoundManager5.MIN_VOLUME;
		}

        public override bool Enable3DAudio(GameObject listener)
        {

            // Returns false without touching SoundManager5 when the listener is null or no valid
            // instance exists.
            if (listener == null)
                return false;

            if (SoundManager5.IsInstanceValid)
                return SoundManager5.Instance.Enable3dListener (listener);
            else
                return false;
                
        }

        public override void Disable3DAudio(GameObject listener)
        {
            if (SoundManager5.IsInstanceValid)
                SoundManager5.Instance.Disable3dListener(listener);
        }

		public override void LoadAsset(string scenenName, Action OnLoaded = null) {
		}

		public override void UnloadAsset (string scenenName){
		}

		static protected WaitForEndOfFrame waitForEndOfFrame;

		protected virtual void Awake()
		{
			// Replacing the static list drops every queue registered by an earlier instance, so
			// later PlayQueued calls create new components.
			StaticFieldList.playQueues = new List<PlayQueue> ();
			waitForEndOfFrame = new WaitForEndOfFrame ();
		}

		/// <summary>
		/// Several calls for the same clip in one frame each set the flag to true; the first to
		/// resume after end of frame plays the clip and clears the flag, so the others skip and the
		/// clip plays once.
		/// </summary>
		protected IEnumerator PlayOnEndOfFrame(AudioClip clip)
		{
			if (!StaticFieldList.list.ContainsKey(clip))StaticFieldList.list.Add(clip, true);
			else StaticFieldList.list [clip] = true;
			yield return waitForEndOfFrame;
			if (StaticFieldList.list[clip])
			{
				SoundManager5.Instance.PlayBoardFx(clip);
				StaticFieldList.list[clip] = false;
			}
		}

		protected void PlayQueued (AudioClip clip, float minDelay, float maxDelay)
		{
			PlayQueue playQueue = null;
			foreach (PlayQueue q in StaticFieldList.playQueues)
			{
				if (q.Clip == clip)
				{
					playQueue = q;
					break;
				}
			}

			// Unity's implicit bool conversion treats a destroyed component as false, so a new
			// PlayQueue is added in that case as well.
			if (!playQueue)
			{
				playQueue = gameObject.AddComponent<PlayQueue>();
				playQueue.InitializePlayQueue(clip, minDelay, maxDelay);
				StaticFieldList.playQueues.Add(playQueue);
			}

			playQueue.PlayQueued();
		}

		public override bool wasAssetLoaded (string assetName, out bool currentlyLoaded)
		{
			currentlyLoaded = true;
			return true;
		}

		public override float GetAudioTime(string audioName)
		{
			return 0f;
		}

		public override bool ExistAudioEvent(string eventName)
		{
			return true;
		}
	}
}
