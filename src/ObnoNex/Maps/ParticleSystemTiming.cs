/*
 * Schedules a particle system to play, together with a 3D audio event, through the RenneZoUtils
 * singleton: once after firstEmission seconds, or repeatedly every emissionRate seconds after that
 * first delay. CancelEmit removes whichever schedule is pending.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Maps {

public class ParticleSystemTiming : MonoBehaviour {	
	[Header("Particle System timing info")]
	public ParticleSystem particle;
	public float firstEmission;
	public float emissionRate;
	public bool emitOnce;
	public string windAudioEvents;

	void Reset() {
		particle = GetComponent< ParticleSystem >();
	}

	public void ProgramEmit() {
		if ( emitOnce ) {
			Singleton< RenneZoUtils >.Instance.Invoke( this, Play, firstEmission, false ); 
		} else {
			Singleton< RenneZoUtils >.Instance.InvokeRepeating( this, Play, firstEmission, emissionRate ); 
		}
	}

	public void CancelEmit() {
		// this != null uses Unity's overloaded equality, which is false once the component has
		// been destroyed.
		if ( Singleton< RenneZoUtils >.IsInstanceValid && this != null ) {
			Singleton< RenneZoUtils >.Instance.CancelInvoke( this, Play );
		}
	}

	private void Play() {
		if ( particle != null ) { 
			particle.Play( true );
		}
		AudioEventsBroadcaster.Send3DAudioEvent( windAudioEvents, gameObject, MasterSoundManager.EventOption.PLAY );
	}
}

}
