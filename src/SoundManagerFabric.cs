/*
 * Implements the sound manager on top of the Fabric audio library. It loads sound prefabs from
 * Resources or from downloaded asset bundles, parents them under a per-channel Fabric component
 * and registers them, then posts Fabric events to play, stop or switch sounds and music.
 * loadedAssets is the shared registry: LoadAssetAsync adds or revives entries and UnloadAsset
 * flags them as unloaded. IsPlaying, GetAudioTime and ExistAudioEvent find only components
 * recorded in an entry's audioEvents. Init resets loadedAssets to an empty list, so calling it
 * again forgets every registered asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using ElmeNex.Core.Utils;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using Component = Fabric.Component;

public class SoundManagerFabric : SoundManagerBase
{
    #region initialization
    
    /// <summary>
    /// When true, Init starts loading every configured SFX bundle marked isEssential.
    /// </summary>
    public bool preLoadAllEssentialAssets;
    public int initAssetsBundlesAt;
    /// <summary>
    /// Registry keyed by assetName. This class never removes entries, it only flags them through
    /// isCurrentlyLoaded, so LoadAssetAsync keeps one entry per name.
    /// </summary>
    public List<AudioAssetsLoaded> loadedAssets;
	AudioListener myAudioListener;	

    /// <summary>
    /// Finish callbacks keyed by event name, at most one per name. Notify runs an entry and then
    /// removes it when its event completes or stops.
    /// </summary>
    private Dictionary<string, Action> callbackPool = new Dictionary<string, Action>();

    /// <summary>
    /// Starts true and is true only after ChangeMusicState was last called with STOP. It makes the
    /// next SWITCH force the music to play.
    /// </summary>
    private bool stopped = true;
    /// <summary>
    /// Last state name posted to the Music event. A repeated name is posted again only when it is
    /// being stopped while it plays.
    /// </summary>
    private string lastMusic = string.Empty;

    public override void Init()
	{
		loadedAssets = new List<AudioAssetsLoaded>();
		// The AudioListener child may not exist yet, so the search runs as a coroutine that polls
		// once per frame.
		StartCoroutine(FindAudioListener());
		// These checks only log; the rest of Init runs even when Fabric is not initialised.
		if(!FabricManager.IsInitialised()) Debug.LogError("Fabric Manager Not initialised");
		if(!EventManager.IsInitialised()) Debug.LogError("Fabric Events Not initialised");
		if(preLoadAllEssentialAssets)
		{
			var sfxBundles = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.configuration.assetBundles.GetSFXBundles();
			foreach(var bundle in sfxBundles)
			{
				if(bundle.isEssential)
				{
					// Each call starts its own coroutine, so essential assets load concurrently
					// and Init returns before any of them finishes.
					LoadAsset(bundle.assetName);
				}
			}
		}
	}
	
	/// <summary>
	/// Yields before the first lookup, so myAudioListener stays null for at least one frame. It
	/// then keeps polling every frame until a child with an AudioListener is found.
	/// </summary>
	IEnumerator FindAudioListener()
	{
		do
		{
			yield return null;
			myAudioListener = this.GetComponentInChildren<AudioListener>();
		} while(myAudioListener==null);
	}

    #endregion //-- initialization

    #region Assets load & unload

    /// <summary>
    /// An unknown name logs an error and returns without ever calling OnLoaded.
    /// </summary>
    public override void LoadAsset(string assetName, Action OnLoaded = null)
    {
        AudioAssetData assetData = this.findAssetData(assetName);
        if(assetData == null)
        {
            Debug.LogError("SoundManagerFabric - The asset '"+assetName+"' not found");
            return;
        }
        StartCoroutine(LoadAssetAsync(assetData, OnLoaded));
    }
	
    /// <summary>
    /// Picks a source for the prefab from two facts: whether the name is already in loadedAssets,
    /// and where its bundle is. Excluded assets, and assets whose bundle is not downloaded, come
    /// from Resources; downloaded bundles are read through GalsaTec once its manifest is ready. An
    /// asset registered as currently loaded reuses its scene component, which is recreated from
    /// Resources only if it has vanished.
    /// </summary>
    IEnumerator LoadAssetAsync(AudioAssetData asset, Action OnLoaded=null)
    {	
        string prefab = asset.assetName;
		// The bundle path is handled in lower case. A % is replaced by the user's current map,
		// with "Jakku Level 0" shortened to "Jakku"; for example, "audio/%/sfx" becomes
		// "audio/jakku/sfx".
		string bundle = asset.assetPath.ToLower();
		if(bundle.Contains("%"))
		{
	        var currentLang = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
	        if(currentLang == "Jakku Level 0") currentLang = "Jakku";
	        currentLang = currentLang.ToLower();
			bundle = bundle.Replace("%", currentLang);
	    }
        
		// The parent component is named after the channel; for example, channel Music gives
		// "Audio_Music". Loaded objects are attached under it and registered with Fabric at this
		// path.
		string compPath = string.Format("Audio_{0}", asset.channel);
        Fabric.Component sourceComp = FabricManager.Instance.GetComponentByName(compPath);

        GameObject fabricAudio = null;

		// Set only when an existing scene component is reused. It skips the second Fabric
		// registration below.
		bool loadedOnScene = false;

        bool isCurrentlyLoaded;
        // check if audio already loaded in scene
		if(this.wasAssetLoaded(asset.assetName, out isCurrentlyLoaded))
        {
			// The name is registered but flagged as unloaded, as UnloadAsset leaves it, so the
			// prefab is loaded again from its source.
			if(!isCurrentlyLoaded)
            {
                if (asset.isExcluded || ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
                {
                    var fresObj = Resources.Load(asset.assetName);
					if(fresObj != null)
					{
						fabricAudio = Instantiate(fresObj) as GameObject;
					}
					else
					{
						Debug.LogError("Resources.Load of "+asset.assetName+" is null");
					}
                }
                else if(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(bundle))
                {

                    // wait for Manifest to complete -- it looks like it really affects; for exmaple: androids devices
                    //		-- allways call this before LoadAsset !!!!!!!!
                    while(!ElmeNex.Core.Utils.Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor) 
					{
                        // Polls every 0.1 seconds until the manifest is ready; when bundles are
                        // simulated in the editor, the loop does not run.
                        yield return new WaitForSeconds(0.1f);
                    }
					// This reload path reads the bundle synchronously, while the first-load path
					// below waits on an asynchronous read.
					var gobj = ElmeNex.Core.Utils.Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, prefab, null);
					if(gobj != null)
					{
						fabricAudio = Instantiate(gobj);
					}
					else
					{
						Debug.LogError("The prefab "+prefab+" with the bundle "+bundle+" is null");
					}
                }
                else
                {
					// This branch loads from Resources; the object is then parented and
					// registered below.
					if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
					{
						Debug.Log("SoundManagerFabric - LoadAssetAsync (installed, not loaded)- "+asset.assetName+" -- YA ESTA EN LOCAL NO HAY QUE DESCARGARLO, LO CARGO....");
					}
					var fresObj = Resources.Load(asset.assetName);
					if(fresObj != null)
					{
						fabricAudio = Instantiate(fresObj) as GameObject;
					}
					else
					{
						Debug.LogError("Resources.Load of "+asset.assetName+" is null");
					}
                }
            }
            else
            {
                // Looks up the component named Audio_<channel>_<asset> in Fabric.
                Component audioSource = GetAudioComponent(asset);
                // for some reason the sound object is not in the scene; -- recreate it.
                if(audioSource == null)
                {
                    var fresObj = Resources.Load(asset.assetName);
					if(fresObj != null)
					{
						fabricAudio = Instantiate(fresObj) as GameObject;
					}
					else
					{
						if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
						{
							Debug.Log("------- NOT FOUND: " + asset.assetName);
						}
					}
                }
                else
                {
                    // The object is already registered with Fabric, so it is re-parented below but
                    // not loaded into Fabric again.
                    loadedOnScene = true;
                    fabricAudio = audioSource.gameObject;
                }
            }
        }
        else
        {
            // First load. It uses the same source order as above, but reads bundle assets
            // asynchronously.
            if (asset.isExcluded || ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
            {
                var fresObj = Resources.Load(asset.assetName);
				if(fresObj != null)
				{
					fabricAudio = Instantiate(fresObj) as GameObject;
				}
				else
				{
					Debug.LogError("Resources.Load of "+asset.assetName+" is null");
				}
            }
            else if(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.externalDataController.bundlesController.IsBundleDownloaded(bundle))
            {
				// wait for Manifest to complete -- it looks like it really affects; for exmaple: androids devices
				//		-- allways call this before LoadAsset !!!!!!!!
				while(!ElmeNex.Core.Utils.Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor) {
					yield return new WaitForSeconds(0.1f);
				}
				// Yielding the returned enumerator makes this coroutine wait for it to finish
				// before it continues.
				yield return ElmeNex.Core.Utils.Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, prefab, (GameObject go) =>
				{
					if(go != null)
					{
						fabricAudio = Instantiate(go);
					}
					else
					{
						Debug.LogError("The prefab "+prefab+" with the bundle "+bundle+" is null");
					}
				});
            }
            else
            {
                var fresObj = Resources.Load(asset.assetName);
				if(fresObj != null)
				{
					fabricAudio = Instantiate(fresObj) as GameObject;
				}
				else
				{
					Debug.LogError("Resources.Load of "+asset.assetName+" is null");
				}
            }
        }
        if (fabricAudio != null)
        {
            // Every successful load is parented under the channel component, reused scene objects
            // included.
            fabricAudio.transform.parent = sourceComp.transform;
            // just register the laoded asset
            bool existsAsAssetLoaded = false;
            AudioAssetsLoaded newAssetLoading = new AudioAssetsLoaded(asset.assetName);
            // A name already in the registry is revived in place rather than added again, and the
            // entry built above is discarded.
            if (!wasAssetLoaded(asset.assetName, out existsAsAssetLoaded))
            {
                loadedAssets.Add(newAssetLoading);
				if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
				{
					Debug.Log("<color=purple>--------------</color>loaded sound: " + prefab);
				}
            }
            else
            {
                newAssetLoading = loadedAssets.Find(l => l.assetName == asset.assetName);
                newAssetLoading.isCurrentlyLoaded = true;
            }

            // Only newly instantiated objects are handed to Fabric. Their components are then
            // collected so that name lookups can find them.
            if (!loadedOnScene)
            {
                FabricManager.Instance.LoadAsset(fabricAudio.gameObject, compPath);
                newAssetLoading.audioEvents = GetAudioAssetEvents(asset);

				if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
				{
					Debug.Log("<color=orange>--------------</color>instantiate on Scene: " + prefab +" -- compPath: "+compPath);
				}
            }
        }
        else
        {
            Debug.LogError("ERROR - SoundManagerFabric can not load asset '" + asset.assetName + "'. Is added to AssetBundles?");
        }

        // Runs after failed loads too, so it is not a success signal; callers must check the
        // registry or the components themselves.
        if(OnLoaded != null)
        {
            OnLoaded();
        }
    }

	/// <summary>
	/// Returns false for any name not found among registered components, including assets not yet
	/// loaded.
	/// </summary>
	public override bool IsPlaying(string eventname)
	{
		bool playing = false;
		Component myComp = GetFabricComponent(eventname);
		if(myComp!=null)
		{
			playing = myComp.IsPlaying();
		}
		return playing;
	}

	/// <summary>
	/// Returns the time of the first matching component, or 0 if none matches.
	/// </summary>
	public override float GetAudioTime(string audioName)
	{
        float result = 0f;
        foreach (AudioAssetsLoaded aal in loadedAssets)
        {
            if (aal != null)
            {
                foreach (Component comp in aal.audioEvents)
                {
                    if(comp!=null)
					{
						if(comp.name.Equals(audioName))
						{
							result = (float)comp.GetTime();
							break;
						}
					}
                }
                // The outer search stops only on a positive time, so a match whose time is 0 lets
                // later assets be searched as well.
                if (result > 0f) break;
            }
        }
        return result;
	}

    public override bool ExistAudioEvent(string eventName)
    {
        return GetFabricComponent(eventName) != null;
    }

    /// <summary>
    /// Linear search by exact GameObject name over each registered asset's components; the first
    /// match in registry order wins. Unloaded entries have empty lists and never match.
    /// </summary>
    private Component GetFabricComponent(string audioName)
    {
        foreach (AudioAssetsLoaded aal in loadedAssets)
        {
            if (aal != null)
            {
                foreach (Component comp in aal.audioEvents)
                {
                    if (comp != null)
                    {
                        if (comp.name.Equals(audioName))
                        {
                            return comp;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the asset's root component plus the Fabric components on its direct children;
    /// grandchildren are left out. If the root is missing, the list is empty.
    /// </summary>
    private List<Component> GetAudioAssetEvents(AudioAssetData assetData)
    {
        List<Component> events = new List<Component>();
        Component audioComp = GetAudioComponent(assetData);
        if (audioComp != null)
        {
            events.Add(audioComp);
            foreach (Transform child in audioComp.transform)
            {
                Component childAudioComp = child.GetComponent<Component>();
                if (childAudioComp != null)
                {
                    events.Add(childAudioComp);
                }
            }
        }
        return events;
    }

    private Component GetAudioComponent(AudioAssetData assetData)
    {
        // For example, channel SFX and asset Blaster give "Audio_SFX_Blaster".
        string compName = string.Format("Audio_{0}_{1}", assetData.channel, assetData.assetName);
        return FabricManager.Instance.GetComponentByName(compName);
    }

    /// <summary>
    /// Does nothing when the registry is empty, only logs for an unregistered name, and never
    /// unloads essential assets.
    /// </summary>
    public override void UnloadAsset(string assetName)
    {
        if (this.loadedAssets != null && this.loadedAssets.Count > 0)
        {
            bool isCurrentlyLoaded;
            if (this.wasAssetLoaded(assetName, out isCurrentlyLoaded))
            {
                AudioAssetData asset = this.findAssetData(assetName);
                if(asset!=null)
                {
                    if (!asset.isEssential)
                    {
                        string audioName = string.Format("Audio_{0}_{1}", asset.channel, asset.assetName);
                        // Clearing audioEvents first stops name lookups from finding components
                        // that Fabric is about to unload.
                        this.SetAssetDataAsUnloaded(assetName);
                        FabricManager.Instance.UnloadAsset(audioName);

                        // For example, asset Blaster gives "Blaster(Clone)_Proxy"; that object is
                        // destroyed only if it is found.
                        string proxyName = string.Format("{0}(Clone)_Proxy", assetName);
                        var proxyGobj = GameObject.Find(proxyName);
                        if(proxyGobj != null)
                        {
                            Destroy(proxyGobj);
                        }

						if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
						{
							Debug.Log("<color=purple>--------------</color>unloaded sound: " + assetName);
						}
                    }
                }
            }
			else
			{
				Debug.Log("NOT LOADED 1: " + assetName);
			}
        }
    }

    /// <summary>
    /// Returns the first configured SFX bundle whose name matches exactly, case-sensitive, or null
    /// if none does.
    /// </summary>
    private AudioAssetData findAssetData(string assetName)
    {
        var sfxBundles = ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.configuration.assetBundles.GetSFXBundles();
        foreach (AudioAssetData asset in sfxBundles)
        {
            if (asset.assetName == assetName)
            {
                return asset;
            }
        }
        return null;
    }

    /// <summary>
    /// Changes only the first matching entry; the entry stays listed, so wasAssetLoaded still
    /// reports the name as known.
    /// </summary>
    private void SetAssetDataAsUnloaded(string assetName)
    {
        for (int i = 0; i < loadedAssets.Count; i++)
        {
            if (loadedAssets[i].assetName == assetName)
            {
                loadedAssets[i].isCurrentlyLoaded = false;
                loadedAssets[i].audioEvents.Clear();
                break;
            }
        }
    }

    /// <summary>
    /// The return value tells whether the name was ever registered, and currentlyLoaded tells
    /// whether it is loaded now. For example, after UnloadAsset("X") it returns true with
    /// currentlyLoaded false.
    /// </summary>
    public override bool wasAssetLoaded(string assetName, out bool currentlyLoaded)
    {
        foreach (AudioAssetsLoaded loaded in loadedAssets)
        {
            if (loaded.assetName == assetName)
            {
                currentlyLoaded = loaded.isCurrentlyLoaded;
                return true;
            }
        }
        currentlyLoaded = false;
        return false;
    }

    /// <summary>
    /// Lists unloaded entries too, since the registry keeps them.
    /// </summary>
    public override string[] GetLoadedAssetsNames()
    {
        List<string> loadedAssetsName = new List<string>();
        foreach (AudioAssetsLoaded loaded in loadedAssets)
        {
            loadedAssetsName.Add(loaded.assetName);
        }
        return loadedAssetsName.ToArray();
    }

    #endregion

    /// <summary>
    /// Registers OnFinish only if the event's component is registered and no callback is already
    /// pending for that name; otherwise the callback is dropped without being called. Registration
    /// posts the event through PostEventNotify with Notify as its listener.
    /// </summary>
    protected void ManageOnFinishCallback(string eventName, Action OnFinish)
    {
        if (OnFinish != null)
        {
            Component myComp = GetFabricComponent(eventName);
            if (myComp != null && !callbackPool.ContainsKey(eventName))
            {
                callbackPool.Add(eventName, OnFinish);
                EventManager.Instance.PostEventNotify(eventName, myComp.gameObject, Notify);
            }
        }
    }

    /// <summary>
    /// Notify.
    /// </summary>
    /// <param name='type'>
    /// Type.
    /// </param>
    /// <param name='eventName'>
    /// Event name.
    /// </param>
    /// <param name='info'>
    /// Information.
    /// </param>
    /// <param name='gameObject'>
    /// Game object.
    /// </param>
    public void Notify(EventNotificationType type, string eventName, System.Object info, GameObject gameObject)
    {
		Debug.Log("[MUSIC] - Notify -> type: "+type+", eventName: "+eventName+", info: "+info+", gameObject: "+gameObject);
        // Only COMPLETE and STOP run the callback. It is removed after running, so each
        // registration fires at most once.
        switch(type)
        {
            case EventNotificationType.COMPLETE:
            case EventNotificationType.STOP:		
            if (callbackPool.ContainsKey(eventName))
            {
                var cb = callbackPool[eventName];
                if (cb != null)
                {
                    cb();
                }
                callbackPool.Remove(eventName);
            }
            break;
        }
    }

    /// <summary>
    /// The finish callback is stored before the event is posted.
    /// </summary>
    public override void SendSoundEvent(string eventName, MasterSoundManager.EventOption option, Action OnFinish=null)
    {
        ManageOnFinishCallback(eventName, OnFinish);

		if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
		{
			Debug.Log("<color=orange>--------------</color> PLAYING FABRIC AUDIO: " + eventName);
		}
        EventManager.Instance.PostEvent(eventName, this.GetFabricEventFromEventOption(option));
    }

    public override void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option)
    {
    }

    public override void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option)
    {
        EventManager.Instance.PostEvent(eventName, this.GetFabricEventFromEventOption(option), audioSource);
    }

    /// <summary>
    /// Muting master sets music and SFX, and SetSFXMute also sets VO, so all three mixer channels
    /// follow.
    /// </summary>
    public override void SetMasterMute(bool muted)
    {
		SetMusicMute (muted);
		SetSFXMute (muted);
    }

    public override void ChangeMusicState(string stateName, MasterSoundManager.EventOption option, Action OnFinish = null)
    {
        ManageOnFinishCallback(stateName, OnFinish);

		// Posts Music with the mapped action and the state as parameter only for a new state, or
		// to stop a state that is playing; non-STOP options then post Music once more. For
		// example, two SWITCH calls to "Battle" in a row post only on the first.
		if(!lastMusic.Equals (stateName) || (option == MasterSoundManager.EventOption.STOP && IsPlaying(stateName)))
		{
        	EventManager.Instance.PostEvent("Music", GetFabricEventFromEventOption(option), stateName);
			if(option != MasterSoundManager.EventOption.STOP)
			{
				EventManager.Instance.PostEvent("Music");
			}
			// lastMusic is set on STOP too, so a later PLAY of that same name posts nothing; only
			// a SWITCH gets through, through the forced block below.
			lastMusic = stateName;
		}

		// For example, after STOP on "Battle", a SWITCH to "Battle" skips the block above but is
		// forced to play here.
		if (this.stopped && option == MasterSoundManager.EventOption.SWITCH)
		{
			EventManager.Instance.PostEvent("Music", EventAction.PlaySound, stateName);
			EventManager.Instance.PostEvent("Music");
			if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
			{
				Debug.Log("<color=yellow>---- frocing play music: " + stateName + " - " + option + " (last: " + lastMusic + ")</color>");
			}
		}

		// Any non-STOP option clears the flag, so only the first SWITCH after a STOP is forced.
		stopped = option == MasterSoundManager.EventOption.STOP;

		if(DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
		{
			Debug.Log("<color=orange>--------------</color> PLAYING FABRIC MUSIC: " + stateName + " - " + option);
		}
    }

    public override void SetVOMute(bool muted)
    {
        ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterVO, muted);
    }

    public override void SetMusicMute(bool muted)
    {
        ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterMusic, muted);
    }

    public override void SetSFXMute(bool muted)
    {
        ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterSfx, muted);		
		
		//CUANDO SILENCIAMOS SFX -> SILENCIAR TAMBIEN LOS VO
		ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.SetMute(AudioMixerManager.ChannelType.MasterVO, muted);
    }

    public override bool IsVOMute()
    {
        return ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterVO);
    }

    public override bool IsMusicMute()
    {
        return ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterMusic);
    }

    public override bool IsSFXMute()
    {
        return ElmeNex.Core.Utils.Singleton<MasterSoundManager>.Instance.audioMixerManager.IsMuted(AudioMixerManager.ChannelType.MasterSfx);
    }

    /// <summary>
    /// Always reports that 3D audio was not enabled.
    /// </summary>
    public override bool Enable3DAudio(GameObject listener)
    {
        return false;
    }

	public override void Disable3DAudio(GameObject listener)
    {
    }
	
	public override void CleanUnusedLists()
	{
	}
	
	public override System.Collections.IEnumerator PreLoadSoundEventLists(params string[] lists)
	{
		yield break;
	}

    #region helper methods

    /// <summary>
    /// Any option other than PLAY, STOP or SWITCH falls back to PlaySound.
    /// </summary>
    private EventAction GetFabricEventFromEventOption(MasterSoundManager.EventOption option)
    {
        switch(option)
        {
            case MasterSoundManager.EventOption.PLAY:
            return EventAction.PlaySound;

            case MasterSoundManager.EventOption.STOP:
            return EventAction.StopSound;

            case MasterSoundManager.EventOption.SWITCH:
            return EventAction.SetSwitch;
        }
        return EventAction.PlaySound;
    }

    /// <summary>
    /// One configured asset. assetPath is the bundle path and may contain %; channel picks the
    /// parent component. isExcluded forces a load from Resources, and isEssential makes Init
    /// preload the asset and UnloadAsset keep it.
    /// </summary>
    [System.Serializable]
    public class AudioAssetData
    {
        public string assetName;
        public string assetPath;
        public FabricChannels channel;
        public bool isExcluded;
        public bool isEssential;
    }

    /// <summary>
    /// A new entry starts as loaded with an empty component list; LoadAssetAsync fills audioEvents
    /// after Fabric registration.
    /// </summary>
    [System.Serializable]
    public class AudioAssetsLoaded
    {
        public string assetName;
        public bool isCurrentlyLoaded;
        public List<Component> audioEvents;

        public AudioAssetsLoaded(string _assetName)
        {
            this.assetName = _assetName;
            this.isCurrentlyLoaded = true;
            this.audioEvents = new List<Component>();
        }
    }

    /// <summary>
    /// Member names become part of component names such as "Audio_VO", so renaming a member changes
    /// which Fabric component is looked up.
    /// </summary>
    public enum FabricChannels
    {
        SFX = 0,
        Music = 1,
        VO = 2
    }

    #endregion
}
