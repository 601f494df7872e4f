/*
 * Collects the ParticleSystemTiming components under this object, starts all their emission
 * schedules in Start and cancels them in OnDestroy.
 */
using UnityEngine;

namespace ObnoNex.Maps {

public class ParticlesTimer : MonoBehaviour {
	[Header("Particle Systems on scene")]
	[Space(5f)]
	private ParticleSystemTiming[] particlesTiming;

	void Reset() {
		particlesTiming = GetComponentsInChildren< ParticleSystemTiming >();
	}

	void OnDestroy() {
		CancelEmissions();
	}

	/// <summary>
	/// The array is private and not serialized, so at runtime it is null here and gets refilled
	/// from the children.
	/// </summary>
	void Start() {
		if ( particlesTiming == null ) {
			Reset();
		}
		ProgramEmissions();
	}

	void ProgramEmissions() {
		foreach ( ParticleSystemTiming particleTiming in particlesTiming ) {
			if ( particleTiming != null ) {
				particleTiming.ProgramEmit();
			}
		}
	}

	void CancelEmissions() {
		if ( particlesTiming != null ) {
			foreach ( ParticleSystemTiming particleTiming in particlesTiming ) {
				if ( particleTiming != null ) {
					particleTiming.CancelEmit();
				}
			}
		}
	}
}

}
