/*
 * Shows a set of promotion prefabs one at a time inside a popup window. DynamicConfigure takes the
 * dictionary from the first configuration parameter and shows its first entry. Each later
 * NextInterstitial call destroys the current instance, then removes and instantiates the next
 * entry, marks it as shown in the saved store data and saves the game. Once the dictionary is
 * empty, it raises OnClosedInterstitials and closes the popup. The two static actions let outside
 * code react to each shown promotion and to the end of the sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class InterstitialPopupConfigurator : WindowViewConfigurator
{
    [Header("References")]
    public RectTransform container;

    public static Action<string> OnShowedInterstitial;
    public static Action OnClosedInterstitials;

    /// <summary>
    /// Keys carry the promotion name and time text, and values are the prefabs to show. Display
    /// order follows the dictionary's enumeration through First().
    /// </summary>
    private Dictionary<InfoPromotionData, GameObject> promotionsData;

    private GameObject currentGo;
    private DateTime fromTime;
    private DateTime toTime;


    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        try
        {
            // The caller's dictionary is consumed in place, because entries are removed as they
            // are shown. If the parameter is not this dictionary type, the cast gives null,
            // NextInterstitial throws on Count, and the catch below only logs the exception.
            promotionsData = configuration.parameters[0] as Dictionary<InfoPromotionData, GameObject>;
            currentGo = null;

            NextInterstitial();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public class InfoPromotionData
    {
        public string name;
        /// <summary>
        /// Holds the start and end times as text, with index 0 for the start and index 1 for the
        /// end.
        /// </summary>
        public string[] time;

        public InfoPromotionData() { }

        public InfoPromotionData(string _name, string[] _time) : this()
        {
            name = _name;
            time = _time;
        }

        public InfoPromotionData(string _name, DateTime startTime, DateTime endTime) : this()
        {
            name = _name;
            time = new string[2];
            // The "u" format is the culture-invariant universal sortable pattern, so the culture
            // argument does not change the text produced.
            time[0] = startTime.ToString("u", new CultureInfo("es-ES"));
            time[1] = endTime.ToString("u", new CultureInfo("es-ES"));
        }

        /// <summary>
        /// Needs an array with at least two elements; a shorter array throws when index 0 or 1 is
        /// read.
        /// </summary>
        public InfoPromotionData(string _name, DateTime[] _time) : this(_name, _time[0], _time[1])
        {
        }
    }

    public void NextInterstitial()
    {
        if(currentGo != null)
        {
            // DestroyImmediate removes the previous instance before the next one is created in the
            // same container.
            DestroyImmediate(currentGo);
        }

        if (promotionsData.Count == 0)
        {
            if(OnClosedInterstitials != null)
            {
                OnClosedInterstitials();
            }
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
        }
        else
        {
            var item = promotionsData.First();
            // The entry is removed before it is shown, so each promotion appears at most once per
            // run of this popup.
            promotionsData.Remove(item.Key);
            

            currentGo = UnityEngine.Object.Instantiate<GameObject>(item.Value, container);
            currentGo.name = item.Value.name;

            (currentGo.transform as RectTransform).anchoredPosition3D = (item.Value.transform as RectTransform).anchoredPosition3D;
            (currentGo.transform as RectTransform).sizeDelta = (item.Value.transform as RectTransform).sizeDelta;
            // Copies the prefab's anchored position, size and scale onto the clone, so it keeps
            // the prefab's layout after being parented under container.
            currentGo.transform.localScale = (item.Value.transform as RectTransform).localScale;

            var infoConfigurator = currentGo.GetComponent<InfoConfigurator>();

            if (infoConfigurator != null)
            {
                infoConfigurator.InitComponent(item.Key);

                // OnShowedInterstitial fires only when the instance has an InfoConfigurator;
                // without one, only a warning is logged.
                if (OnShowedInterstitial != null)
                {
                    OnShowedInterstitial(currentGo.name);
                }
            }
            else
            {
                Debug.LogWarning("There are no insterstitial configurator.");
            }

            // The promotion is recorded as shown and the game saved whether or not it had a
            // configurator.
            ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.store.SavePromotionAsShown(item.Key.name);
            ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.SaveGame(false, null);
        }
    }

    public void GoToShop()
    {
        // Adds an input lock context before opening the main store, then closes this popup.
        ElmeNex.Core.Utils.Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
        ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.paymentsManager.ShowMainStorePopUp();
        ClosePopupMap();
    }

    public void ClosePopupMap()
    {
        ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
    }
}
