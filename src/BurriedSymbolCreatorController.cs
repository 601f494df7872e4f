/*
 * Picks one configured list of buried symbols at random when the board initialises and creates
 * each symbol in it. Each creation loads a prefab named from the symbol's variant, either from
 * Resources or from an asset bundle for the current map. The prefab is instantiated under the
 * active board renderer, initialised with its SymbolCreation and reported through
 * OnBurriedSymbolCreated. Because the bundle may load asynchronously, symbols can appear after
 * InitComponent has returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class BurriedSymbolCreatorController : AbstractBoardController
{
   public List<SymbolList> symbolsToCreate;
   private const string BurriedSymbolPrefabName = "BurriedSymbol_";
    /// <summary>
    /// Position of the chosen list in symbolsToCreate, set by InitComponent.
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }
    }
   public Action<BurriedSymbol> OnBurriedSymbolCreated;
   private int index;

    public override void InitComponent()
    {
        // Random.Range with ints excludes the upper bound, so with three lists index is 0, 1 or 2.
        index = UnityEngine.Random.Range(0, symbolsToCreate.Count);
        if(symbolsToCreate.Count == 0){
            Debug.LogError("No symbols lists defined");
            return;
        }
        foreach (SymbolCreation symbol in symbolsToCreate[index].list)
        {
            if(CheckIfValidDroidCreation(symbol)){
                CreateBurriedDroid(symbol);
            }
            else{
                Debug.LogError("The droid: " + symbol + ", isn't valid");
            }
        }
    }
    private bool CheckIfValidDroidCreation(SymbolCreation droidCreation){
        return true;
    }

    private void CreateAllDroids(){
        foreach (SymbolCreation symbol in symbolsToCreate[index].list)
        {
            if(CheckIfValidDroidCreation(symbol)){
                CreateBurriedDroid(symbol);
            }
            else{
                Debug.LogError("The droid: " + symbol + ", isn't valid");
            }
        }
    }
    /// <summary>
    /// All setup happens in the load callback, so the event fires only once the prefab is
    /// available.
    /// </summary>
    private void CreateBurriedDroid(SymbolCreation droidCreation){
        LoadAndInstantiate(droidCreation, (prefab) =>
        {
            BurriedSymbol burriedSymbol;
            var g = UnityEngine.Object.Instantiate(prefab);
            burriedSymbol = g.GetComponent<BurriedSymbol>();
            if(Singleton<Match3Manager>.IsInstanceValid)
            {
                g.transform.SetParent(Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.transform);
            }
            else
            {
                Debug.LogError("BurriedSymbol couldn't be made chuil of boardRenderer.Transform");
            }
            burriedSymbol.InitComponent(droidCreation);
            if(OnBurriedSymbolCreated != null){
                OnBurriedSymbolCreated(burriedSymbol);
            }          
        });
    } 
    
    private const string BUNDLE_PREFIX = "tiles/{0}/burriedsymbol";

    /// <summary>
    /// With current map Forest and variant 2, this loads prefab BurriedSymbol_2 from bundle
    /// tiles/forest/burriedsymbol.
    /// </summary>
    private void LoadAndInstantiate(SymbolCreation _droidCreation, Action<GameObject> _callBack) 
    {
        string bundleName = string.Format(BUNDLE_PREFIX, Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower());
        string prefabName = BurriedSymbolPrefabName + _droidCreation.variant;

        GameObject go;

        // Uses three sources: Resources when the bundle's prefabs are excluded, a synchronous
        // bundle read on restart, and otherwise an asynchronous bundle read whose callback arrives
        // later.
        bool exclude_bundle = Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundleName);
        if (exclude_bundle)
        {
            go = Resources.Load<GameObject>(prefabName);
            if(_callBack != null)
            {
                _callBack(go);
            }
        }
        else if (Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.isRestart) 
        {
            go = Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetAssetFromBundleSync<GameObject>(bundleName, prefabName);
            if(_callBack != null)
            {
                _callBack(go);
            }
        }
        else
        {
            Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundleName, prefabName, (_go) => 
            {
                if(_callBack != null)
                {
                    _callBack(_go);
                }
            });
        }   
    }

    [System.Serializable]
    public class SymbolList{
        public SymbolCreation[] list;

        /// <summary>
        /// A null array counts as empty, and each call copies everything into a new array one
        /// element longer.
        /// </summary>
        public void Add(SymbolCreation symbol){
            if(list == null){
                list = new SymbolCreation[0];
            }
            List<SymbolCreation> myList = list.ToList();
            myList.Add(symbol);
            list = myList.ToArray();
        }
    }
}
    
/// <summary>
/// Placement and look of one buried symbol, passed as a whole to BurriedSymbol.InitComponent.
/// </summary>
[System.Serializable]
public class SymbolCreation{
    public int row;
    public int col;
    public int rowSize;
    public int colSize;
    public int variant;

    public SymbolCreation(int _row, int _col, int _rowSize, int _colSize, int _variant)
    {
        row = _row;
        col = _col;
        rowSize = _rowSize;
        colSize = _colSize;
        variant = _variant;
    }
}
