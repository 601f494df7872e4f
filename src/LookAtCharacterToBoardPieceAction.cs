/*
 * Turns the character about the Z axis to face a board piece whose position is read from temporal
 * data under boardPieceKey. OnEnter clears the rotating flag and OnUpdate keeps calling Rotate
 * until a valid piece starts a DOTween rotation that finishes the action on completion; missing or
 * invalid data logs an error and finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.Utils;
using System;

public class LookAtCharacterToBoardPieceAction : AbstractAction
{

	public LookAtCharacterToBoardPieceActionData editorData = new LookAtCharacterToBoardPieceActionData();

	/// <summary>
	/// Set once a tween starts, so Rotate stops being called each frame.
	/// </summary>
	private bool rotating;

	protected LookAtCharacterToBoardPieceActionData Data {
		get => (LookAtCharacterToBoardPieceActionData)data;
	}

	private AbstractBoardPiece piece;

	public override void InitData (){
		data  = new LookAtCharacterToBoardPieceActionData(editorData);
	}


	public override void OnEnter (){
		base.OnEnter();
		rotating = false;
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();
		if(!rotating){
			Rotate();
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
		editorData = new LookAtCharacterToBoardPieceActionData();
		editorData.Deserialize(jsonData);
	}

	private void Rotate(){
		String keySerial = AbstractAction.GetKeyString(Data.boardPieceKey);
		object boardPiecePosTemp = GetTemporalData(keySerial);
		if(boardPiecePosTemp != null){
			Vector2 boardPiecePos = (Vector2) boardPiecePosTemp;
			// (-1,-1) marks no position; the vector holds column in x and row in y, hence the
			// swapped arguments below.
			if(!boardPiecePos.Equals(new Vector2(-1,-1))){
				piece = StarWarsUtils.Instance.GetBoardPiece((int)boardPiecePos.y, (int)boardPiecePos.x);
				if(piece != null){
					rotating = true;

					Camera cameraLayer = StarWarsUtils.Instance.GetCameraLayer(Character.gameObject.layer,false);
					Camera sceneCamera = Match3Manager.Instance.gameCamera;

					// The piece is projected to the screen with the game camera and back into
					// world space with the camera rendering the character's layer, at the piece's
					// depth in that camera's local space, so target and character share one camera
					// space.
					Vector3 screenPoint = sceneCamera.WorldToScreenPoint(piece.transform.position);
					screenPoint.z = cameraLayer.transform.InverseTransformPoint(piece.transform.position).z; //distance of the plane from the camera
					Vector3 tilePoint = cameraLayer.ScreenToWorldPoint (screenPoint);
					// Atan2 gives the direction in degrees from +X; the -90 offset points the
					// character's up axis at the target, e.g. a target straight above gives 90 -
					// 90 = 0, one to the right gives -90, reported by eulerAngles as 270.
					float angle = Mathf.Atan2(tilePoint.y - Character.transform.position.y, tilePoint.x - Character.transform.position.x) * Mathf.Rad2Deg;

					float offset = -90;
					Vector3 finalRot = Quaternion.AngleAxis(angle + offset, Vector3.forward).eulerAngles;
					// SetSpeedBased treats the duration argument as degrees per second, so the
					// default speed 10 turns at 100 degrees per second and a 180 degree turn takes
					// 1.8 seconds.
					Character.transform.DORotate( finalRot ,Data.speed*10).SetSpeedBased().OnComplete(delegate {
						RaiseOnFinishAction();
					});
				}else{
					Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate invalid boardPiece");
					RaiseOnFinishAction();
				}
			}else{
				Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate temporal data not valid");
				RaiseOnFinishAction();
			}
		}else{
			Debug.LogError("LookAtCharacterToBoardPieceAction - Can not rotate temporal data is empty");
			RaiseOnFinishAction();
		}
	}

	[System.Serializable]
	public class LookAtCharacterToBoardPieceActionData:AbstractAction.AbstractActionData{
		/// <summary>
		/// A missing boardPieceKey entry deserializes to enum value 0, not to this nextBoardPiece
		/// default.
		/// </summary>
		public AbstractAction.AbstractActionData.ActionKey boardPieceKey = ActionKey.nextBoardPiece;
		public float speed = 10;
		public int UpAxis = 2;
		public LookAtCharacterToBoardPieceActionData(LookAtCharacterToBoardPieceActionData other):base(other){
			boardPieceKey = other.boardPieceKey;
			speed = other.speed;
			UpAxis = other.UpAxis;
		}

		public LookAtCharacterToBoardPieceActionData():base(){
			
		}

		public override Dictionary<string, object> Serialize ()
		{
			Dictionary<string, object> result = base.Serialize();
			result.Add("boardPieceKey", (int) boardPieceKey);
			result.Add("speed", speed);
			result.Add("UpAxis", UpAxis);
			return result;
		}

		public override void Deserialize (object jsonData)
		{
			base.Deserialize(jsonData);
			Dictionary<string, object>  serializeObject = (Dictionary<string, object> ) jsonData;
			boardPieceKey = (ActionKey) StarWarsUtils.TryGetValue<int>(serializeObject, "boardPieceKey",0);
			speed = StarWarsUtils.TryGetValue<float>(serializeObject, "speed",10);
			UpAxis = StarWarsUtils.TryGetValue<int>(serializeObject, "UpAxis",2);
		}
	}
}
