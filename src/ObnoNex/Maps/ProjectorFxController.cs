/*
 * Places the projector origin in map-camera space at the screen point where the droid's projector
 * appears in the droid bay camera, and keeps the panels a set depth beyond a followed transform.
 * Nothing happens until Initialize has run and the DroidBayFSM singleton is valid. After
 * Initialize, an initial fill ramps the panel offset from 0 up to its prefab value and sets the
 * projection depth to the map camera's far clip plane.
 */
using ElmeNex.Core.Utils;
using ObnoNex.DroidBay;
using UnityEngine;

namespace ObnoNex.Maps {

public class ProjectorFxController : MonoBehaviour {
	[Header("Prefab References")]
	public Transform projectorPanels;

	[Header("Scene References")]
	[SerializeField] private Transform projectorOrigin;
	[SerializeField] private Transform droidProjector;
	[SerializeField] private Camera droidbayCamera;
	[SerializeField] private Camera mapCamera;

	[Header("Transform followed by panels")]
	public Transform projectorFollowed;

	[Header("Prefab Config")]
	public float planesZetaOffset;

	[SerializeField] private bool initialized;
	private Vector3 screenPositionFromDroidBay;
	private float projectorZetaOffset;
	private float timeOfInitialFill;
	private float currentFillTime;
	private float initialPlanesZetaOffset;
	private bool initialFill;

	void Awake() {
		// Keeps the prefab offset as the target of the initial fill.
		initialPlanesZetaOffset = planesZetaOffset;
	}

	void Start() {
		if ( Singleton< DroidBayFSM >.IsInstanceValid ) {
			droidProjector = Singleton< DroidBayFSM >.Instance.CurrentMemoryData.memoryDroid.projectorPoint.transform;
		}
	}

	private void UpdateProjectorValues() {
		currentFillTime += Time.deltaTime;
		// With a fill time of 2 seconds, the offset reaches 25% of its prefab value after 0.5
		// seconds; a fill time of 0 makes the ratio infinite, Lerp clamps it to 1, and the fill
		// ends in one frame.
		planesZetaOffset = Mathf.Lerp( 0.0f, initialPlanesZetaOffset, currentFillTime / timeOfInitialFill );
		projectorZetaOffset = mapCamera.farClipPlane;
		
		if ( currentFillTime >= timeOfInitialFill ) {
			initialFill = false;
		}
	}

	void Update() {
		if ( ! initialized || ! Singleton< DroidBayFSM >.IsInstanceValid ) {
			return;
		}

		if ( initialFill ) {
			UpdateProjectorValues();
		}

		// Depth stays 0 until the first fill frame sets it to the far clip plane.
		screenPositionFromDroidBay = droidbayCamera.WorldToScreenPoint( droidProjector.position );
		projectorOrigin.position   = mapCamera.ScreenToWorldPoint( new Vector3( screenPositionFromDroidBay.x, screenPositionFromDroidBay.y, projectorZetaOffset ) );
		projectorPanels.position   = new Vector3( projectorPanels.position.x, projectorPanels.position.y, projectorFollowed.position.z + planesZetaOffset );	
	}

	public void Initialize( Camera _droidbayCamera, Camera _mapCamera, Transform _projectorFollowed, Transform _droidProjector, float _timeOfInitialFill ) {
		droidProjector 	   = _droidProjector;
		droidbayCamera 	   = _droidbayCamera;
		mapCamera 		   = _mapCamera;
		projectorFollowed  = _projectorFollowed;
		timeOfInitialFill = _timeOfInitialFill;
		initialized   = true;
		initialFill = true;
	}
}

}
