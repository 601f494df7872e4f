using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Front of the game's audio: every sound, music and voice event goes through here to the active
/// sound manager (Fabric or plain Unity), while the AudioMixerManager holds the channel volumes
/// and the snapshots. Music, sfx and voice mutes are remembered in PlayerPrefs and applied again
/// on Init.
/// </summary>
public class MasterSoundManager : PersistentSingleton<MasterSoundManager>
{
	#region Enums

	public enum EventOption
	{
		PLAY = 0,
		STOP = 1,
		SWITCH = 2
	}

	public enum SoundLocationType
	{
		MAP = 0,
		GAME = 1
	}

	#endregion

	#region Inspector

	[Header("References")]
	public AudioMixerManager audioMixerManager;
	public SoundManagerBase soundManager;

	[Header("Settings")]
	[Tooltip("Seconds a reload of sound assets may take before the caller is told it is done anyway.")]
	public float reloadTimeout = 10f;

	#endregion

	#region Members

	public const string MUSIC_ENABLED_KEY = "Sound_Music_Enabled";
	public const string SFX_ENABLED_KEY = "Sound_SFX_Enabled";

	private bool initialized = false;
	private bool musicMuted = false;
	private bool sfxMuted = false;
	private bool voMuted = false;

	public bool Initialized { get { return initialized; } }

	#endregion

	#region Initialization

	/// <summary>
	/// Initializes the sound manager (once: a second Init would load its assets again) and applies
	/// the mutes saved by the player.
	/// </summary>
	public void Init()
	{
		if (!initialized)
		{
			soundManager.Init();
			initialized = true;
		}

		musicMuted = PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 0;
		sfxMuted = PlayerPrefs.GetInt(SFX_ENABLED_KEY, 1) == 0;
		ApplyMutes();
	}

	/// <summary>
	/// Sound asked for before the game's boot has initialized the manager initializes it first.
	/// </summary>
	private SoundManagerBase Sound
	{
		get
		{
			if (!initialized)
			{
				Init();
			}
			return soundManager;
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// A finish callback of an event that no sound answers runs on the next frame, so flows that
	/// wait for it go on.
	/// </summary>
	public void SendSoundEvent(string eventName, EventOption option, Action onFinish = null)
	{
		if (string.IsNullOrEmpty(eventName))
		{
			return;
		}
		if (onFinish != null && !Sound.ExistAudioEvent(eventName))
		{
			Sound.SendSoundEvent(eventName, option, null);
			StartCoroutine(CallNextFrame(onFinish));
			return;
		}
		Sound.SendSoundEvent(eventName, option, onFinish);
	}

	public void SendSoundEvent(string eventName, float delay, EventOption option)
	{
		if (delay <= 0f)
		{
			SendSoundEvent(eventName, option, null);
		}
		else
		{
			StartCoroutine(SendDelayed(eventName, delay, option));
		}
	}

	/// <summary>
	/// Voice lines are not sent at all while the voice is muted; their finish callback still runs.
	/// </summary>
	public void SendVOEvent(string eventName, EventOption option, Action onFinish = null)
	{
		if (voMuted && option == EventOption.PLAY)
		{
			if (onFinish != null)
			{
				StartCoroutine(CallNextFrame(onFinish));
			}
			return;
		}
		SendSoundEvent(eventName, option, onFinish);
	}

	public void SendSoundEvent3D(string eventName, GameObject source, EventOption option)
	{
		if (string.IsNullOrEmpty(eventName))
		{
			return;
		}
		Sound.SendSoundEvent3D(eventName, source, option);
	}

	public void SendSoundEvent3D(string eventName, AudioSource source, EventOption option)
	{
		if (string.IsNullOrEmpty(eventName) || source == null)
		{
			return;
		}
		Sound.SendSoundEvent3D(eventName, source, option);
	}

	public void ChangeMusicState(string stateName, EventOption option, Action onFinish = null)
	{
		if (string.IsNullOrEmpty(stateName))
		{
			return;
		}
		Sound.ChangeMusicState(stateName, option, onFinish);
	}

	public bool ExistAudioEvent(string eventName)
	{
		return !string.IsNullOrEmpty(eventName) && Sound.ExistAudioEvent(eventName);
	}

	public bool IsPlaying(string eventName)
	{
		return Sound.IsPlaying(eventName);
	}

	public float GetAudioTime(string eventName)
	{
		return Sound.GetAudioTime(eventName);
	}

	private IEnumerator SendDelayed(string eventName, float delay, EventOption option)
	{
		yield return new WaitForSeconds(delay);
		SendSoundEvent(eventName, option, null);
	}

	private IEnumerator CallNextFrame(Action action)
	{
		yield return null;
		action();
	}

	#endregion

	#region Assets

	public bool IsAssetLoaded(string assetName, out bool isCurrentlyLoaded)
	{
		isCurrentlyLoaded = false;
		if (string.IsNullOrEmpty(assetName))
		{
			return false;
		}
		return Sound.wasAssetLoaded(assetName, out isCurrentlyLoaded);
	}

	public void LoadAsset(string assetName, Action onLoaded = null)
	{
		Sound.LoadAsset(assetName, onLoaded);
	}

	public void UnloadAsset(string assetName)
	{
		Sound.UnloadAsset(assetName);
	}

	/// <summary>
	/// Unloads and loads again every listed asset; onReloaded runs once all of them answered, or
	/// after reloadTimeout seconds when some never do (an unknown asset is never answered).
	/// </summary>
	public void ForceReloadSoundAssets(IList<string> assets, Action onReloaded = null)
	{
		if (assets == null || assets.Count == 0)
		{
			if (onReloaded != null)
			{
				onReloaded();
			}
			return;
		}
		StartCoroutine(ReloadAssets(new List<string>(assets), onReloaded));
	}

	private IEnumerator ReloadAssets(List<string> assets, Action onReloaded)
	{
		int pending = assets.Count;
		foreach (string asset in assets)
		{
			if (!IsKnownAsset(asset))
			{
				pending--;
				continue;
			}
			bool isCurrentlyLoaded;
			if (Sound.wasAssetLoaded(asset, out isCurrentlyLoaded) && isCurrentlyLoaded)
			{
				Sound.UnloadAsset(asset);
			}
			Sound.LoadAsset(asset, () => pending--);
		}
		float elapsed = 0f;
		while (pending > 0 && elapsed < reloadTimeout)
		{
			elapsed += Time.unscaledDeltaTime;
			yield return null;
		}
		if (onReloaded != null)
		{
			onReloaded();
		}
	}

	/// <summary>
	/// The Fabric manager only loads the sound assets the configuration lists (and never answers
	/// for the others).
	/// </summary>
	private bool IsKnownAsset(string assetName)
	{
		if (string.IsNullOrEmpty(assetName))
		{
			return false;
		}
		if (!(soundManager is SoundManagerFabric))
		{
			return true;
		}
		ObnoNex.AppManager.DordaTo dordaTo = ObnoNex.AppManager.DordaTo.IsInstanceValid ? ObnoNex.AppManager.DordaTo.Instance : null;
		if (dordaTo == null || dordaTo.configuration == null || dordaTo.configuration.assetBundles == null)
		{
			return false;
		}
		List<SoundManagerFabric.AudioAssetData> sfxBundles = dordaTo.configuration.assetBundles.GetSFXBundles();
		return sfxBundles != null && sfxBundles.Exists(a => a != null && a.assetName == assetName);
	}

	public string[] GetLoadedAssetsNames()
	{
		return Sound.GetLoadedAssetsNames();
	}

	public IEnumerator PreLoadSoundEventLists(params string[] lists)
	{
		return Sound.PreLoadSoundEventLists(lists);
	}

	public void CleanUnusedLists()
	{
		Sound.CleanUnusedLists();
	}

	#endregion

	#region Mutes

	public void SetMusicMute(bool muted)
	{
		musicMuted = muted;
		PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, muted ? 0 : 1);
		if (CanApplyMutes())
		{
			Sound.SetMusicMute(muted);
		}
	}

	/// <summary>
	/// Muting sfx mutes the voice too (the Fabric manager does so on the mixer).
	/// </summary>
	public void SetSFXMute(bool muted)
	{
		sfxMuted = muted;
		PlayerPrefs.SetInt(SFX_ENABLED_KEY, muted ? 0 : 1);
		if (CanApplyMutes())
		{
			Sound.SetSFXMute(muted);
		}
	}

	public void SetVOMute(bool muted)
	{
		voMuted = muted;
		if (CanApplyMutes())
		{
			Sound.SetVOMute(muted);
		}
	}

	public void SetMasterMute(bool muted)
	{
		SetMusicMute(muted);
		SetSFXMute(muted);
	}

	public bool IsMusicMute()
	{
		return CanApplyMutes() ? Sound.IsMusicMute() : musicMuted;
	}

	public bool IsSFXMute()
	{
		return CanApplyMutes() ? Sound.IsSFXMute() : sfxMuted;
	}

	public bool IsVOMute()
	{
		return CanApplyMutes() ? Sound.IsVOMute() : voMuted;
	}

	private void ApplyMutes()
	{
		if (!CanApplyMutes())
		{
			return;
		}
		Sound.SetMusicMute(musicMuted);
		Sound.SetSFXMute(sfxMuted);
		if (!sfxMuted)
		{
			Sound.SetVOMute(voMuted);
		}
	}

	/// <summary>
	/// The Fabric manager mutes through the mixer groups of the master channels; without them
	/// (no mixer asset wired) the mutes are only remembered here.
	/// </summary>
	private bool CanApplyMutes()
	{
		if (!(soundManager is SoundManagerFabric))
		{
			return true;
		}
		return IsChannelWired(AudioMixerManager.ChannelType.MasterMusic)
			&& IsChannelWired(AudioMixerManager.ChannelType.MasterSfx)
			&& IsChannelWired(AudioMixerManager.ChannelType.MasterVO);
	}

	private bool IsChannelWired(AudioMixerManager.ChannelType type)
	{
		AudioMixerManager.AudioChannel channel = audioMixerManager.getChannel(type);
		return channel != null && channel.audioMixerGroup != null && channel.audioMixerGroup.audioMixer != null
			&& audioMixerManager.audioMixer != null;
	}

	#endregion

	#region 3D Audio

	public bool Enable3DAudio(GameObject listener)
	{
		return Sound.Enable3DAudio(listener);
	}

	public void Disable3DAudio(GameObject listener)
	{
		Sound.Disable3DAudio(listener);
	}

	#endregion
}
