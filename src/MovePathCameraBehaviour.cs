/*
 * Moves a camera along a camera path by keeping one distance, T_CurrentDistance, and passing it to
 * the path animator as a fraction of the path length. Finger events from the input manager
 * singleton turn drags into distance steps that meet resistance past T_MinDistance and
 * T_maxDistance. While no finger is down, Update applies inertia or speed-based drift and springs
 * the distance back inside those limits. Automatic moves to a distance or a level node run as a
 * coroutine lerp that a touch can interrupt, or as a DOTween tween; both report through
 * OnAutoMovingEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine;

public class MovePathCameraBehaviour : MonoBehaviour {
	public enum AxisType {
		X = 0,
		Y = 1,
		Z = 2
	}

	[Header("References")]
	public CameraPathAnimator pathAnimator;

	[Space(5f)]
	[Header("Traslation Settings")]
	public bool isTranslation;
	public bool inverseTranslation;
	public AxisType AxisTranslation;
	public bool keepPrefabMinDistance;
	public bool isEnable;
	public bool horizontalInput;
	public bool inverseInput;
	public bool speedBasedScrollDrag;
	public float speedBasedDecayTime;
	public bool touching;

	/// <summary>
	/// Unit axis chosen from AxisTranslation in InitComponent; it only scales the translation
	/// vectors that StartTouching and EndTouching return.
	/// </summary>
	private Vector3 T_Axis;
	/// <summary>
	/// Distance along the path in path units; UpdateDisplacement keeps it between 0 and the path
	/// length, but SetCameraAtDistance, SetCameraAtLevel and the tween write it unclamped.
	/// </summary>
	public float T_CurrentDistance;
	/// <summary>
	/// Last nonzero drag step, reused as coasting velocity after release when speedBasedScrollDrag
	/// is off.
	/// </summary>
	private float T_inertia;
	private float T_delta;
	private float T_displacement;
	private bool isAutoMoving;
	private float diffTime;
	private bool disableByUI;
	private bool wasFingerUp;
	private int pathDisableLock;
	private bool isInitialized;
	private float lastCameraPosition;
	/// <summary>
	/// Distance change per second since the previous LateUpdate, covering dragging, drift, the
	/// coroutine and the tween alike.
	/// </summary>
	private float speed;
	private float speedDamped;
	private float speedVel;
	private Tweener autoMoveTween;
	private float initialDistance;
	private float currentTime;

	public float T_sensibility 			= 25f;
	public float T_sensibilityBorders 	= 1.25f;
	public float T_springBackSpeed 		= 1f;
	public float T_MinDistance 			= -100f;
	public float T_maxDistance 			= 100f;
	public float T_inertiaDamp 			= 100f;

	/// <summary>
	/// Vector2.zero means there is no previous finger sample, so the next move only records a
	/// position.
	/// </summary>
	private Vector2 lastPosition = Vector2.zero;
	private float lastTime = -1f;

	public float DiffTime {
		// Frame change of the animator's currentTime divided by Time.deltaTime, giving a
		// per-second rate; it stays 0 until Update has run twice.
		get { return diffTime / Time.deltaTime; }
	}

	public static event Action< bool > OnAutoMovingEnded;
	public static event Action OnMovingStarting;

	void Awake() {
		// Starts disabled; Update and touch handling stay off until the component is enabled, for
		// example by EnablePathBehaviour.
		enabled = false;
	}

	public void InitComponent() {
		if ( isInitialized ) {
			return;
		}

		pathAnimator = FindObjectOfType< CameraPathAnimator >();
		if ( pathAnimator != null ) {
			float minDistance = 0f;
			float maxPathLength = pathAnimator.cameraPath.pathLength;
			List< MapNodesSetting > nodesSettings = Singleton< DordaTo >.Instance.configuration.progression.ProgressionData.mapNodesSettings;
			for ( int i = 0; i < nodesSettings.Count; i++ ) {
				// A map node setting whose name matches the path drawer's and has a positive
				// maxPathLength overrides the animator's path length.
				if ( nodesSettings[i].name == Singleton< MapController >.Instance.pathDrawer.name && nodesSettings[i].maxPathLength > 0f ) {
					maxPathLength = nodesSettings[i].maxPathLength;
				}
			}

			switch ( AxisTranslation ) {
				case AxisType.X:
					T_Axis = Vector3.right;
					break;
				case AxisType.Y:
					T_Axis = Vector3.up;
					break;
				case AxisType.Z:
					T_Axis = Vector3.forward;
					break;
			}

			// minDistance is always 0, so the lower limit becomes the path start unless the prefab
			// value is kept.
			if ( ! keepPrefabMinDistance ) {
				T_MinDistance = minDistance;
			}

			pathAnimator.animationObject = Singleton< MapController >.Instance.cameraMap.transform;
			// Seek takes a fraction of the path: distance 50 on a path of length 200 seeks to
			// 0.25.
			pathAnimator.Seek( T_CurrentDistance / pathAnimator.cameraPath.pathLength );
			// Set only once an animator is found, so Update keeps retrying InitComponent while
			// pathAnimator is null.
			isInitialized = true;
		}
	}

	public void SetMaxDistance( int level ) {
		float nodeDistance = Singleton< DordaTo >.Instance.configuration.progression.GetNodeDistance( Singleton< DordaTo >.Instance.memoryCard.user.GetCurrentMap(), level - 1 );
		// The limit only grows: a node distance below the current T_maxDistance leaves it
		// unchanged.
		if ( nodeDistance >= T_maxDistance ) {
			T_maxDistance = nodeDistance;
		}
	}

	public void SetCameraAtDistance( float distance ) {
		T_CurrentDistance = distance;
	}

	public void SetCameraAtLevel( int level ) {
		float nodeDistance = Singleton< DordaTo >.Instance.configuration.progression.GetNodeDistance( Singleton< DordaTo >.Instance.memoryCard.user.GetCurrentMap(), level );
		T_CurrentDistance = nodeDistance;
	}

	void OnEnable() {
		SuscribeTouch();
	}

	void OnDisable() {
		DesuscribeTouch();
	}

	void OnDestroy() {
		StopAllCoroutines();
	}

	private void SuscribeTouch() {
		Singleton< GeneraInputManager >.Instance.FingerMove 		+= HandleFingerMove;
		Singleton< GeneraInputManager >.Instance.FingerStationary 	+= HandleFingerStationary;
		Singleton< GeneraInputManager >.Instance.FingerDown 		+= HandleFingerDown;
		Singleton< GeneraInputManager >.Instance.FingerUp 			+= HandleFingerUp;
	}

	private void DesuscribeTouch() {
		if ( Singleton< GeneraInputManager >.IsInstanceValid ) {
			Singleton< GeneraInputManager >.Instance.FingerMove 		-= HandleFingerMove;
			Singleton< GeneraInputManager >.Instance.FingerStationary 	-= HandleFingerStationary;
			Singleton< GeneraInputManager >.Instance.FingerDown 		-= HandleFingerDown;
			Singleton< GeneraInputManager >.Instance.FingerUp 			-= HandleFingerUp;
		}
	}

	void Update() {
		if ( pathAnimator != null ) {
			// With no finger down, the animator is sought to the current distance before
			// EndTouching changes it, so each frame's drift reaches the animator on the next
			// frame.
			if ( ! touching ) {
				pathAnimator.Seek( T_CurrentDistance / pathAnimator.cameraPath.pathLength );
				EndTouching( T_Axis, T_delta, T_inertiaDamp, T_sensibility, T_sensibilityBorders, T_springBackSpeed, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_displacement, ref T_inertia );
			}
			if ( lastTime != -1f ) {
				diffTime = pathAnimator.currentTime - lastTime;
			}
			lastTime = pathAnimator.currentTime;
		} else if ( ! isInitialized ) {
			Singleton< DordaTo >.Instance.apteligentController.SendBreadCrum( "Move Camera Behaviour is not Initializated" );
			InitComponent();
		}
		speed = ( T_CurrentDistance - lastCameraPosition ) / Time.deltaTime;
	}

	void LateUpdate() {
		lastCameraPosition = T_CurrentDistance;
	}

	private void HandleFingerUp( InputFingerEventArgs obj ) {
		if ( isEnable ) {
			lastPosition = obj.fingerEvent.Position;
			touching = false;
			disableByUI = false;
			wasFingerUp = true;
			// Seeds the speed-based drift with the drag speed at the moment of release.
			speedDamped = speed;
		}
	}

	private void HandleFingerDown( InputFingerEventArgs obj ) {
		if ( isEnable ) {
			wasFingerUp = false;
			// A press on an object whose transform string contains MissionContainer blocks
			// dragging until the finger lifts, and leaves any auto move running.
			if ( obj.fingerEvent.Hit.transform != null && obj.fingerEvent.Hit.transform.ToString().Contains( "MissionContainer" ) ) {
				disableByUI = true;
				return;
			}
			isAutoMoving = false;
			// Cleared so the first move of this press only records a start point.
			lastPosition = Vector2.zero;
			touching = true;
		}
	}

	private void HandleFingerStationary( InputFingerEventArgs obj ) {
		if ( ! isEnable || disableByUI ) {
			return;
		}
		FingerTouching( obj );
		// Holding still drops inertia, so releasing after a pause does not coast.
		T_inertia = 0f;
	}

	private void HandleFingerMove( InputFingerEventArgs obj ) {
		if ( disableByUI ) {
			return;
		}
		// A move that arrives after a finger up and before a new finger down is dropped once.
		if ( wasFingerUp ) {
			wasFingerUp = false;
			return;
		}
		FingerTouching( obj );
		if ( isEnable && OnMovingStarting != null ) {
			OnMovingStarting();
		}
	}

	private void FingerTouching( InputFingerEventArgs obj ) {
		if ( ! isEnable ) {
			return;
		}

		isAutoMoving = false;
		if ( lastPosition != Vector2.zero && isTranslation ) {
			if ( horizontalInput ) {
				if ( inverseInput ) {
					T_delta = -lastPosition.x + obj.fingerEvent.Position.x;
				} else {
					// Without inverseInput the delta is previous minus current: a drag from y 500
					// to y 400 gives +100.
					T_delta = lastPosition.x - obj.fingerEvent.Position.x;
				}
			} else if ( inverseInput ) {
				T_delta = -lastPosition.y + obj.fingerEvent.Position.y;
			} else {
				T_delta = lastPosition.y - obj.fingerEvent.Position.y;
			}
			T_delta = inverseTranslation ? T_delta * -1f : T_delta;
			pathAnimator.Seek( T_CurrentDistance / pathAnimator.cameraPath.pathLength );
			// The delta is divided by screen height even for horizontal input: 108 pixels on a
			// 1080-pixel screen is 0.1, which with sensibility 25 moves 2.5 units.
			StartTouching( T_Axis, T_delta / Screen.height, T_sensibility, T_sensibilityBorders, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_inertia );
		}
		lastPosition = obj.fingerEvent.Position;
	}

	public void DisablePathBehaviour( object Sender ) {
		pathDisableLock++;
		// Each disable needs a matching enable: two disables and one enable leave the lock at 1
		// and the component disabled; extra enables clamp it back to 0.
		if ( pathDisableLock > 0 ) {
			enabled = false;
		}
	}

	public void EnablePathBehaviour( object Sender ) {
		pathDisableLock--;
		if ( pathDisableLock <= 0 ) {
			pathDisableLock = 0;
			enabled = true;
		}
	}

	private Vector3 StartTouching( Vector3 axis, float delta, float sensibility, float sensibilityBorders, float minDistance, float maxDistance, ref float currentDistance, ref float inertia ) {
		float step = 0f;
		Vector3 translation = Vector3.zero;
		speedDamped = 0f;
		speedVel = 0f;

		// Near a limit the step shrinks as overshoot grows: with max 100, delta 0.1 and
		// sensibilityBorders 1.25, distance 99 gives t = 1/0.875, clamped to 1, so the step is
		// 0.125, while distance 110 gives t = 1/10.125, a step of about 0.012.
		if ( currentDistance + delta * sensibility >= maxDistance ) {
			step = Mathf.Lerp( 0f, delta * sensibilityBorders, 1f / Mathf.Abs( currentDistance + delta * sensibilityBorders - maxDistance ) );
		} else if ( currentDistance + delta * sensibility <= minDistance ) {
			step = Mathf.Lerp( 0f, delta * sensibilityBorders, 1f / Mathf.Abs( currentDistance - delta * sensibilityBorders - minDistance ) );
		} else {
			step = delta * sensibility;
		}

		translation = new Vector3( step * axis.x, step * axis.y, step * axis.z );
		currentDistance = currentDistance + step;
		UpdateDisplacement( currentDistance );
		if ( step != 0f ) {
			inertia = step;
		}
		return translation;
	}

	private Vector3 EndTouching( Vector3 axis, float delta, float inertiaDamp, float sensibility, float sensibilityBorders, float springBackSpeed, float minDistance, float maxDistance, ref float currentDistance, ref float displacement, ref float inertia ) {
		Vector3 translation = Vector3.zero;

		// Past a limit, inertia is dropped and the distance springs back: sensibility 25, max 100
		// and distance 110 give Lerp(-25, 0, 1/35) ≈ -24.3, then scaled by deltaTime and
		// springBackSpeed.
		if ( currentDistance > maxDistance ) {
			displacement = Mathf.Lerp( -sensibility, 0f, 1f / Mathf.Abs( currentDistance + sensibility - maxDistance ) ) * Time.deltaTime * springBackSpeed;
			inertia = 0f;
			speedDamped = 0f;
			speedVel = 0f;
		} else if ( currentDistance < minDistance ) {
			displacement = Mathf.Lerp( sensibility, 0f, 1f / Mathf.Abs( currentDistance - sensibility - minDistance ) ) * Time.deltaTime * springBackSpeed;
			inertia = 0f;
			speedDamped = 0f;
			speedVel = 0f;
		} else if ( ! speedBasedScrollDrag ) {
			// With the default inertiaDamp of 100, any frame longer than 0.01 s pushes the Lerp
			// factor to 1 and zeroes inertia at once.
			inertia = Mathf.Lerp( inertia, 0f, Time.deltaTime * inertiaDamp );
			displacement = inertia * sensibility * Time.deltaTime;
		} else {
			// speedDamped eases to 0 over roughly speedBasedDecayTime seconds, carrying the
			// release speed on as drift.
			speedDamped = Mathf.SmoothDamp( speedDamped, 0f, ref speedVel, speedBasedDecayTime );
			displacement = speedDamped * Time.deltaTime;
		}

		translation = new Vector3( displacement * axis.x, displacement * axis.y, displacement * axis.z );
		currentDistance = currentDistance + displacement;
		UpdateDisplacement( currentDistance );
		return translation;
	}

	public void UpdateDisplacement( float distance ) {
		if ( pathAnimator == null || pathAnimator.cameraPath == null ) {
			T_CurrentDistance = 0f;
			if ( pathAnimator == null ) {
				Singleton< DordaTo >.Instance.apteligentController.SendBreadCrum( "MovePathCameraBehaviour : pathAnimator is null" );
			} else if ( pathAnimator.cameraPath == null ) {
				Singleton< DordaTo >.Instance.apteligentController.SendBreadCrum( "MovePathCameraBehaviour : pathAnimator.cameraPath is null" );
			}
		} else {
			// Clamps to the whole path, not to T_MinDistance and T_maxDistance, so the drag limits
			// can be overshot and then sprung back from.
			T_CurrentDistance = Mathf.Clamp( distance, 0f, pathAnimator.cameraPath.pathLength );
		}
	}

	public void StartAutoMove( float destination, float movingTime = 1f ) {
		initialDistance = T_CurrentDistance;
		currentTime = 0f;
		StartCoroutine( AutoMoving( destination, movingTime ) );
	}

	public void StartAutoMove( int level, float movingTime = 1f, bool speedInsteadOfTime = false ) {
		float destination = Singleton< DordaTo >.Instance.configuration.progression.GetNodeDistance( Singleton< DordaTo >.Instance.memoryCard.user.GetCurrentMap(), level );
		if ( speedInsteadOfTime ) {
			// Here movingTime is read as a speed and turned into a duration: 300 units at speed
			// 100 take 3 seconds.
			movingTime = ( destination - T_CurrentDistance ) / movingTime;
		}
		StartAutoMove( destination, movingTime );
	}

	private IEnumerator AutoMoving( float destination, float movingTime ) {
		isAutoMoving = true;
		currentTime = 0f;
		// A touch clears isAutoMoving, which ends the loop on its next pass without snapping to
		// the destination.
		while ( currentTime < movingTime && isAutoMoving ) {
			UpdateDisplacement( Mathf.Lerp( initialDistance, destination, currentTime / movingTime ) );
			pathAnimator.Seek( T_CurrentDistance / pathAnimator.cameraPath.pathLength );
			currentTime += Time.deltaTime;
			yield return null;
		}

		if ( isAutoMoving ) {
			UpdateDisplacement( destination );
		}

		if ( OnAutoMovingEnded != null ) {
			// Passes true when a touch interrupted the move.
			OnAutoMovingEnded( ! isAutoMoving );
		}
	}

	public void StartAutoMoveTween( int levelIndex, float movingTime = 1f, bool speedInsteadOfTime = false, Ease ease = Ease.InOutQuad ) {
		float distance = Singleton< DordaTo >.Instance.configuration.progression.GetNodeDistance( Singleton< DordaTo >.Instance.memoryCard.user.GetCurrentMap(), levelIndex );
		StartAutoMoveTween( distance, movingTime, speedInsteadOfTime, ease );
	}

	public void StartAutoMoveTween( float distance, float movingTime = 1f, bool speedInsteadOfTime = false, Ease ease = Ease.InOutQuad ) {
		if ( autoMoveTween != null ) {
			// Kill(false) stops the previous tween without completing it, so its OnComplete does
			// not fire.
			autoMoveTween.Kill( false );
		}

		// The setter writes T_CurrentDistance directly and Update's Seek displays it; with
		// speed-based timing, movingTime is read as units per second.
		autoMoveTween = DOTween.To( () => T_CurrentDistance, x => T_CurrentDistance = x, distance, movingTime )
			.SetSpeedBased( speedInsteadOfTime )
			.SetEase( ease )
			.OnComplete( () => {
				if ( OnAutoMovingEnded != null ) {
					OnAutoMovingEnded( ! isAutoMoving );
				}
			} );
	}
}
