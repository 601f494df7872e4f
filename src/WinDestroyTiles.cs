using UnityEngine;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Win condition met once no tile of any listed type remains on the board; counts come from full
/// board rescans, not from tracking individual clears.
/// </summary>
public class WinDestroyTiles : AbstractWinCondition
{
	public DestroyTilesPair[] destroyTiles;

	public bool[] tilesWillFlyToUI;



	//This stores the initial values at the start of the level
	int []maxTilesOnBoardCount;

	//This is a collection of how many items of a given tile remain on the board.
	int []tilesOnBoardCount;

	bool isManaged;
	
	 string errorText = string.Empty;

	public override string messageError {
		get {
			return errorText;
		}
	}
	private void OnDestroy()
	{
		Match3TurnDirector.OnTileCreated -= HandleOnTileCreatedOnBoard;
		AbstractTile.OnAnyTileGameObjDestroyed -= HandleOnAnyTileGameObjDestroyed;
	}
	public List<ObjectiveTileData> GetObjectiveTiles()
	{
		List<ObjectiveTileData> objectiveTiles = new List<ObjectiveTileData>();
		foreach (DestroyTilesPair destroyTile in destroyTiles)
		{
			objectiveTiles.Add(new ObjectiveTileData(destroyTile.tileType, destroyTile.tileColor, 0));
		}
		return objectiveTiles;
	}

	public override void InitComponent () {

		base.InitComponent ();


		//Create the helper component.
		ObjetiveHelper obj = gameObject.GetComponent<ObjetiveHelper>();
		if(obj == null)
		{
			// The objective list is only set on a helper created here; a helper already on the
			// object keeps whatever objectives it had.
			obj = gameObject.AddComponent<ObjetiveHelper>();
			obj.SetObjetive(GetObjectiveTiles());
		}


		//Init arrays.
		tilesOnBoardCount = new int[destroyTiles.Length];
		// Snapshot of the counts at level start, used later as the denominator of progress.
		maxTilesOnBoardCount = new int[destroyTiles.Length];
		GetTilesOfTypeOnBoardCount();
		
		//copy it to the other array.
		for(int i = 0; i < destroyTiles.Length; ++i)
		{
			maxTilesOnBoardCount[i] = tilesOnBoardCount[i];
		}

		//Do a check.
		CheckWin();

		//Manage an event that is called when the Match3LogicCommon detects a stable board. Has to do
		//with when board tiles are created, destroyed or animated (ie. When they move).
		Match3Logic.OnStableBoard += HandleOnStableBoard;

		//Subscribe to the tile's static destroyed event.
		AbstractTile.OnAnyTileGameObjDestroyed += HandleOnAnyTileGameObjDestroyed;

	
	}

	protected override void UpdateMinimumWinRequirement() {

	}

	public override object [] GetCondition(){
		return new object[] { destroyTiles };


	}

	public override AbstractWinCondition[] GetWinConditions () {
		return new AbstractWinCondition[] {this};
	}


	public override bool CheckErrors(){

		return false;
	}

	public override bool Check (){

		//always check.
		for(int i=0; i<destroyTiles.Length; ++i){

			// Stops at the first goal with tiles left, so only that entry's current is refreshed
			// on a failing check.
			if(tilesOnBoardCount[i] > 0){
				destroyTiles[i].current = destroyTiles[i].number - tilesOnBoardCount[i];
				return false;
			}
		}

		return true;
	}

	public override float CalculateObjectiveProgress()
	{
		float totalTiles = 0;
		float destroyedTiles = 0;

		for(int i = 0; i < tilesOnBoardCount.Length; ++i)
		{
			totalTiles += tilesOnBoardCount[i];
			destroyedTiles += maxTilesOnBoardCount[i];
		}

		// Example: 3 tiles left out of 10 at start gives 1 - 3/10 = 0.7.
		return 1 - (totalTiles /destroyedTiles);

	}

	public override int GetObjectivesLeft()
	{
		// Reports the smallest remaining count across goals, e.g. remaining {4, 0, 7} gives 0;
		// with no goals the 999 start value is returned.
		int minObjectiveLeft = 999;

		for(int i = 0; i < tilesOnBoardCount.Length; ++i)
		{
			if (minObjectiveLeft > tilesOnBoardCount[i])
			{
				minObjectiveLeft = tilesOnBoardCount[i];
			}
		}
		return minObjectiveLeft;
	}

	public override Sprite GetThumbnail(int index = 0)
	{
		return destroyTiles[index].specificTileThumbnail;
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		for (int i = 0; i < destroyTiles.Length; i++)
		{
			CreateAndInitializeGoalInfo(destroyTiles[i].specificTileThumbnail, tilesOnBoardCount[i].ToString(),
				tilesWillFlyToUI[i], destroyTiles[i]);
		}
	}

	/// <summary>
	/// Event will be called from the Match3LogicCommon and we'll start managing the tile created event.
	/// If we don't do this, we break the animation for the start of the level.
	/// </summary>
	void HandleOnStableBoard ()
	{
		// The flag ensures the created-tile handler is added only once, on the first stable board,
		// however often that event fires.
		if (!isManaged) {
			isManaged = true;
			Match3TurnDirector.OnTileCreated += HandleOnTileCreatedOnBoard;
		}
	}



	/// <summary>
	/// Handle when a tile is created. This is important for tiles that revents.
	/// Example: You need to clear the palomas, but they turn into eggs. You need to crack the eggs to turn back into palomas. 
	/// You will need to clear the palomas. Even though they are the same tile object the system does see it as a "new" tile.
	/// </summary>
	/// <param name="tile">Tile.</param>
	void HandleOnTileCreatedOnBoard (AbstractTile tile )
	{

		// Unity reports a destroyed component as null while the static event still holds this
		// delegate, so it removes itself instead of touching freed state.
		if(this == null)
		{
			Match3TurnDirector.OnTileCreated -= HandleOnTileCreatedOnBoard ;
			return;
		}

		if(TileIsInDestroyTilesArray(tile)){
				//get the new tile count and update the display for this.
			UpdateValues(tile);
		}
	}



	/// <summary>
	/// Handle when a tile is destroyed. We do this for tiles that are created and destroyed in the same turn.
	/// Example: Stiches are tiles that go away after the player makes 6 moves. They start off in the inventory. In some levels the
	/// player can get six moves in one turn meaning three stiches would potentially spawn and destroyed in one turn.
	/// </summary>
	/// <param name="tile">Tile.</param>
	void HandleOnAnyTileGameObjDestroyed (AbstractTile tile )
	{

		if(TileIsInDestroyTilesArray(tile)){
			//get the new tile count and update the display for this.
			UpdateValues(tile);
		}
	}

	void UpdateValues(AbstractTile tile){
		GetTilesOfTypeOnBoardCount();
		// A full recount runs first, then only the first entry matching the tile's type gets its
		// display updated and the win check run.
		for(int i = 0; i < destroyTiles.Length; ++i)
		{
			if(destroyTiles[i].tileType == tile.tileType){
				UpdateGoalInfo(this, tilesOnBoardCount[i].ToString(), "-1", tile);
				CheckWin();
				break;
			}
		}
	}

	/// <summary>
	/// Finds out if the tile is in the destroy tiles array.
	/// </summary>
	/// <returns><c>true</c>, if is in destroy tiles array was tiled, <c>false</c> otherwise.</returns>
	/// <param name="tile">Tile.</param>
	bool TileIsInDestroyTilesArray(AbstractTile tile){

		bool isInArray = false;
		//See if the item is one we are care about.
		for(int i = 0; i < destroyTiles.Length; ++i)
		{
			if(destroyTiles[i].tileType == tile.tileType)
			{
				isInArray = true;
				break;
			}
		}

		return isInArray;
	}

	/// <summary>
	/// Gets the tiles of type on board count. Iterates through the board pieces, has to get the tiles not the board pieces.
	/// Board pieces have special pieces with them so it isn't accurate to get the layered pieces.
	/// </summary>
	void GetTilesOfTypeOnBoardCount ()
	{
		//reset the numbers. 
		for(int i = 0; i < tilesOnBoardCount.Length; ++i)
		{
			// Both the local count and each entry's number are rebuilt from zero on every call.
			tilesOnBoardCount[i] = 0;
			destroyTiles[i].number = 0;
		}

		// Without a valid manager or board, all counts stay zero, which Check treats as every goal
		// met.
		if(!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData == null){
			return;
		}

		//get the singleton we need.
		BoardData _boardData =  Singleton<Match3Manager>.Instance.boardData;

		for (int row = 0; row < _boardData.numRows; ++row) {
			for (int col = 0; col < _boardData.numColumns; ++col) {

				if(_boardData[row,col] != null){
					if(_boardData[row,col].Tile != null )
					{
						for(int i = 0; i < destroyTiles.Length; ++i)
						{
							// No break here: a tile whose type appears in several entries counts
							// toward each of them.
							if(_boardData[row,col].Tile.tileType == destroyTiles[i].tileType)
							{
								tilesOnBoardCount[i]++;
								destroyTiles[i].number++;
							}
						}
					}
				}
			}
		}
	}

	public override WinConditionStatusData GetWinConditionStatus()
	{
		WinConditionStatusData data = new WinConditionStatusData(destroyTiles.Length);
		for (int objectiveTileIndex = 0; objectiveTileIndex < destroyTiles.Length; objectiveTileIndex++)
		{
			data.isTile[objectiveTileIndex] = true;
			data.isByColor[objectiveTileIndex] = destroyTiles[objectiveTileIndex].isByColor;
			// Colour goals report the tile colour, all others report the tile type.
			if(data.isByColor[objectiveTileIndex])
				data.tileData[objectiveTileIndex] = destroyTiles[objectiveTileIndex].tileColor;
			else
				data.tileData[objectiveTileIndex] = destroyTiles[objectiveTileIndex].tileType;
			data.remaining[objectiveTileIndex] = tilesOnBoardCount[objectiveTileIndex];
		}

		return data;
	}

}
