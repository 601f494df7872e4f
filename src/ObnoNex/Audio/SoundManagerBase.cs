/*
 * Defines the abstract back end that MasterSoundManager calls for every audio operation: asset
 * loading, playback, music states, mutes and the 3D listener. In the MasterSoundManager code
 * shown, Init is called once before the first use, and the reload flow counts a reload as finished
 * only through LoadAsset's callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// What MasterSoundManager asks of a sound back end (Fabric or plain Unity): loading audio assets,
/// playing, stopping and switching events, music states, 3D events, mutes and the listener.
/// </summary>
public abstract class SoundManagerBase : MonoBehaviour
{
	protected MasterSoundManager _owner;

	#region Initialization and assets

	public abstract void Init();

	/// <summary>
	/// OnLoaded is the only completion signal that ForceReloadSoundAssets counts. If an
	/// implementation never calls it, that reload waits out reloadTimeout.
	/// </summary>
	public abstract void LoadAsset(string assetName, Action OnLoaded = null);

	public abstract void UnloadAsset(string assetName);

	/// <summary>
	/// The return value says whether the asset was ever loaded, and currentlyLoaded says whether it
	/// still is. MasterSoundManager unloads before reloading only when both are true.
	/// </summary>
	public abstract bool wasAssetLoaded(string assetName, out bool currentlyLoaded);

	public abstract string[] GetLoadedAssetsNames();

	public abstract IEnumerator PreLoadSoundEventLists(params string[] lists);

	public abstract void CleanUnusedLists();

	#endregion

	#region Events

	public abstract void SendSoundEvent(string eventName, MasterSoundManager.EventOption option, Action OnFinish = null);

	public abstract void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option);

	public abstract void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option);

	public abstract void ChangeMusicState(string stateName, MasterSoundManager.EventOption option, Action OnFinish = null);

	public abstract bool IsPlaying(string eventname);

	public abstract float GetAudioTime(string audioName);

	/// <summary>
	/// When this returns false, MasterSoundManager runs a finish callback itself on the next frame
	/// instead of handing it to SendSoundEvent.
	/// </summary>
	public abstract bool ExistAudioEvent(string eventName);

	#endregion

	#region Mutes and listener

	public abstract void SetMasterMute(bool muted);

	public abstract void SetMusicMute(bool muted);

	public abstract void SetSFXMute(bool muted);

	public abstract void SetVOMute(bool muted);

	public abstract bool IsMusicMute();

	public abstract bool IsSFXMute();

	public abstract bool IsVOMute();

	public abstract bool Enable3DAudio(GameObject listener);

	public abstract void Disable3DAudio(GameObject listener);

	#endregion
}
