/*
 * Keeps this object at a followed transform's position every frame and eases the animator's speed
 * toward a value taken from a curve.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Maps {

public class ProjectorBeamController : MonoBehaviour {
	public Animator myAnimator;
	public AnimationCurve speedCurve;
	public float maxDeltaSensibility;
	public float maxAnimatorSpeed;
	public float lerpPower;

	void Reset() {
		myAnimator = GetComponent< Animator >();
	}

	private Transform followedTransform;
	void Update() {
		if ( followedTransform != null ) {
			transform.position = followedTransform.position;
		}
	}

	public void FollowTransform( Transform t ) {
		followedTransform = t;
	}

	public void UpdateSpeed( float diff ) {
		// The input is scaled by maxDeltaSensibility before curve lookup, and the speed moves only
		// a fraction lerpPower times deltaTime toward the target each frame.
		myAnimator.speed = Mathf.Lerp( myAnimator.speed, speedCurve.Evaluate( diff / maxDeltaSensibility ) * maxAnimatorSpeed, lerpPower * Time.deltaTime );
	}	
}
}
