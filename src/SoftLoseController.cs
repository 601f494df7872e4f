/*
 * Picks soft-lose pop-up ids in order. On Awake it reads the store configuration and keeps the
 * virtual pop-up ids found under a configurable root, then GetNextPopUpId steps through them on
 * each call.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Json.Areas;

[System.Serializable]
public class WindowIdByPopUpId
{
    public string popUpId;
    public bool startsWithPopUpId;
    public WindowId windowId;
}

    
public class SoftLoseController : ElmeNex.Core.Utils.Singleton<SoftLoseController>
{
    public string popUpIdRootToSearchInConfig = "SoftLose";

    private List<string> popUpIds;
    /// <summary>
    /// Starts at -1 so the first call moves to index 0.
    /// </summary>
    private int popUpIndex = -1;
	
    void Awake ()
    {
        Store storeConfig = GetStoreConfig();
        if(storeConfig == null)
            return;
        
        // If the store configuration is null, popUpIds stays null and every GetNextPopUpId call
        // returns null.
        popUpIds = storeConfig.GetVirtualPopUpIdsWithRoot(popUpIdRootToSearchInConfig);
	}

    public string GetNextPopUpId()
    {
        if (popUpIds == null)
            return null;
        
        // The index stops at the last entry, so with two ids the calls return ids[0], ids[1],
        // ids[1], and so on. With an empty list the index stays -1 and null is returned.
        if(popUpIndex + 1 < popUpIds.Count)
            popUpIndex++;

        if (popUpIndex >= 0 && popUpIndex < popUpIds.Count)
            return popUpIds[popUpIndex];
        else
            return null;
    }

    Store GetStoreConfig()
    {    
        return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.store;
    }
}
