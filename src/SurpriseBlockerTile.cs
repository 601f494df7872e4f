using UnityEngine;
using ElmeNex.Core.Utils;

using DG.Tweening;
/// <summary>
/// Blocker that, once its last layer is gone, can release a chosen tile at its own board position.
/// </summary>
public class SurpriseBlockerTile : BlockerTile
{
    [Header("SurpriseBlockerTile properties")]
		[HideInInspector]
    [Space(5)]
    public AbstractAction.AbstractActionData.TileSpawnData spawnData;

    [TileType]
    public int toSpawnType;
    [Colors]
    public int toSpawnColor;

    public bool hasSurprise;  

    //	Esto está añadido solo porque gracias a rendir en un tiempo record pusimos este clase y el editor no sabía guardar la data de estas cajas sorpresa. 
    //		Normalmente cuando hacía diferencia entre los dos tipos de levelEditor (el normal y el que prepara el sistema de chapters, BaseScriptableLevelEditor y SWScriptableLevelEditor)
    //		guardaba las cajas sorpresas como si se editaran en el segundo levelEditor y por tanto este booleano debía de estar a TRUE.
    public bool usesLevelEditorLogic = false;
    
    /// <summary>
    /// Raised on every destroy of this tile, whether or not it holds a surprise.
    /// </summary>
    public static System.Action<SurpriseBlockerTile> OnSurpriseBlockerTileDestroyed;

    /*	Sobreescribo el Interfaz IMatch3TileWithInnerTileData para que me use la editor data de 'BlockerTile' y así tener control de una Surprise Box
		*/
	public bool hasInnerTileData
    {		
      get { return hasSurprise; } 
      set{ hasSurprise = value; }			
	}
    
    public override void InitComponent ()
    {
        base.InitComponent ();
        //		Esto porque a este tile se debe pasar la información de si tiene una sopresa dentro para que la muestre. 
        //			Si lo haces directamente en SurprioBlockerRenderer los tiles generados 'a caso' siempre llaman a ponerlo y no solo los que lo necesitan
		tileGraphicController.GetRendererComponent().Init(NumLayers,hasSurprise);
        
    }
    
    protected override void TileDestroy (bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {        
        // The tile spawns only when no layers remain and a surprise is set. It spawns before
        // listeners are notified and before the base destroy runs.
        if(NumLayers == 0 && hasSurprise)
        {
            SpawnSurprise();
        }
        if(OnSurpriseBlockerTileDestroyed != null)
        {
            OnSurpriseBlockerTileDestroyed(this);
        }
        base.TileDestroy (useEffect, usePoints, useSound, useBulkFxSound);
    }
    
    #region IMatchTile implementation
    
    /*	Lo he puesto para que suene la animación/sonido de hit en las caja sorpresa.
     */
    public override void HittingTile()
    {
        (tileGraphicController.GetRendererComponent() as AbstractBlockerRenderer).HitBlocker();
        base.HittingTile();
        
    }
    
    //	Necesito el tipo el bloque resultante orientado al precalculing (al matching del numero de azúcar que queda) y asi que retorno el toSpawnType si hay una sorpresa
    public override int GetFinalTileType ()
    {        
        int type = base.GetFinalTileType ();
        // With a surprise, precalculation counts the type the box will release, not the box's own
        // type.
        if(hasSurprise)
            type = toSpawnType;
        
        return type;
    }
    #endregion
    
    private void SpawnSurprise()
    {
        // The release type and color come either from the inspector fields or from spawnData,
        // chosen by usesLevelEditorLogic.
        if (!usesLevelEditorLogic)
        {			
			Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, toSpawnType, toSpawnColor, false);
        }
        else
        {
			Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, spawnData.toSpawnType, spawnData.toSpawnColor, false);
        }
    }
}
