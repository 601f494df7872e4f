/*
 * Abstract base for store backends. Subclasses fetch product data and run purchases, then report
 * the results later through the two public delegate fields.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class IAppStoreManager : MonoBehaviour
{
    #region public properties

    /// <summary>
    /// These are public fields rather than events, so any caller can replace them. Subclasses check
    /// them for null before invoking.
    /// </summary>
    public OnProductsRequestedDelegate OnProductsRequested;
    public OnTransactionFinishedDelegate OnTransactionFinished;

    #endregion

    #region abstract methods

    public abstract void RequestProducts(string[] productIds);
    public abstract void PurchaseProduct(string productId);

    #endregion
 
    #region delegates defintions

    public delegate void OnProductsRequestedDelegate(List<ProductInfo> products,bool success,string errorMsg);
    public delegate void OnTransactionFinishedDelegate(string productId,bool success,string errorMsg);

    #endregion
}
