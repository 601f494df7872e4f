/*
 * Instantiates the prefab given as the first configuration parameter under container, copies the
 * prefab's layout onto it, and initialises its InfoConfigurator with no data.
 */
using ObnoNex.Game;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class GenericInfoViewConfigurator : WindowViewConfigurator
    {
        [Header("References")]
        public RectTransform container;

        private GameObject currentGo;
        private GameObject prefab;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            prefab = configuration.parameters[0] as GameObject;
            this.currentGo = UnityEngine.Object.Instantiate<GameObject>(prefab, container);

            (currentGo.transform as RectTransform).anchoredPosition3D = (prefab.transform as RectTransform).anchoredPosition3D;
            (currentGo.transform as RectTransform).sizeDelta = (prefab.transform as RectTransform).sizeDelta;
            currentGo.transform.localScale = (prefab.transform as RectTransform).localScale;

            InfoConfigurator infoConfigurator = currentGo.GetComponent<InfoConfigurator>();
            // The prefab must carry an InfoConfigurator, because the result of GetComponent is
            // used without a null check.
            infoConfigurator.InitComponent();
        }
    }
}
