/*
 * Locks or unlocks a rectangle of board pieces, anchored at a position read from the action's
 * temporal data and sized by SizeOnBoard. OnEnter picks UnlockBoard or LockBoard from Data.unlock,
 * optionally raises a border-recalculation event, and finishes in the same call, so the action
 * never spans frames. Deserialize fills editorData, InitData copies it into the runtime data, and
 * every other method reads that copy through Data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class LockUnlockBoardAction : AbstractAction
{
	
	public LockUnlockBoardActionData editorData = new LockUnlockBoardActionData();
	
	protected LockUnlockBoardActionData Data {
		get => (LockUnlockBoardActionData)data;
	}

	public override void InitData (){
		data  = new LockUnlockBoardActionData(editorData);
	}

	/// <summary>
	/// InitComponent reads Data, so InitData must already have run; binding the Character here lets
	/// GetSize in OnEnter resolve against it.
	/// </summary>
	public override void InitComponent ()
	{
		base.InitComponent ();
		Data.size.SetCharacter(Character);
	}

	public override void DestroyComponent ()
	{
		base.DestroyComponent ();
		
	}

	public override void OnEnter (){
		base.OnEnter();

		if(Data.unlock){
			UnlockBoard();
		}else{
			LockBoard();
		}
		
		if(Data.updateRender){
			Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
		}
		RaiseOnFinishAction();
	}
	
	/// <summary>
	/// Wraps the settings under the concrete type name, giving a single-entry dictionary keyed by
	/// "LockUnlockBoardAction".
	/// </summary>
	public override Dictionary<string, object> Serialize ()
	{
		return  new Dictionary<string, object> {{
	 			GetType ().Name,
	 			Data.Serialize ()
	 		}};
	}

	/// <summary>
	/// Rebuilds editorData, not the runtime data, so the change takes effect only at the next
	/// InitData.
	/// </summary>
	public override void Deserialize (object jsonData)
	{
		editorData = new LockUnlockBoardActionData();
		editorData.Deserialize(jsonData);
	}

	
	private void LockBoard(){
		// A non-empty keyForManageData overrides the key derived from boardPieceKey; missing
		// temporal data yields the (-1,-1) fallback position.
		String keySerial = string.IsNullOrEmpty(Data.keyForManageData) ? AbstractAction.GetKeyString(Data.boardPieceKey) : Data.keyForManageData;
		Vector2 boardPiecePos = GetTemporalData<Vector2>(keySerial,new Vector2(-1,-1));
		Vector2 size = Data.size.GetSize();
		List<AbstractBoardPiece> listBoardPieces = StarWarsUtils.Instance.GetBoardPieces(boardPiecePos,size);
		foreach(AbstractBoardPiece piece in listBoardPieces){
			if(piece != null){
				if(Data.setEmpty)
					((Match3BoardPiece)piece).IsEmpty = true;
				
				// With setAllowFall set, locking turns tile falling off for each piece; setEmpty
				// likewise marks each piece empty.
				if(Data.setAllowFall){
					((Match3BoardPiece)piece).AllowTileFalling = false;
				}
			}
			
		}
		
	}

	private void UnlockBoard(){
		// Unlike LockBoard, only boardPieceKey selects the position here; keyForManageData is not
		// consulted.
		String keySerial = AbstractAction.GetKeyString(Data.boardPieceKey);
		Vector2 boardPiecePos = GetTemporalData<Vector2>(keySerial,new Vector2(-1,-1));
		Vector2 size = Data.size.GetSize();
		List<AbstractBoardPiece> listBoardPieces = StarWarsUtils.Instance.GetBoardPieces(boardPiecePos,size);
		foreach(AbstractBoardPiece piece in listBoardPieces){
			Match3BoardPiece match3Piece = (Match3BoardPiece) piece;
			// Restores each piece from its cached initial state, passing setEmpty and setAllowFall
			// through with false for the middle flag.
			match3Piece.ResetToInitialCachedData(Data.setEmpty, false,Data.setAllowFall);

			if(Data.updateRender &&  piece is ExpandableBoardPiece){
				((ExpandableBoardPiece)piece).AwakeBoardPiece();
			}
		}
		
	}

	[System.Serializable]
	public class LockUnlockBoardActionData:AbstractAction.AbstractActionData{
		public AbstractAction.AbstractActionData.ActionKey boardPieceKey;
		public bool unlock = false;
		public bool setAllowFall = true;
		public bool setEmpty = false;
		public SizeOnBoard size = new SizeOnBoard();
		public bool updateRender = true;
		
		/// <summary>
		/// Builds a new SizeOnBoard from the editor one, so SetCharacter in InitComponent acts on
		/// the runtime copy rather than on editorData's.
		/// </summary>
		public LockUnlockBoardActionData(LockUnlockBoardActionData other):base(other){
			size = new SizeOnBoard(other.size);
			boardPieceKey = other.boardPieceKey;
			unlock =  other.unlock;
			setAllowFall = other.setAllowFall;
			setEmpty = other.setEmpty;
			updateRender = other.updateRender;
		}

		public LockUnlockBoardActionData():base(){
			size = new SizeOnBoard();
			boardPieceKey = ActionKey.currentBoardPiece;
			unlock = false;
			setAllowFall = true;
			setEmpty = false;
			updateRender = true;
		}

		public override Dictionary<string, object> Serialize ()
		{
			Dictionary<string, object> result = base.Serialize();
			result.Add("size", size.Serialize());
			result.Add("boardPieceKey", (int) boardPieceKey);
			result.Add("unlock", unlock);
			result.Add("setAllowFall", setAllowFall);
			result.Add("setEmpty", setEmpty);
			result.Add("updateRender", updateRender);
			return result;
		}

		public override void Deserialize (object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object>  serializeObject = (Dictionary<string, object> ) jsonData;
			boardPieceKey = (ActionKey) StarWarsUtils.TryGetValue<int>(serializeObject, "boardPieceKey",0);
			unlock =  StarWarsUtils.TryGetValue<bool>(serializeObject, "unlock",false);
			// A missing setAllowFall entry becomes false, while the parameterless constructor
			// starts it at true; updateRender is the only flag that defaults to true on both
			// paths.
			setAllowFall =  StarWarsUtils.TryGetValue<bool>(serializeObject, "setAllowFall",false);
			setEmpty =  StarWarsUtils.TryGetValue<bool>(serializeObject, "setEmpty",false);
			updateRender =  StarWarsUtils.TryGetValue<bool>(serializeObject, "updateRender",true);
			size = new SizeOnBoard();
			// The whole dictionary goes in: SizeOnBoard.Deserialize reads its nested "size" entry.
			size.Deserialize(jsonData);
		}

		public override void InitFlags ()
		{
			base.InitFlags ();
			showInLevelEditor = true;
		}
	}
}
