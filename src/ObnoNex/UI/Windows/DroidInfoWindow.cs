/*
 * Shows the FSM's selected memory: its name upper-cased as stored, and its description through
 * localization. DynamicConfigure refreshes it when the window is configured. DroidInfoWindowLogic
 * calls UpdateUI after changing the selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    using Planet;
    using Core.Json;
    using ObnoNex.DroidBay;
    using ElmeNex.Core.Utils;
    using AppManager;
    using TMPro;
    using UnityEngine.EventSystems;
    public class DroidInfoWindow : WindowViewConfigurator
    {
#region Inspector
    
        [Header("References")]
        public Text memoryName;
        public Text memoryDescription;

#endregion

#region Events
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            UpdateUI();
        }
#endregion

#region Public Methods
        public void UpdateUI()
        {
            // Needs a valid FSM with a selected memory.
            memoryName.text = Singleton<DroidBayFSM>.Instance.CurrentMemoryData.memoryName.ToUpper();
            memoryDescription.text = Singleton<DordaTo>.Instance.localization.Get(Singleton<DroidBayFSM>.Instance.CurrentMemoryData.memoryDescription);
        }

#endregion

    }
}
