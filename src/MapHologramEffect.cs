/*
 * Plays a map "hologram scan" as a flow step and then keeps a projector effect running. Action
 * starts three things: a coroutine that initialises the path nodes after a short delay, the scan,
 * and, if enabled, a spawned projector effect. The scan coroutine advances a normalised timer each
 * frame and lerps several values from zero: the camera's far clip plane, the shader "_Distance" on
 * the floor and building materials, and the falloff of base and heroic buttons. When the timer
 * reaches 1, the final values are written and the step reports completion. The droid projector
 * beam then starts, along with an endless coroutine that keeps adjusting far plane, floor fade and
 * beam speed while the camera moves.
 */
using ElmeNex.Core.Utils;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using System.Collections;
using UnityEngine;

public class MapHologramEffect : FlowAction {

	#region SERIALIZABLE VARIABLES

	[Header ("Scanning Settings")]
	public float minHologramFadeDistance = 5f;
	/// <summary>
	/// Seconds the scan takes. Each frame divides by it to advance the 0..1 scan timer, and the
	/// projector effect receives the same duration.
	/// </summary>
	public float timeToFillMap;
	/// <summary>
	/// End value of the lerped "_Distance" during the scan. Finishing replaces it with
	/// maxHologramDistance.
	/// </summary>
	public float maxHologramFloorDistance = 85f;
	/// <summary>
	/// Written to every floor and building "_Distance" once the scan finishes.
	/// </summary>
	public float maxHologramDistance;
	public float percentAtStartMoving;

	[Header ("Moving Settings")]
	public float distanceCameraFromBase = 7.5f;
	public float timeToMoveToNextBase = 1f;
	public float timeToSeeBaseAnimation = 1f;

	[Header ("Scanning References")]
	public MeshRenderer[] buildsRenderer;


	[Header ("Projector Settings")]
	public bool isProjectorEnabled = true;
	/// <summary>
	/// Ceiling that ProjectorUpdate grows the far clip plane toward after the scan.
	/// </summary>
	public float finalFarPlane = 300f;

	[Header ("Projector References")]
	public GameObject projectorFxPrefab;
	public Transform droidProjector;
	public MeshRenderer floorRenderer;

	[Header ("Init Nodes Settings")]
	private float delay = 0.3f;

	#endregion

	#region PUBLIC VARIABLES

	[HideInInspector] public Vector3 cameraPosition;
	[HideInInspector] public bool movingWasFinished;

	public ProjectorBeamController projectorBeam;
	/// <summary>
	/// Maps the camera's current path distance to the floor fade distance while the projector runs.
	/// </summary>
	public AnimationCurve maxFadeDistanceHologramCurve;

	#endregion

	#region PRIVATE METHODS FOR SCANNING

	private bool isScanning;
	private bool scanningWasFinished;
	private float scanningTimer;
	/// <summary>
	/// Far clip plane captured at scan start. It is the lerp target and is restored exactly when
	/// the scan ends.
	/// </summary>
	private float farPlane;
	private float currentFarPanel;
	private float currentFloorHologramDistance;
	/// <summary>
	/// Original floor "_FadeDistance", or 177 if the shader lacks it. It is restored on the
	/// buildings at scan end.
	/// </summary>
	private float maxHologramFadeDistance;
	private PlanetLevelButton[] bases;
	private HeroicLevelButton[] heroics;
	/// <summary>
	/// Falloff of the first base, used as the shared target for every base and heroic button. It
	/// stays 0 when there are no bases.
	/// </summary>
	private float baseFinalFallof;

	#endregion

	#region PRIVATE METHODS FOR PROYECTOR EFFECT

	private GameObject projectorFxInstance;
	private ProjectorFxController projectorFx;

	/// <summary>
	/// Last fade distance written, so the material is only touched when the curve output changes.
	/// </summary>
	private float fadeDistance;

	#endregion

	#region FLOW METHODS

	protected override void Init () { }

	protected override IEnumerator CheckCondition (System.Action <bool> hasToRun) {

		hasToRun (true);

		yield return null;
	}

	protected override void Action () {

		// Node init runs in parallel with the scan, not before it.
		StartCoroutine (InitNodesAction ());

		InitScanning ();

		if (isProjectorEnabled) { InitProjectorFx (); }	
	}

	#endregion

	#region PRIVATE METHODS FOR INIT NODES

	private IEnumerator InitNodesAction () {

		// With the 0.3 s delay, nodes are initialised about 0.3 s after the scan begins.
		yield return new WaitForSeconds (delay);

		MapController.Instance.pathDrawer.InitNodes ();
	}

	#endregion

	#region PRIVATE METHODS FOR SCANNING

	private void InitScanning () {

		farPlane = MapController.Instance.cameraMap.farClipPlane;

		scanningTimer = 0f;

		cameraPosition = MapController.Instance.cameraMap.transform.position;

		MapController.Instance.moveCameraBehaviour.enabled = true;

		// Starts the reveal near zero so nothing shows before the first scan frame.
		UpdateDistance (floorRenderer.materials, 0.1f);

		// Must be read before the next call overwrites "_FadeDistance" with the minimum, or the
		// original value is lost.
		if (floorRenderer.material.HasProperty ("_FadeDistance"))
			maxHologramFadeDistance = floorRenderer.material.GetFloat ("_FadeDistance");
		else
			maxHologramFadeDistance = 177f;

		UpdateFadeDistance (floorRenderer.materials, minHologramFadeDistance);

		for (int i = 0; i < buildsRenderer.Length; i++) {
			UpdateDistance (buildsRenderer [i].materials, 0.1f);
			UpdateFadeDistance (buildsRenderer [i].materials, minHologramFadeDistance);
		}

		if (MapController.Instance.pathDrawer != null) {
			bases = MapController.Instance.pathDrawer.GetComponentsInChildren <PlanetLevelButton> ();
			heroics = MapController.Instance.pathDrawer.GetComponentsInChildren <HeroicLevelButton> ();

			if (bases.Length > 0)
				baseFinalFallof = bases[0].fallof;
		}

		AudioEventsBroadcaster.SendAudioEvent ("JakkuMap_ProjectionStarts", MasterSoundManager.EventOption.PLAY, null);

		// From here the scan is driven frame by frame and Action returns without completing.
		StartCoroutine (AnimateScanning ());
	}

	private void InitProjectorFx () {
		
		projectorFxInstance = (GameObject) Instantiate (projectorFxPrefab, Vector3.zero, Quaternion.identity);
		projectorFxInstance.transform.SetParent (MapController.Instance.transform);
		projectorFx = projectorFxInstance.GetComponent <ProjectorFxController> ();
		Camera camera;

		// The projector renders through the droid bay camera when that state machine exists,
		// otherwise through the map camera.
		if (DroidBayFSM.IsInstanceValid) {

			camera = DroidBayFSM.Instance.MainCamera;

		} else {

			camera = MapController.Instance.cameraMap;

		}
		
		projectorFx.Initialize (camera, MapController.Instance.cameraMap, MapController.Instance.cameraMap.transform, droidProjector, timeToFillMap);
	}

	private void UpdateFadeDistance (Material[] materials, float value) {

		foreach (Material material in materials) {
			material.SetFloat ("_FadeDistance", value);
		}
	}

	private void UpdateDistance (Material[] materials, float value) {

		foreach (Material material in materials) {
			material.SetFloat ("_Distance", value);
		}
	}

	private IEnumerator AnimateScanning () {

		isScanning = true;

		while (isScanning) {

			// Example: with timeToFillMap 2 at 60 fps, each frame adds about 0.0083, so the timer
			// passes 1 after roughly 120 frames.
			scanningTimer += Time.deltaTime * (1.0f / timeToFillMap);
			
			// Mathf.Lerp clamps t to 0..1, so overshooting 1 on the last frame still yields
			// exactly farPlane. Example: timer 0.5 with farPlane 300 gives 150.
			currentFarPanel = Mathf.Lerp (0f, farPlane, scanningTimer);
			currentFloorHologramDistance = Mathf.Lerp (0f, maxHologramFloorDistance, scanningTimer);

			UpdateBases ();
			UpdateCameraStuffs ();
			UpdateMapElements ();
			// Runs after the per-frame writes, so the last frame's lerped values are then replaced
			// by the final state.
			CheckFinishScanning ();

			yield return null;
		}
	}

	private void UpdateBases () {

		for (int i = 0; i < bases.Length; i++) {
			// Example: baseFinalFallof 4 at timer 0.25 gives falloff 1.
			bases[i].fallof = Mathf.Lerp (0f, baseFinalFallof, scanningTimer);
		}

		for (int i = 0; i < heroics.Length; i++) {
			heroics[i].fallof = Mathf.Lerp (0f, baseFinalFallof, scanningTimer);
		}
	}

	private void UpdateCameraStuffs () {

		MapController.Instance.cameraMap.farClipPlane = currentFarPanel;
	}

	private void UpdateMapElements () {

		UpdateDistance (floorRenderer.materials, currentFloorHologramDistance);

		for (int i = 0; i < buildsRenderer.Length; i++) {
			UpdateDistance (buildsRenderer [i].materials, currentFloorHologramDistance);
		}

	}

	private void CheckFinishScanning () {

		if (scanningTimer >= 1f) {

			// SET FINAL STATE
			MapController.Instance.cameraMap.farClipPlane = farPlane;
			// The floor's fade distance is not restored here. ProjectorUpdate drives it on the
			// floor's last material.
			UpdateDistance (floorRenderer.materials, maxHologramDistance);

			for (int i = 0; i < buildsRenderer.Length; i++) {
				UpdateDistance (buildsRenderer [i].materials, maxHologramDistance);
				UpdateFadeDistance (buildsRenderer [i].materials, maxHologramFadeDistance);
			}

			isScanning = false;
			scanningWasFinished = true;

			// Completion is reported before the projector starts, so the flow moves on while the
			// projector coroutine keeps running.
			ActionCompleted ();

			ActivateDroidProjector ();
		}
	}

	#endregion

	#region PRIVATE METHODS FOR PROJECTOR EFFECT

	private void ActivateDroidProjector () {

		if (DroidBayFSM.IsInstanceValid && projectorBeam != null) {
			// While a droid bay is active, the beam is attached to the current memory droid's
			// projector point.
			projectorBeam.FollowTransform (DroidBayFSM.Instance.CurrentMemoryData.memoryDroid.projectorPoint.transform);
		}

		if (projectorBeam != null)
			projectorBeam.gameObject.SetActive (true);

		StartCoroutine (ProjectorUpdate ());
	}

	/// <summary>
	/// Never exits on its own and runs for as long as this component's coroutines do.
	/// </summary>
	private IEnumerator ProjectorUpdate () {

		while (true) {
			
			if (MapController.Instance.cameraMap.farClipPlane < finalFarPlane) {
				// Grows 20 units per second. Example: 200 to 300 takes about 5 s, and the last
				// frame can step slightly past the ceiling.
				MapController.Instance.cameraMap.farClipPlane += Time.deltaTime * 20f;
			}

			if (fadeDistance != maxFadeDistanceHologramCurve.Evaluate (MapController.Instance.moveCameraBehaviour.T_CurrentDistance)) {
				fadeDistance = maxFadeDistanceHologramCurve.Evaluate (MapController.Instance.moveCameraBehaviour.T_CurrentDistance);
				floorRenderer.materials [floorRenderer.materials.Length - 1].SetFloat ("_FadeDistance", fadeDistance);
			}

			if (projectorBeam != null)
				projectorBeam.UpdateSpeed (MapController.Instance.moveCameraBehaviour.DiffTime);

			yield return null;
		}	
	}

	#endregion

}
