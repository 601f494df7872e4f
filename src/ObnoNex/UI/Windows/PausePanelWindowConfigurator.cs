/*
 * Configures the pause panel's layout. DynamicConfigure shows the Android panel when the context
 * is UI_Android and the default panel otherwise. StaticConfigure runs when an event is in progress
 * and the level has already consumed a life. It then hides every restart button and sets the
 * spacing of each listed vertical layout group to 35.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;


namespace ObnoNex.UI.Windows
{
    public class PausePanelWindowConfigurator : WindowViewConfigurator
    {
        public GameObject defaultPanel;
        public GameObject androidPanel;
        public List<GameObject> restartButtons = new List<GameObject>();
        public List<VerticalLayoutGroup> verticalLayout = new List<VerticalLayoutGroup>();

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (configuration.Context == WindowContext.UI_Android)
            {
                defaultPanel.SetActive(false);
                androidPanel.SetActive(true);
            }
            else
            {
                defaultPanel.SetActive(true);
                androidPanel.SetActive(false);
            }
        }

        protected internal override void StaticConfigure()
        {
            // Both conditions must hold; outside an event, or before a life is consumed, the
            // restart buttons and spacing stay as set in the scene.
            if (Singleton<DordaTo>.Instance.eventsController.InEvent && Singleton<SWGame>.Instance.Logic.LifeConsumed)
            {
                foreach(GameObject restart in restartButtons)
                {
                    restart.SetActive(false);
                }
                foreach(VerticalLayoutGroup verticalLayoutGroup in verticalLayout)
                {
                    verticalLayoutGroup.spacing = 35.0f;
                }
            }
        }
    }
}
