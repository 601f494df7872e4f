/*
 * A large symbol hidden under a rectangle of layered board pieces, released once every covering
 * piece has been cleared. InitComponent records the covered pieces from the symbol's row, column
 * and size and places the symbol at the top-left corner of the start cell. The base version also
 * picks a sprite whose aspect ratio matches the rectangle and scales it. A static layered-piece
 * hit event counts each covered piece that reaches zero layers. When that count equals the covered
 * total, Release animates the symbol toward a goal frame's screen position, re-enables input and
 * raises the released event.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using ElmeNex.Core.Utils;
using System.Resources;
using ObnoNex.Game.Match3Engine.GameFlow;

public class BurriedSymbol : MonoBehaviour 
{
	[System.Serializable]
	public class RendererRatio
	{	
		/// <summary>
		/// x pairs with rows and y with columns. x/y is matched against rows/cols in
		/// GetRendererByRatio, and y is compared with cols in Rescale.
		/// </summary>
		public Vector2 ratio;
		public string		spriteName;
		public float		widthSize;
	}

	[System.Serializable]
	public class AnimationSymbol 
	{
		public float delay = 0f;
		public float time = 0.8f;
		public Ease curve = Ease.Linear;

		public AnimationSymbol (float _delay, float _time, Ease _curve)
		{
			delay = _delay;
			time = _time;
			curve = _curve;
		}
	}

	[Header ("BurriedSymbol parameters")]
	public RendererRatio[] rendererRatios;
	public Transform	pivot;
	public SpriteRenderer	spriteRenderer;
	/// <summary>
	/// InitFinishPosition moves it over the goal frame, and Release uses it as the tween
	/// destination.
	/// </summary>
	public Transform		droidFinishPosition;

	[Header("Animations")]
	public AnimationSymbol scaleOnBoard = new AnimationSymbol(0.0f, 0.8f, Ease.Linear);
	public AnimationSymbol moveToCenter = new AnimationSymbol(0.0f, 0.8f, Ease.Linear);
	public AnimationSymbol moveToUI = new AnimationSymbol(0.5f, 0.7f, Ease.Linear);

	

	public string droidAudioOnRelease = string.Empty;
	public float delayToPlayDroidReleaseAudio;

	public int	rowCoord {get; set;}
	public int	colCoord {get; set;}
	public static event System.Action<BurriedSymbol> OnBurriedDroidReleased;

	private List<LayeredBoardPiece> piecesCoveredBy;
	public List<LayeredBoardPiece> CoveredPieces 
	{
		get
		{
			return piecesCoveredBy;
		}
	}
	private List<LayeredBoardPiece> piecesUncovered = new List<LayeredBoardPiece>();
	/// <summary>
	/// Grows together with piecesUncovered in the hit handler, and this count is what triggers
	/// Release.
	/// </summary>
	private int piecesUncoveredCount;

	private SymbolCreation symbolData;

	/// <summary>
	/// Covered pieces not yet cleared. For example, 6 covered and 4 uncovered gives 2.
	/// </summary>
	public int PendingPiecesCount
	{
		get
		{
			return CoveredPieces.Count - piecesUncovered.Count;
		}
	}

	protected virtual void Awake()
	{
		piecesCoveredBy = new List<LayeredBoardPiece> ();
		piecesUncoveredCount = 0;

		LayeredBoardPiece.OnLayeredBoardPieceHit += HandleOnLayeredBoardPieceHit;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		Match3Logic.OnFreeFall += HandleOnFreeFall;
	}

	void Start()
	{
		InitFinishPosition();
	}

	void OnDestroy()
	{
		StopAllCoroutines();
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
		Match3Logic.OnFreeFall -= HandleOnFreeFall;
	}

	void HandleOnLayeredBoardPieceHit (AbstractBoardPiece piece)
	{
		// A piece counts only once its NumLayers has reached zero and it is one of this symbol's
		// covered pieces.
		if (piece is LayeredBoardPiece && (piece as LayeredBoardPiece).NumLayers == 0 && 
			piecesCoveredBy.Contains(piece as LayeredBoardPiece))
		{
			piecesUncoveredCount++;
			piecesUncovered.Add(piece as LayeredBoardPiece);
			if (piecesUncoveredCount == piecesCoveredBy.Count)
			{
				// Unsubscribing before Release stops later hits from starting a second release.
				LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
				Release();
			}
		}
	}

	void HandleOnEndBoard()
	{
		// Once the board ends, uncovering pieces no longer counts toward release.
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
	}

	void HandleOnFreeFall()
	{
		// A free fall likewise stops hits from counting toward release.
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
	}

	void InitFinishPosition()
	{
		// Scans from the end and stops at the first WinFindSymbols goal while the manager exists.
		// With no such goal, droidFinishPosition keeps its scene position.
		GoalFrame[] goals = FindObjectsOfType<GoalFrame> ();
        for (int i = goals.Length - 1; i >= 0; --i)
        {
			GoalFrame goal = goals[i];
			if (goal.winCondition is WinFindSymbols)
			{
				if(Singleton<Match3Manager>.IsInstanceValid)
				{
					// Converts the goal's position from UI-camera screen space into game-camera
					// world space, keeping droidFinishPosition's own z.
					Vector3 screenPos = Singleton<SWGame>.Instance.UI.uiCamera.WorldToScreenPoint(goal.transform.position);
					droidFinishPosition.position = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, droidFinishPosition.position.z));
					break;
				}
			}
        }
	}

	/// <summary>
	/// Awake must run first, because SetPosition adds to the list it creates.
	/// </summary>
	public void InitComponent(SymbolCreation symbolData)
	{
		this.symbolData = symbolData;
		SetSymbol(symbolData);
	}

	void Rescale(Sprite _sprite, Transform _spriteRendererTransform, int rows, int cols)
	{
		float baseWidth = _spriteRendererTransform.localScale.x;

		for (int index = 0; index < rendererRatios.Length; index++)
		{
			RendererRatio ratio = rendererRatios[index];

			if(ratio.spriteName == Path.GetFileNameWithoutExtension(_sprite.name))
			{
				// baseHeight is baseWidth / widthSize, so scaleUnit equals widthSize whenever
				// baseWidth is non-zero, and X and Y get the same scale. Example: widthSize 2,
				// ratio.y 3 and cols 6 give extraScale 2 and a scale of (4, 4).
				float baseHeight = baseWidth / ratio.widthSize;
				float scaleUnit = baseWidth / baseHeight;
				float extraScale = 1.0f;

				if(!Mathf.Approximately(ratio.ratio.y, cols))
				{
					extraScale = cols / ratio.ratio.y;
				}

				_spriteRendererTransform.transform.localScale = new Vector3(ratio.widthSize * extraScale, scaleUnit * extraScale, _spriteRendererTransform.transform.localScale.z);

				break;
			}
		}
	}

	Sprite GetRendererByRatio(int rows, int cols)
	{		
		// For example, a 2x4 symbol needs a ratio whose x/y is 0.5. The first match in the array
		// wins, and with no match it logs and returns null.
		float targetRatio = (float)rows / (float)cols;

		for (int index = 0; index < rendererRatios.Length; index += 1)
		{
			RendererRatio ratio = rendererRatios[index];
			
			if(Mathf.Approximately(ratio.ratio.x / ratio.ratio.y, targetRatio))
			{
				return Singleton<ObnoNex.AppManager.DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(ratio.spriteName);
			}
		}

		Debug.LogError("[BurriedSymbol] Renderer not defined for [" + rows + "," + cols + "] piece");
		return null;
	}

	virtual protected void SetSymbol(SymbolCreation symbolData)
	{
		SetPosition(symbolData);
		SetSprite(symbolData);
	}

	protected void SetPosition (SymbolCreation symbolData)
	{
		// Only the start cell is checked up front. Other cells that are null or not layered are
		// logged and left out of the covered list.
		if(!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData[symbolData.row,symbolData.col] == null)
		{
			Debug.LogError("This BurriedDroid can't be placed here!");
			return;
		}
		
		int stRow = symbolData.row;
		int stCol = symbolData.col;
		// End bounds are exclusive, so row 2 with rowSize 3 covers rows 2, 3 and 4.
		int fiRow = stRow + symbolData.rowSize;
		int fiCol = stCol + symbolData.colSize;
		BoardData board = Singleton<Match3Manager>.Instance.boardData;
		
		for (int row = stRow; row < fiRow; row += 1)
		{
			for (int col = stCol; col < fiCol; col += 1)
			{
				AbstractBoardPiece boardPiece = board[row, col];
				
				if (boardPiece != null && boardPiece is LayeredBoardPiece)
				{
					LayeredBoardPiece layeredPiece = boardPiece as LayeredBoardPiece;
					piecesCoveredBy.Add(layeredPiece);
				}
				else
				{
					Debug.LogError("This BurriedDroid can't be placed here!");
				}
			}
		}
		
		AbstractBoardPiece boardRef = board[symbolData.row, symbolData.col];
		
		transform.position = boardRef.transform.position;
		// Half a tile left and half a tile up puts the symbol's origin on the start cell's
		// top-left corner.
		transform.position = new Vector3(transform.position.x - Match3BoardRenderer.halfHorizTileDistance, transform.position.y + Match3BoardRenderer.halfVertTileDistance, transform.position.z);
	}

	void SetSprite(SymbolCreation symbolData)
	{
		spriteRenderer.sprite = GetRendererByRatio(symbolData.rowSize, symbolData.colSize);
		Rescale(spriteRenderer.sprite, spriteRenderer.transform, symbolData.rowSize, symbolData.colSize);
	}

	virtual protected void Release()
	{
		if(!string.IsNullOrEmpty(droidAudioOnRelease))
		{
			AudioEventsBroadcaster.SendAudioEvent(droidAudioOnRelease, delayToPlayDroidReleaseAudio);
		}

		// The target is 1.5 times the pivot's scale, taken before the pivot is reparented.
		Vector3 finalScale = (pivot.transform.localScale * 1.5f);

		// Moving the pivot onto the sprite and then zeroing the sprite's local position keeps the
		// sprite where it was on screen.
		pivot.position = spriteRenderer.transform.position;
		spriteRenderer.transform.localPosition = Vector3.zero;
        // The PowerUp layer and TileFront sorting order 12 let it draw over the tiles while it
        // flies.
        spriteRenderer.gameObject.layer = LayerMask.NameToLayer("PowerUp");
        spriteRenderer.sortingLayerName = "TileFront";
        spriteRenderer.sortingOrder = 12;

		if(Singleton<Match3Manager>.IsInstanceValid  && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);

		// A new parent at the sprite's bounds centre makes the scaling grow about the sprite's
		// centre instead of the pivot's origin.
		Transform scalingPivot = new GameObject("Scaling Pivot").transform;
		scalingPivot.SetParent(pivot.parent);
		scalingPivot.localScale = pivot.localScale;
		scalingPivot.localRotation = pivot.localRotation;
		scalingPivot.position = spriteRenderer.bounds.center;
		pivot.SetParent(scalingPivot);

		// End going to ui
		scalingPivot.transform.DOScale(finalScale, scaleOnBoard.time).SetEase(scaleOnBoard.curve).SetDelay(scaleOnBoard.delay).OnComplete(() =>
		{
			// The destination keeps the finish position's x and y but uses z 0.
			Vector3 destiny = new Vector3(droidFinishPosition.position.x, droidFinishPosition.position.y, 0.0f);

			scalingPivot.transform.DOMove(destiny, moveToUI.time).SetEase(moveToUI.curve).SetDelay(moveToUI.delay);
			// Move and shrink share time, delay and curve, so the symbol vanishes as it arrives.
			// Only the shrink's completion resumes play.
			scalingPivot.transform.DOScale(Vector3.zero, moveToUI.time).SetEase(moveToUI.curve).SetDelay(moveToUI.delay).OnComplete(() =>
			{						
				EndFlyAwayAndResumeGame();
			});
		});
	}

	void FlyAwayToUI(Transform _transform)
	{
		float time = 1.0f;

		_transform.DOMove(droidFinishPosition.position, time).SetEase(Ease.Linear).SetDelay(0.5f);
		_transform.DORotateQuaternion(Quaternion.Euler(0.0f, 0.0f, -45.0f), time).SetEase(Ease.Linear).SetDelay(0.5f);
		_transform.DOScale(Vector3.zero, time).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(() => 
		{
			EndFlyAwayAndResumeGame();
		});
	}

	protected void EndFlyAwayAndResumeGame()
	{
		// Hiding comes before input is re-enabled and before the released event fires.
		Disable();

		if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
			Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);

		OnRelease();
	}

	virtual protected void Disable()
	{
		spriteRenderer.enabled = false;
	}

	protected void OnRelease()
	{
		if(OnBurriedDroidReleased != null)
		{
			OnBurriedDroidReleased(this);
		}
	}
}
