using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

/// <summary>
/// Sends an audio event on Awake, Enable or Start, optionally only once ever per PlayerPrefs key,
/// and optionally repeating.
/// </summary>
public class SendAudioEvent : MonoBehaviour {
	public string audioEventName = string.Empty;
	public string keyForPlayerPrefs = string.Empty;
	public bool playOnAwake;
	public bool playOnEnable;
	public bool playOnStart;
	public bool sendAs3DEvent;
	public bool loop;
	public float delayLoop;
	protected GameObject cachedGO;
	private bool loopPending;
	private bool loopPaused;

	public void Awake()
	{
		this.cachedGO = this.gameObject;

		if (this.playOnAwake)
		{
			// cachedGO is assigned before playing from Awake, so the 3D send gets this object.
			this.PlaySound();
		}
	}

	public void Start()
	{
		if (this.playOnStart)
		{
			this.PlaySound();
		}
	}

	public void OnEnable()
	{
		if (this.playOnEnable || this.loopPaused)
		{
			this.loopPaused = false;
			this.PlaySound();
		}
	}

	public void PlaySound()
	{
			if(!string.IsNullOrEmpty(this.audioEventName)){
				if (!string.IsNullOrEmpty(this.keyForPlayerPrefs))
				{
					// A key value of 1 means already played; such an object never plays again,
					// loop included.
					if(PlayerPrefs.GetInt(keyForPlayerPrefs,0)==1){
						Debug.Log("SONIDO YA REPRODUCIDO Y REGISTRADO EN PLAYERPREFS CON TAG '"+ keyForPlayerPrefs+"'");
						return;
					}
				}
				if(this.sendAs3DEvent){
					AudioEventsBroadcaster.Send3DAudioEvent(this.audioEventName, this.cachedGO, MasterSoundManager.EventOption.PLAY);
				}else{
					AudioEventsBroadcaster.SendAudioEvent(this.audioEventName, MasterSoundManager.EventOption.PLAY);
				}
				if (!string.IsNullOrEmpty(this.keyForPlayerPrefs))
				{
					PlayerPrefs.SetInt(keyForPlayerPrefs,1);
				}
				if(loop && !this.loopPending){
					// Each loop pass re-checks the once-only key, so a looping sound with a key
					// plays just once; looping pauses while this object is disabled and ends
					// when it is destroyed.
					this.loopPending = true;
					Singleton<StarWarsUtils>.Instance.DoAfterSeconds(delayLoop, ()=>{
						this.loopPending = false;
						if (this == null) { return; }
						if (this.isActiveAndEnabled) { PlaySound(); } else { this.loopPaused = true; }
					});
				}
			}
	}
	
}
