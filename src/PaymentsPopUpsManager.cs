using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

/// <summary>
/// Which window shows a virtual store popup id (the id itself, or every id starting with it), and
/// whether that window takes the first offer (VirtualStorePopUpItemInfo) or the whole popup info
/// (VirtualStorePopUpInfo) as its first parameter; the other one follows it.
/// </summary>
[Serializable]
public class VirtualStoreWindowConfig
{
    public string popUpId;
    public bool startsWithPopUpId;
    public WindowId windowId;
    public bool passFirstItemInfo;
}

/// <summary>
/// Opens the store popups for PaymentsManager (on the same GameObject) through the WindowManager,
/// and tells it when each one has closed: the app store, the virtual stores, the buy-memory-discs
/// popup and the OK dialogs (errors, purchase done, first visit notice). A popup the WindowManager
/// drops or cannot open counts as closed at once, so the payments flows never wait forever.
/// </summary>
public class PaymentsPopUpsManager : MonoBehaviour
{
    #region events

    public event Action OnVirtualStoreClosed;
    public event Action OnStoreClosed;
    public event Action OnDialogOkClosed;
    public event Action OnInAppNotifyClosed;

    #endregion

    #region unity editor properties

    public WindowId appStoreWindowId = WindowId.ShopPopup;
    public WindowId dialogOkWindowId = WindowId.DialogOkPopup;
    /// <summary>
    /// Window of the buy-memory-discs popup (BuySoftCoinViewConfigurator); None: not shown.
    /// </summary>
    public WindowId buySoftCoinWindowId = WindowId.None;
    /// <summary>
    /// Window for virtual store ids that no entry of virtualStoreWindows matches.
    /// </summary>
    public WindowId defaultVirtualStoreWindowId = WindowId.None;
    public List<VirtualStoreWindowConfig> virtualStoreWindows = new List<VirtualStoreWindowConfig>();

    [Header("Localization keys")]
    public string storeErrorTitleKey = "store_error_title";
    public string storeErrorMessageKey = "store_error_message";
    public string internetErrorTitleKey = "internet_error_title";
    public string internetErrorMessageKey = "internet_error_message";
    public string inAppNotifyTitleKey = "inapp_notify_title";
    public string inAppNotifyMessageKey = "inapp_notify_message";
    public string purchaseOkTitleKey = "purchase_ok_title";
    public string purchaseOkMessageKey = "purchase_ok_message";

    #endregion

    #region private members

    private class OpenedPopUp
    {
        public WindowId windowId;
        public NavigationAction action;
        public Action onClosed;
    }

    private readonly List<OpenedPopUp> openedPopUps = new List<OpenedPopUp>();
    private WindowId currentVirtualStoreWindowId = WindowId.None;

    #endregion

    #region unity events

    private void Awake()
    {
        if (virtualStoreWindows.Count == 0)
        {
            virtualStoreWindows.Add(new VirtualStoreWindowConfig
            {
                popUpId = PaymentsManager.VIRTUAL_POPUP_ID_LIVES,
                windowId = WindowId.MoreLivesPopup,
            });
        }
    }

    /// <summary>
    /// A popup is over when its request was dropped, or when it ran and its window is no longer
    /// open.
    /// </summary>
    private void Update()
    {
        for (int i = openedPopUps.Count - 1; i >= 0; i--)
        {
            OpenedPopUp popUp = openedPopUps[i];
            bool closed = popUp.action == null || popUp.action.IsDiscarded
                || (popUp.action.IsDone && (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.GetActiveWindow(popUp.windowId) == null));
            if (!closed)
            {
                continue;
            }

            openedPopUps.RemoveAt(i);
            if (popUp.windowId == currentVirtualStoreWindowId)
            {
                currentVirtualStoreWindowId = WindowId.None;
            }
            if (popUp.onClosed != null)
            {
                popUp.onClosed();
            }
        }
    }

    #endregion

    #region app store

    /// <summary>
    /// Store window parameters: the offers, then the header prefab and its bundle.
    /// </summary>
    public void ShowAppStorePopUp(string popupId, List<AppStorePopUpItemInfo> itemsInfo)
    {
        string header = null;
        string headerBundle = null;
        if (DordaTo.Instance.configuration != null && DordaTo.Instance.configuration.store != null)
        {
            header = DordaTo.Instance.configuration.store.GetHeaderStore();
            headerBundle = DordaTo.Instance.configuration.store.GetBundleHeaderStore();
        }

        List<object> parameters = new List<object>() { itemsInfo, header, headerBundle };
        Show(appStoreWindowId, new WindowViewConfiguration(parameters), RaiseStoreClosed);
    }

    public void ShowAppStorePurchaseOkPopUp()
    {
        ShowDialogOk(purchaseOkTitleKey, purchaseOkMessageKey, RaiseDialogOkClosed);
    }

    public void ShowStoreErrorPopUp()
    {
        ShowDialogOk(storeErrorTitleKey, storeErrorMessageKey, RaiseDialogOkClosed);
    }

    public void ShowInternetConnectionErrorPopUp()
    {
        ShowDialogOk(internetErrorTitleKey, internetErrorMessageKey, RaiseDialogOkClosed);
    }

    public void ShowInAppNotifyPopUp()
    {
        ShowDialogOk(inAppNotifyTitleKey, inAppNotifyMessageKey, RaiseInAppNotifyClosed);
    }

    #endregion

    #region virtual store

    public void ShowVirtualStorePopUp(string popupId, VirtualStorePopUpInfo popupInfo)
    {
        VirtualStoreWindowConfig config = GetVirtualStoreWindowConfig(popupId);
        WindowId windowId = config != null ? config.windowId : defaultVirtualStoreWindowId;

        VirtualStorePopUpItemInfo firstItem = (popupInfo != null && popupInfo.itemsInfo != null && popupInfo.itemsInfo.Count > 0)
            ? popupInfo.itemsInfo[0] : null;
        List<object> parameters = (config != null && config.passFirstItemInfo)
            ? new List<object>() { firstItem, popupInfo }
            : new List<object>() { popupInfo, firstItem };

        currentVirtualStoreWindowId = windowId;
        Show(windowId, new WindowViewConfiguration(parameters), RaiseVirtualStoreClosed);
    }

    public void CloseVirtualStorePopUp()
    {
        if (currentVirtualStoreWindowId == WindowId.None || !Singleton<WindowManager>.IsInstanceValid)
        {
            return;
        }
        Singleton<WindowManager>.Instance.ClosePopup(currentVirtualStoreWindowId, NavigationActionPriority.ExecuteWhenReady);
    }

    public void CloseCurrentPopUp()
    {
        if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentPopup == null)
        {
            return;
        }
        Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteWhenReady);
    }

    public void ShowBuySoftCoinPopUp(BuySoftCoinPopupInfo popupInfo)
    {
        Show(buySoftCoinWindowId, new WindowViewConfiguration(new List<object>() { popupInfo }), null);
    }

    /// <summary>
    /// The "item bought" dialog of a virtual purchase.
    /// </summary>
    public void ShowVirtualPurchaseOkPopUp(string itemName)
    {
        Show(dialogOkWindowId, new WindowViewConfiguration(WindowContext.DialogOk_PowerUpBought, new List<object>() { itemName }), RaiseDialogOkClosed);
    }

    #endregion

    #region private methods

    private VirtualStoreWindowConfig GetVirtualStoreWindowConfig(string popupId)
    {
        if (string.IsNullOrEmpty(popupId))
        {
            return null;
        }
        for (int i = 0; i < virtualStoreWindows.Count; i++)
        {
            VirtualStoreWindowConfig config = virtualStoreWindows[i];
            if (config == null || string.IsNullOrEmpty(config.popUpId))
            {
                continue;
            }
            if (config.popUpId == popupId || (config.startsWithPopUpId && popupId.StartsWith(config.popUpId)))
            {
                return config;
            }
        }
        return null;
    }

    private void ShowDialogOk(string titleKey, string messageKey, Action onClosed)
    {
        Show(dialogOkWindowId, new WindowViewConfiguration(new List<object>() { titleKey, messageKey }), onClosed);
    }

    private void Show(WindowId windowId, WindowViewConfiguration configuration, Action onClosed)
    {
        NavigationAction action = null;
        if (windowId != WindowId.None && Singleton<WindowManager>.IsInstanceValid && Singleton<WindowManager>.Instance.Initialized)
        {
            action = Singleton<WindowManager>.Instance.NavigateTo(windowId, configuration, NavigationActionPriority.ExecuteWhenReady);
        }
        else
        {
            Debug.LogWarning("[PaymentsPopUpsManager] No window to show " + windowId);
        }

        openedPopUps.Add(new OpenedPopUp { windowId = windowId, action = action, onClosed = onClosed });
    }

    private void RaiseStoreClosed()
    {
        if (OnStoreClosed != null)
        {
            OnStoreClosed();
        }
    }

    private void RaiseVirtualStoreClosed()
    {
        if (OnVirtualStoreClosed != null)
        {
            OnVirtualStoreClosed();
        }
    }

    private void RaiseDialogOkClosed()
    {
        if (OnDialogOkClosed != null)
        {
            OnDialogOkClosed();
        }
    }

    private void RaiseInAppNotifyClosed()
    {
        if (OnInAppNotifyClosed != null)
        {
            OnInAppNotifyClosed();
        }
    }

    #endregion
}
