/*
 * Wraps a Unity AudioMixer. Each AudioChannel, filled in the inspector, pairs a channel type with
 * a mixer group and the name of that group's exposed volume parameter. Volume calls map a 0..1
 * level onto the mixer range, and muting drives that value to the minimum. Snapshot calls blend to
 * a snapshot found by its configured name and record which one was chosen, so callers can ask for
 * it later.
 */
using UnityEngine;
using System;
using UnityEngine.Audio;

public class AudioMixerManager : MonoBehaviour 
{
	#region Audio Mixer

    [Space(10f)]
    public AudioMixer audioMixer;

    #endregion

    #region Channels

    [Header("Channels")]
    [Space(5f)]
    public AudioChannel masterChannel;
    public AudioChannel masterSfxChannel;
    public AudioChannel masterMusicChannel;
    public AudioChannel musicChannel;
    public AudioChannel boardSfxChannel;
	public AudioChannel slowMoChannel;
	public AudioChannel uiChannel;
	public AudioChannel sfxChannel;
    public AudioChannel masterVoChannel;
    public AudioChannel voChannel;
    #endregion

    #region Snapshots

    [Header("Snapshots")]
    [Space(5f)]
    public float transitionTime = 0.1f;
    public string defaultSnapshotName;
    public string pauseSnapshotName;
    public string slowMotionSnapshotName;
    public string voSnapshotName;
    public string uiSnapshotName;

    protected string currentSnapshotName;

    #endregion

    #region Private Fields

    /// <summary>
    /// minVolume is both the value SetVolume writes for a level of 0 and the exact value IsMuted
    /// tests for.
    /// </summary>
    protected const float minVolume = -80.00f;
    protected const float defVolume = 00.00f;
    protected const float maxVolume = 20.00f;

    private GameObject container3dListener;

    /// <summary>
    /// Set only by the ChangeTo methods; until one of them runs it holds Default, the enum's first
    /// value.
    /// </summary>
    private SnapshotType currentSnapshot;

    #endregion

    #region Properties

    /// <summary>
    /// Each snapshot property looks its snapshot up by name on every read; nothing is cached.
    /// </summary>
    protected AudioMixerSnapshot DefaultSnapshot
    {
        get
        {
            return this.audioMixer.FindSnapshot(this.defaultSnapshotName);
        }
    }

    protected AudioMixerSnapshot PauseSnapshot
    {
        get
        {
            return this.audioMixer.FindSnapshot(this.pauseSnapshotName);
        }
    }

    protected AudioMixerSnapshot SlowMotionSnapshot
    {
        get
        {
            return this.audioMixer.FindSnapshot(this.slowMotionSnapshotName);
        }
    }

    protected AudioMixerSnapshot VOSnapshot
    {
        get
        {
            return this.audioMixer.FindSnapshot(this.voSnapshotName);
        }
    }

    protected AudioMixerSnapshot UISnapshot
    {
        get
        {
            return this.audioMixer.FindSnapshot(this.uiSnapshotName);
        }
    }

    #endregion

    #region Unity Callbacks

    private void Awake()
    {
        this.currentSnapshotName = this.defaultSnapshotName;
    }

    protected void OnDestroy()
    {
        this.StopAllCoroutines();
    }

    #endregion

    #region Enums

    public enum ChannelType {Master, SFX, MasterMusic, Music, BoardSfx, slowMo, UI, MasterSfx, MasterVO, VO}

    public enum SnapshotType { Default, Pause, SlowMotion, VO, UI }

    #endregion

    #region AudioChannel

    /// <summary>
    /// Serializable so the inspector can fill each channel field; volumeParameter names the exposed
    /// mixer parameter that SetVolume writes and GetVolume reads.
    /// </summary>
    [Serializable]
    public class AudioChannel
    {
		public ChannelType type;
		public AudioMixerGroup audioMixerGroup;
		public string volumeParameter;
    }
	#endregion	

	#region Public methodsŠ

	/// <summary>
	/// Maps a channel type to its field; every enum value has a case, and any other cast value
	/// falls back to masterChannel.
	/// </summary>
	public AudioChannel getChannel(ChannelType _type){
		switch(_type){
		case ChannelType.Master:
			return masterChannel;
		case ChannelType.MasterMusic:
			return masterMusicChannel;
		case ChannelType.Music:
			return musicChannel;
		case ChannelType.MasterSfx:
			return masterSfxChannel;
		case ChannelType.BoardSfx:
			return boardSfxChannel;
		case ChannelType.slowMo:
			return slowMoChannel;
		case ChannelType.UI:
			return uiChannel;
		case ChannelType.SFX:
			return sfxChannel;
		case ChannelType.MasterVO:
			return masterVoChannel;
		case ChannelType.VO:
			return voChannel;
		default:
			return masterChannel;
		}
	}

	/// <summary>
	/// Compares against each channel's mixer group name in a fixed order and returns the first
	/// match; an unmatched name also returns masterChannel. Every channel and its audioMixerGroup
	/// must be assigned, because each comparison reads .name.
	/// </summary>
	public AudioChannel GetChannelByAudioMixerGroupName(string audioMixerGroupName)
	{
		if (audioMixerGroupName == masterChannel.audioMixerGroup.name)
		{
			return masterChannel;
		}
		else if (audioMixerGroupName == masterMusicChannel.audioMixerGroup.name)
		{
			return masterMusicChannel;
		}
		else if (audioMixerGroupName == musicChannel.audioMixerGroup.name)
		{
			return musicChannel;
		}
		else if (audioMixerGroupName == masterSfxChannel.audioMixerGroup.name)
		{ 
			return masterSfxChannel;
		}
		else if (audioMixerGroupName == boardSfxChannel.audioMixerGroup.name)
		{ 
			return boardSfxChannel;
		}
		else if (audioMixerGroupName == slowMoChannel.audioMixerGroup.name)
		{ 
			return slowMoChannel;
		}
		else if (audioMixerGroupName == uiChannel.audioMixerGroup.name)
		{ 
			return uiChannel;
		}
		else if (audioMixerGroupName == sfxChannel.audioMixerGroup.name)
		{
			return sfxChannel;
		}		
		else if (audioMixerGroupName == masterVoChannel.audioMixerGroup.name)
		{
			return masterVoChannel;
		}
		else if (audioMixerGroupName == voChannel.audioMixerGroup.name)
		{
			return voChannel;
		}
		return masterChannel;
	}

    /// <summary>
    /// Mute drives the master channel to minVolume; unmute sets it to defVolume, not back to the
    /// level it held before.
    /// </summary>
    public void SetMuteAll(bool muted)
    {
		SetVolume(ChannelType.Master, muted ? 0 : 1);
    }

	/// <summary>
	/// Mathf.Lerp clamps volume_01 to 0..1 and maps it linearly, so 0 → -80, 0.5 → -40, 1 → 0. The
	/// value is written to the mixer of the channel's own group, reached through
	/// channel.audioMixerGroup.
	/// </summary>
	public void SetVolume(ChannelType channelType, float volume_01)
	{
		AudioChannel channel = getChannel(channelType);
		float volume = Mathf.Lerp(minVolume, defVolume, volume_01);
		channel.audioMixerGroup.audioMixer.SetFloat(channel.volumeParameter, volume);
	}

	/// <summary>
	/// Returns the raw mixer value, not a 0..1 level, read through the audioMixer field. If the
	/// parameter isn't found, it logs an error and returns whatever GetFloat left in volume.
	/// </summary>
	public float GetVolume(ChannelType channelType)
	{
		float volume = 1;
		AudioChannel channel = getChannel(channelType);
		if (!this.audioMixer.GetFloat(channel.volumeParameter, out volume))
		{
			Debug.LogError("SoundManager: Parameter Not Found");
		}
		return volume;
	}

    public void SetMute(ChannelType channelType, bool muted)
    {
        this.SetVolume(channelType, muted ? 0 : 1);
    }

	/// <summary>
	/// Exact float comparison works because SetVolume with 0 yields exactly minVolume; any other
	/// level, such as 0.001 (→ -79.92), counts as not muted.
	/// </summary>
	public bool IsMuted(ChannelType channelType)
	{
		return GetVolume(channelType) == minVolume;
	}

	public void ChangeToDefaultSnaposhot()
    {
        // TransitionTo blends over transitionTime seconds, but currentSnapshot changes at once, so
        // it reports the target even mid-blend. The other ChangeTo methods work the same way.
        this.DefaultSnapshot.TransitionTo(this.transitionTime);
        this.currentSnapshot = SnapshotType.Default;
    }

    public void ChangeToPausetSnaposhot()
    {
        this.PauseSnapshot.TransitionTo(this.transitionTime);
        this.currentSnapshot = SnapshotType.Pause;
    }
    
    public void ChangeToSlowMotionSnaposhot()
    {
        this.SlowMotionSnapshot.TransitionTo(this.transitionTime);
        this.currentSnapshot = SnapshotType.SlowMotion;
    }

    public void ChangeToVOSnaposhot()
    {
        this.VOSnapshot.TransitionTo(this.transitionTime);
        this.currentSnapshot = SnapshotType.VO;
    }
    
    public void ChangeToUISnaposhot()
    {
        this.UISnapshot.TransitionTo(this.transitionTime);
        this.currentSnapshot = SnapshotType.UI;
    }

    public SnapshotType GetCurrentSnapshot()
    {
        return this.currentSnapshot;
    }

    public bool IsSnapshotEnabled(SnapshotType type)
    {
        // Enum Equals compares values, so this is true only for the snapshot last chosen through a
        // ChangeTo method.
        return this.currentSnapshot.Equals(type);
    }
	#endregion
}
