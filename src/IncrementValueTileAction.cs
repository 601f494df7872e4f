/*
 * Chooses random plain board tiles whose kind is still needed by an open collect-tile goal, flies
 * a graphic from the character to each one, and on arrival raises a value tag on that tile by
 * ammountToIncrement. OnEnter picks the tiles. One coroutine then launches a per-tile coroutine at
 * stepped intervals and counts it in activeTweens; each per-tile coroutine decrements the count on
 * arrival. The action finishes only when the count is back to zero. A tile carries one
 * TileIncremented tag, added on its first hit and raised on later hits.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class IncrementValueTileAction : AbstractAction
{
    #region Data
    [System.Serializable]
    public class IncrementValueTileActionData : AbstractActionData
    {
        /// <summary>
        /// Upper limit on picked tiles; fewer are picked when there are fewer candidates.
        /// </summary>
        public int numAffectedTiles;
        public int ammountToIncrement;

        public IncrementValueTileActionData() : base()
        {
        }

        public IncrementValueTileActionData(IncrementValueTileActionData other) : base(other)
        {
            this.numAffectedTiles = other.numAffectedTiles;
            this.ammountToIncrement = other.ammountToIncrement;
        }

        public override void InitFlags()
        {
            base.InitFlags();

            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            var dic = base.Serialize();

            dic.Add("numAffectedTiles", numAffectedTiles);
            dic.Add("ammountToIncrement", ammountToIncrement);

            return dic;
        }

        public override void Deserialize(object actionSerializer)
        {
            base.Deserialize(actionSerializer);
            var dic = (Dictionary<string, object>)actionSerializer;

            this.numAffectedTiles = StarWarsUtils.TryGetValue<int>(dic, "numAffectedTiles", 0);
            this.ammountToIncrement = StarWarsUtils.TryGetValue<int>(dic, "ammountToIncrement", 0);
        }
    }
    #endregion

    #region Protected member variables
    protected IncrementValueTileActionData Data { get { return (IncrementValueTileActionData)this.data; } }
    #endregion

    #region Public editor data
    public IncrementValueTileActionData editorData;
    #endregion

    #region Private variables
    /// <summary>
    /// Number of graphics still travelling; the finish waits for it to return to zero.
    /// </summary>
    private int activeTweens;

    /// <summary>
    /// With SetSpeedBased this is a speed in world units per second, not a duration.
    /// </summary>
    private float graphicTravelSpeed = 14;

    //Apariencia
    private Ease trailsAnimCurve = Ease.Linear;
    private bool isSteppedTrailLaunch = true;
    /// <summary>
    /// Seconds between launches when isSteppedTrailLaunch is set.
    /// </summary>
    private float steppedLaunchDelay = 0.25f;
    #endregion

    #region Unity lifecycle methods
    public override void InitComponent()
    {
        base.InitComponent();
    }

    public override void InitData()
    {
        this.data = new IncrementValueTileActionData(editorData);
    }
    #endregion

    #region Action Events

    /// <summary>
    /// Does not call RaiseOnFinishAction itself; the launch coroutine does that after all graphics
    /// have landed.
    /// </summary>
    public override void OnEnter()
    {                      
        base.OnEnter();

        //Calculo los tiles afectados
        List<AbstractTile> affectedTiles = GetTilesToIncrementValue();

        //Disparo los mensajes a los tiles afectados
        StartCoroutine(SpawnAndSendGraphicsToTargets(affectedTiles));
    }

    public override Dictionary<string, object> Serialize()
    {
        var res = new Dictionary<string, object>() {
            { this.GetType().Name, Data.Serialize() }
        };

        return res;
    }

    public override void Deserialize(object actionSerializer)
    {
        editorData = new IncrementValueTileActionData();
        editorData.Deserialize(actionSerializer);
    }
    #endregion

    #region Private Methods    

    /// <summary>
    /// Spawnea y envía el mensaje a todos los tiles
    /// </summary>
    private IEnumerator SpawnAndSendGraphicsToTargets(List<AbstractTile> targetTiles)
    {
        // Null entries are skipped and never counted in activeTweens.
        for (int i = 0; i < targetTiles.Count; i++)
        {
            if (targetTiles[i] == null)
            {
                continue;
            }

            // Counted before the per-tile coroutine starts, so the wait loop below cannot see zero
            // too early.
            activeTweens++;
            StartCoroutine(SpawnAndSendGraphicToTile(targetTiles[i]));
            AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_GonkDroid_Shoot", MasterSoundManager.EventOption.PLAY, null);

            // There is no wait after the last launch; for example three tiles launch at 0, 0.25
            // and 0.5 seconds.
            if (isSteppedTrailLaunch && i < targetTiles.Count - 1)
            {
                yield return new WaitForSeconds(steppedLaunchDelay);
            }
        }

        // Polls once per frame; with an empty list it falls through and finishes at once.
        while (activeTweens > 0)
        {
            yield return null;
        }

        RaiseOnFinishAction();
    }

    /// <summary>
    /// Calcula los tiles a los que se les va a cambiar el valor, en funcion de la cantidad de tiles que haya con 
    /// </summary>
    private List<AbstractTile> GetTilesToIncrementValue()
    {
        //Board de Match3Manager
        BoardData boardData = Match3Manager.Instance.boardData;

        //Lista de candidatos a cambiar el valor
        List<AbstractTile> candidates = new List<AbstractTile>();

        //Acumulador de tiles afectados
        List<AbstractTile> affectedTiles = new List<AbstractTile>();

        //Variable auxiliar
        int aux;

        // Goals come from every CollectTilesActionController, plus a win condition added below.
        List<CollectTilesActionController> collectTileActionControllers = new List<CollectTilesActionController>();
        List<DestroyTilesPair> destroyTilesPairs = new List<DestroyTilesPair>();

        collectTileActionControllers.AddRange(CollectTilesActionController.allCollectTilesActionController);
        foreach (var collectTilesActionController in collectTileActionControllers)
        {
            destroyTilesPairs.Add(collectTilesActionController.tilePair);
        }

        // Only the first entry of GetWinConditions is checked, and only when it is a
        // WinCollectTiles.
        if (Match3Manager.Instance.WinConditions.GetWinConditions()[0] is WinCollectTiles)
        {
            destroyTilesPairs.AddRange((Match3Manager.Instance.WinConditions.GetWinConditions()[0] as WinCollectTiles).destroyTiles);
        }
        for (int i = 0; i < boardData.numRows; i++)
        {
            for (int j = 0; j < boardData.numColumns; j++)
            {
                // Only plain, destructible tiles that no other action has reserved with
                // cantBeTarget qualify, so the tile FindTileAction marks for the current frame is
                // skipped.
                if (boardData[i, j] != null && boardData[i, j].Tile != null &&
                    boardData[i, j].Tile.tileType == TileType.tilePlain //Si es un tipo de tile valido
                        && !boardData[i, j].Tile.cantBeTarget && //No esta designado como target.
                        boardData[i, j].Tile.isDestructible)//y es destructible
                {
                    foreach (DestroyTilesPair item in destroyTilesPairs)//Para cada par de la collect tiles
                    {
                        // A goal whose current count has reached its target no longer attracts
                        // tiles.
                        if (item.current >= item.number)//Si ya fue recolectado continuo
                            continue;
                        //Evaluo dependiendo si es por color o tipo
                        if (item.isByColor)
                        {
                            // By-colour goals match on colour; the others match on type, which
                            // only hits when the goal's type is the plain type, since every tile
                            // here is plain.
                            if (boardData[i, j].Tile.tileColor == item.tileColor)
                            {
                                // A tile is added once per matching goal, so a tile that matches
                                // two goals has two entries, weighs more in the draw and can be
                                // drawn once per entry.
                                candidates.Add(boardData[i, j].Tile);
                            }
                        }
                        else
                        {
                            if (boardData[i, j].Tile.tileType == item.tileType)
                            {
                                candidates.Add(boardData[i, j].Tile);
                            }
                        }
                    }
                }
            }
        }
        if (candidates.Count > 0)
        {
            //Filling affected tiles list
            for (int i = 0; i < Data.numAffectedTiles; i++)
            {
                // Removes only the drawn entry; for example numAffectedTiles 3 with 2 candidates
                // gives 2 tiles, stopping when the list is empty.
                aux = UnityEngine.Random.Range(0, candidates.Count);
                affectedTiles.Add(candidates[aux]);
                candidates.RemoveAt(aux);
                if(candidates.Count == 0)
                {
                    break;
                }
            }
        }

            return affectedTiles;
    }

    /// <summary>
    /// Runs once per tile and ends by decrementing activeTweens, which the finish of the whole
    /// action waits on.
    /// </summary>
    private IEnumerator SpawnAndSendGraphicToTile(AbstractTile tile)
    {       
        //Variable auxiliar para spawnear el objeto viajero
        GameObject auxGameObject = null;
        // The tween's duration is read only after one frame, once the speed-based tween has
        // started; for example a 7-unit trip at speed 14 waits 0.5 seconds.
        DG.Tweening.Tweener auxTweener = null;

        //Spawnear el objeto
        auxGameObject = GameObject.Instantiate(Resources.Load<GameObject>("ValueIncrementerGraphic"));

        //Hacerlo child del pool
        auxGameObject.transform.SetParent(Match3Manager.Instance.fxPool);

        //Establecer posicion inicial        
        auxGameObject.transform.position = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(
            Match3Manager.Instance.layoutCamera.WorldToScreenPoint(this.Character.Animator.spawnTransform.position));
        // The start point is the character's spawn point, mapped from the layout camera through
        // screen space into the game camera's world and flattened to z 0.
        auxGameObject.transform.position = new Vector3(
            auxGameObject.transform.position.x, auxGameObject.transform.position.y, 0);

        //Setear tween con Move, speed, Ease y SetSpeedBased                    
        auxTweener = auxGameObject.transform.DOMove(tile.transform.position,
            graphicTravelSpeed).SetEase(trailsAnimCurve).SetSpeedBased();

        //Yield return null                    
        yield return null;

        //Wait segun Duracion del tween
        yield return new WaitForSeconds(auxTweener.Duration(true));

        //Destruir los particle systems viajando
        ParticleSystem[] parts = auxGameObject.GetComponentsInChildren<ParticleSystem>();

        // Emission is set to zero instead of destroying at once, so particles already emitted can
        // fade out; the object itself is destroyed 5 seconds later.
        foreach (ParticleSystem item in parts)
        {
            var rateOverTime = item.emission;

            rateOverTime.rate = new ParticleSystem.MinMaxCurve
            {
                constantMin = 0,
                constantMax = 0
            };
        }

        //Destruir el objeto viajero
        GameObject.Destroy(auxGameObject, 5);

        //Acutalizar el valor del tile
        IncrementValueOfTile(tile);

        //Disminuir contador de tweens en emision
        activeTweens--;
    }

    /// <summary>
    /// The tile may have been destroyed while the graphic travelled; Unity's null check then skips
    /// the increment.
    /// </summary>
    private void IncrementValueOfTile(AbstractTile tileToIncrementValue)
    {
        //Si el tile no es null
        if (tileToIncrementValue != null)
        {
            //Agregar la graficFeedbackTag al tile si no existe todavia            
            AddGraphicTagToTile(tileToIncrementValue);
        }
    }

    /// <summary>
    /// Add the tag as child of target tile
    /// </summary>
    /// <param name="tile"> tile </param>
    private void AddGraphicTagToTile(AbstractTile tile)
    {
        // The tag is looked up under tileModelTransform, so repeated hits on a tile raise one tag
        // instead of adding new ones.
        var increment = tile.tileModelTransform.GetComponentInChildren<TileIncremented>();
        if (increment != null)
        {
            increment.IncrementAmmount(Data.ammountToIncrement);
        }
        else
        {
            GameObject graphicObj = GameObject.Instantiate(Resources.Load<GameObject>("TileIncrementTagGraphic"));
            graphicObj.transform.SetParent(tile.tileModelTransform);
            graphicObj.transform.localPosition = Vector3.zero;
            // The prefab must carry TileIncremented on its root object, or this lookup returns
            // null.
            increment = graphicObj.GetComponent<TileIncremented>();
            // A first hit starts the tag at ammountToIncrement; later hits go through
            // IncrementAmmount above.
            increment.InitComponent(Data.ammountToIncrement, tile);
        }
    }

    #endregion
}
