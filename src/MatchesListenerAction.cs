/*
 * Counts hits landed on a character occupying board pieces and finishes once numMatches hits are
 * reached. OnEnter attaches a NeighbourMatchesListener and a DestroyEffectDetector to every
 * covered piece and gives each piece one shared auxiliary tile; matches of three or more,
 * destructions by other characters, destroy effects and fake destruction of the auxiliary tile all
 * go through IncrementMatches. Reaching the target only marks the action pending; the next stable
 * board detaches everything and finishes, optionally after an animator state. Per-move caches stop
 * one cascade counting twice, and a UI counter mirrors the count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using System;


public class MatchesListenerAction : AbstractAction, IUICounterOwner
{
	/// <summary>
	/// Raised on every counted hit; OnMatchesCompleted fires on every hit at or past the target, so
	/// further hits before the board settles raise it again.
	/// </summary>
	public Action OnMatchReceived;
	public Action OnMatchesCompleted;
	
	public MatchesListenerActionData editorData = new MatchesListenerActionData();
    protected UICounter uiCounter;
		
	protected MatchesListenerActionData Data {
		get => (MatchesListenerActionData)data;
	}

	/// <summary>
	/// Track components this action subscribed to, so UnsuscribeNearPieces can detach and destroy
	/// them.
	/// </summary>
	List<NeighbourMatchesListener>  nearListeners = new List<NeighbourMatchesListener>();
	List<DestroyEffectDetector>  nearDetectors = new List<DestroyEffectDetector>();
	

	private int currentMatches;

	/// <summary>
	/// Per-move dedupe caches, cleared on each new move and on each stable board.
	/// </summary>
	[SerializeField]
	List<AbstractTile> tilesAffected = new List<AbstractTile>();

	[SerializeField]
	List<DestroyEffect> destroyEffectAffected = new List<DestroyEffect>();

	[SerializeField]
	List<string> charactersAffected = new List<string>();

	
	/// <summary>
	/// 0 means no cross saw counted, 1 one counted, 2 its second saw counted too.
	/// </summary>
	private int sawCounterState = 0;

	private CharacterAuxiliarTile auxiliarTile;
	private CharacterEmptyBoardPiece emptyBoardPiece;

    public CharacterEmptyBoardPiece EmptyBoardPiece {
        get { return emptyBoardPiece; }
    }

    public override void InitData (){
		data  = new MatchesListenerActionData(editorData);
	}

	/// <summary>
	/// CreateEmptyBoardPiece must run before CreateAuxiliarTile, which parents the tile under the
	/// empty piece; the three static events are removed again in DestroyComponent.
	/// </summary>
	public override void InitComponent ()
	{
		base.InitComponent ();
		AISearchController search = GameObject.FindObjectOfType<AISearchController>();
		search.AddLevelAISearch("Character");
		CreateEmptyBoardPiece();
		CreateAuxiliarTile();
		GameUiController.OnSWUiInitialized += OnSWUiInitialized;
		Match3Logic.OnStableBoard += Match3Logic_OnStableBoard;
		
		Match3TurnDirector.OnNewMove += Match3TurnDirector_OnNewMove;
	}

	/// <summary>
	/// count is the number of hits still needed: with numMatches 5 and count 2, currentMatches
	/// becomes 3. It reads editorData, not the runtime copy.
	/// </summary>
	public void SetTargetCount(int count)
	{
		int total = editorData.numMatches;
		currentMatches = total - count;
		UpdateUICounter();
    }

	private void CreateEmptyBoardPiece(){
		if(emptyBoardPiece == null){
			GameObject emptyGO = new GameObject("CharacterBoardPiece");
			emptyGO.transform.SetParent(this.transform);
			emptyGO.transform.localPosition = Vector3.zero;
			emptyBoardPiece = emptyGO.AddComponent<CharacterEmptyBoardPiece>();

		}
	}

    /// <summary>
    /// Builds the auxiliary tile under the empty board piece, makes it that piece's targetable
    /// tile, adds an empty Model child and stops it affecting gravity; its fake destruction counts
    /// as a hit.
    /// </summary>
    private void CreateAuxiliarTile(){
		if(this != null){
			Debug.Log("CreateAuxiliarTile!!! ");
			GameObject aux2 = new GameObject("CharacterAuxiliarTile");
			aux2.transform.SetParent(emptyBoardPiece.transform);
			aux2.transform.localPosition = Vector3.zero;
			auxiliarTile = aux2.AddComponent<CharacterAuxiliarTile>();
			auxiliarTile.cantBeTarget = false;
			auxiliarTile.OnFakeDestroy += HandleOnFakeDestroy;
			emptyBoardPiece.Tile = auxiliarTile;
			GameObject model = new GameObject("Model");
			model.transform.SetParent(auxiliarTile.transform);
			TileGravityController gravityController = auxiliarTile.GetComponent<TileGravityController>();
			gravityController.AffectsGravity = false;
		}
    }

    private void HandleOnFakeDestroy()
    {
        if(auxiliarTile != null && Character != null && this != null){
			Debug.Log("TILE DESTROYED IN MY BOARDPIECE: "+ Character.characterName + " by "+auxiliarTile.destroyedBy, Color.cyan);	
			ForceReceiveHit();
			auxiliarTile.cantBeTarget = false;
		}
    }

    public bool CanReceiveHits(){
		return currentMatches < Data.numMatches;
	}

	/// <summary>
	/// Runs on every stable board from InitComponent until DestroyComponent; with numMatches 0 the
	/// action finishes at the first one, since 0 &gt;= 0.
	/// </summary>
	private void Match3Logic_OnStableBoard()
	{
		ClearTemporalCache();
		if(currentMatches >= Data.numMatches) {
			currentMatches = 0;
			UnsuscribeNearPieces();
			if(string.IsNullOrEmpty(Data.waitForAnimation)){
				FinishAction();
			}else{
				Character.DoWhenAnimatorState(Data.waitForAnimation,()=>{
					FinishAction();
				});
			}
		}
	}

	private void FinishAction(){
		RaiseOnFinishAction();
	}

	public override void DestroyComponent ()
	{
		base.DestroyComponent ();
		UnsuscribeNearPieces();
		if(auxiliarTile != null)
			auxiliarTile.OnFakeDestroy -= HandleOnFakeDestroy;
		GameUiController.OnSWUiInitialized -= OnSWUiInitialized;
		Match3Logic.OnStableBoard -= Match3Logic_OnStableBoard;
		Match3TurnDirector.OnNewMove -= Match3TurnDirector_OnNewMove;
	}

	public override void OnEnter (){
		base.OnEnter();
		// Clears any pending flag left from a previous completion before re-attaching listeners.
		SetPendingAction(false);
		UpdateUICounter();
		PrepareBoardPieces();
	}

	public UICounter GetUICounter(){
		return uiCounter;
	}

	private void PrepareBoardPieces(){ 
		// Detaching first keeps a second OnEnter from subscribing the same handlers twice.
		UnsuscribeNearPieces();
		String keySerial = string.IsNullOrEmpty(Data.keyForManageData) ? AbstractAction.boardPieceKey : Data.keyForManageData;
		object boardPiecePosTemp = GetTemporalData(keySerial);
		Vector2 boardPiecePos = boardPiecePosTemp != null ? (Vector2) boardPiecePosTemp : new Vector2(-1,-1);
		Vector2 size = new Vector2(1,1);
		object boardPieceSizeTemp = GetTemporalData(AbstractAction.sizeOnBoardKey);
		// Size falls back to the animator's footprint when none was stored; position falls back to
		// (-1,-1).
		size = boardPieceSizeTemp !=  null ? (Vector2) boardPieceSizeTemp : Character.Animator.sizeOnBoard;

		AbstractBoardPiece mainBoardPiece = StarWarsUtils.Instance.GetBoardPiece((int)boardPiecePos.y, (int)boardPiecePos.x);
		List<AbstractBoardPiece> listBoardPieces = StarWarsUtils.Instance.GetBoardPieces(boardPiecePos,size);
		if(listBoardPieces != null && listBoardPieces.Count > 0){
			foreach(AbstractBoardPiece piece in listBoardPieces){
				NeighbourMatchesListener listener = piece.GetComponent<NeighbourMatchesListener>();
				if(listener == null){
					listener = piece.gameObject.AddComponent<NeighbourMatchesListener>();
				}
				if(auxiliarTile == null)
					CreateAuxiliarTile();
				((Match3BoardPiece) piece).Tile = auxiliarTile;
				listener.excludeByDestroyEffect.Add("Directional");
				listener.excludeByDestroyEffect.Add("Bomb");
				listener.excludeByDestroyEffect.Add("CrystalBomb");
				listener.excludeByDestroyEffect.Add("Blaster");
				listener.excludeByDestroyEffect.Add("Saw");
				listener.excludeByDestroyEffect.Add("BB8");
				listener.OnNeighborTileDestroy += Listener_OnNeighborTileDestroy;
				nearListeners.Add(listener);

				DestroyEffectDetector detector = piece.GetComponent<DestroyEffectDetector>();
				if(detector == null){
					detector = piece.gameObject.AddComponent<DestroyEffectDetector>();
					// Only a newly added detector gets a position: the footprint centre, offset
					// from the main piece by half the extra cells with y negated, e.g. size (2,2)
					// gives adjust (0.5,0.5), a point 0.5 right and 0.5 down. The empty board
					// piece moves there too.
					Vector3 adjust = (Vector3)(((size-Vector2.one)/2));
					Vector3 destroyEffectPoint = mainBoardPiece.transform.position + new Vector3(adjust.x,-adjust.y,0);
					detector.DestroyEffectPosition = destroyEffectPoint;
					emptyBoardPiece.transform.position = destroyEffectPoint;
					
				}
				
				detector.OnDestroyEffectEnter += HandleOnDestroyEffectEnter;
				detector.OnDestroyEffectStay += HandleOnDestroyEffectStay;
				detector.OnDestroyEffectExit += HandleOnDestroyEffectExit;
				nearDetectors.Add(detector);
			}
		}
	}

	
	private void Listener_OnNeighborTileDestroy(NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
	{
		// A tile matched in a group of three or more adds its whole group to tilesAffected, so the
		// group's other tiles fail the Contains check and one match counts once; otherwise a
		// destruction by another named character counts once per character per move, and the
		// character's own never count.
		if(IsExecuting && tile != null && !tilesAffected.Contains(tile)){	
			
			bool matchedRegistered = false;
			
			if(tile.IsMatched && tile.matchedWithTiles.Count >= 3){
				tilesAffected.AddRange(tile.matchedWithTiles);		
				matchedRegistered = true;
			}else if(!string.IsNullOrEmpty(tile.destroyedBy) && !tile.destroyedBy.Equals(Character.characterName) && !charactersAffected.Contains(tile.destroyedBy)){
				charactersAffected.Add(tile.destroyedBy);
				matchedRegistered = true;
			}
			if(matchedRegistered)
				IncrementMatches();
		}
	}

	private void HandleOnDestroyEffectStay (DestroyEffect destroyEffect)
	{
	}

	private void HandleOnDestroyEffectExit (DestroyEffect destroyEffect)
	{
	}

	private void HandleOnDestroyEffectEnter (DestroyEffect destroyEffect)
	{
		// Cross saws pass even when recorded. A new saw counts and sets state 1; the recorded saw
		// reporting its second saw in state 1 counts again and sets state 2; a new non-second saw
		// arriving in state 2 resets to 0 without counting. Other effects count once per move.
		if(IsExecuting && (destroyEffect is CrossDirectionalSawDestroy || !destroyEffectAffected.Contains(destroyEffect))){
			
			if(destroyEffect is BlasterDestroy){
				destroyEffectAffected.Add(destroyEffect);
				IncrementMatches();
			}else if(destroyEffect is CrossDirectionalSawDestroy){
				CrossDirectionalSawDestroy otherSaw = (CrossDirectionalSawDestroy)destroyEffect;
				if(!destroyEffectAffected.Contains(otherSaw)){
					if(sawCounterState == 2 && !otherSaw.IsSecondSaw){
						sawCounterState = 0;
						return;
					}
					IncrementMatches();
					sawCounterState = 1;
					destroyEffectAffected.Add(otherSaw);
				}else if(otherSaw.IsSecondSaw && sawCounterState == 1){
					IncrementMatches();
					sawCounterState = 2;
				}
			}
			else if(!destroyEffectAffected.Contains(destroyEffect)){
				IncrementMatches();
				destroyEffectAffected.Add(destroyEffect);
			}
			
		}
	}

	/// <summary>
	/// Releasing P in any frame forces one hit.
	/// </summary>
	private void Update() {
		if(Input.GetKeyUp(KeyCode.P)){
			ForceReceiveHit();
		}
	}

	public void ForceReceiveHit(){
		IncrementMatches();
	}

	/// <summary>
	/// No upper bound: the count keeps growing past numMatches until the stable-board handler
	/// resets it.
	/// </summary>
	private void IncrementMatches(){
		
		currentMatches++;
		UpdateUICounter();
		if(OnMatchReceived != null)
			OnMatchReceived();

		if(currentMatches >= Data.numMatches) {
			Debug.Log("INCREMENT ACTION");
			SetPendingAction(true);
			if(OnMatchesCompleted != null)
				OnMatchesCompleted();
			
		}
	}

	private bool ExistInLastMatch(List<AbstractTile> tiles){
		foreach (AbstractTile tile in tiles)
		{
			if(tilesAffected.Contains(tile))
				return true;
		}

		return false;
	}
	

	/// <summary>
	/// Destroying the detectors means the next PrepareBoardPieces adds fresh ones and recomputes
	/// their position.
	/// </summary>
	private void UnsuscribeNearPieces(){ 
		
		if(nearListeners != null && nearListeners.Count > 0){
			foreach(NeighbourMatchesListener listener in nearListeners) {
				if(listener != null) {
					
					AbstractBoardPiece piece = listener.GetComponent<AbstractBoardPiece>();
					if(piece != null) {
						((Match3BoardPiece) piece).Tile = null;
					}
					listener.OnNeighborTileDestroy -= Listener_OnNeighborTileDestroy;
					GameObject.DestroyImmediate(listener);

				}
			}
			nearListeners.Clear();

		}

		if(nearDetectors != null && nearDetectors.Count > 0){
			foreach (DestroyEffectDetector detector in nearDetectors) {
				if(detector != null) {

					detector.OnDestroyEffectEnter -= HandleOnDestroyEffectEnter;
					detector.OnDestroyEffectStay -= HandleOnDestroyEffectStay;
					detector.OnDestroyEffectExit -= HandleOnDestroyEffectExit;
					GameObject.DestroyImmediate(detector);
				}
			}

			nearDetectors.Clear();
		}
		
	}

	
	public override Dictionary<string, object> Serialize ()
	{
		return  new Dictionary<string, object> {{
	 			GetType ().Name,
	 			Data.Serialize ()
	 		}};
	}

	public override void Deserialize (object jsonData)
	{
		editorData = new MatchesListenerActionData();
		editorData.Deserialize(jsonData);
	}

	private void Match3TurnDirector_OnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		ClearTemporalCache();
	}

	private void ClearTemporalCache(){
		charactersAffected.Clear();
		tilesAffected.Clear();
		destroyEffectAffected.Clear();
	}

	
	#region UI


	[System.Serializable]
	public class MatchesListenerActionData:AbstractAction.AbstractActionData{
		public static string defaultUI = "UICounter";
		public int numMatches = 3;
		public string uiPrefab = defaultUI;

		public string waitForAnimation = string.Empty; 


		public MatchesListenerActionData(MatchesListenerActionData other):base(other){
			numMatches = other.numMatches;
			uiPrefab = other.uiPrefab;
			waitForAnimation = other.waitForAnimation;
		}

		public MatchesListenerActionData():base(){
			numMatches = 3;
			uiPrefab = defaultUI;
			waitForAnimation= string.Empty;
		}

		public override void InitFlags ()
		{
			base.InitFlags ();
			showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize ()
		{
			Dictionary<string, object> result = base.Serialize();
			result.Add("numMatches", numMatches);
			result.Add("uiPrefab", uiPrefab);
			result.Add("waitForAnimation", waitForAnimation);
			
			
			return result;
		}

		public override void Deserialize (object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object>  serializeObject = (Dictionary<string, object> ) jsonData;
			// A missing numMatches becomes 0, unlike the default 3; a missing waitForAnimation
			// keeps its current value.
			numMatches = StarWarsUtils.TryGetValue<int>(serializeObject, "numMatches",0);
			uiPrefab = StarWarsUtils.TryGetValue<string>(serializeObject, "uiPrefab",defaultUI);
			waitForAnimation = StarWarsUtils.TryGetValue<string>(serializeObject, "waitForAnimation",waitForAnimation);
		}
	}

	private void OnSWUiInitialized(){
		CreateUIPanel();
	}

	private void CreateUIPanel(){
		string prefab = string.IsNullOrEmpty(Data.uiPrefab) ? MatchesListenerActionData.defaultUI : Data.uiPrefab;
		// Loads the prefab by name through Resources, using defaultUI when uiPrefab is empty.
		uiCounter = SWGame.Instance.UI.CreateNewUICounter(Resources.Load<UICounter>(prefab));
		StartCoroutine(SetTransformToFollowCoroutine());
		uiCounter.SetImage(null);
		uiCounter.FadeOut();
		// Shows the count reached so far, since earlier UpdateUICounter calls did nothing without
		// a counter.
		UpdateUICounter();
	}

	private IEnumerator SetTransformToFollowCoroutine()
	{
		// Polls every 0.1 seconds until the character's UI transform exists, then makes the
		// counter follow it.
		while (Character.Animator.UITransform == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		uiCounter.SetTransformToFollow(Character.Animator.UITransform);
	}

	private void UpdateUICounter(){
		UpdateUICounter(currentMatches, Data.numMatches);
	}
	
	private void UpdateUICounter(int current, int number){
		if(uiCounter != null){
			uiCounter.UpdateData(current,Data.numMatches);
		}
	}

	
	#endregion
}
