/*
 * Base component for promotion actions, each initialized from the popup's promotion data.
 */
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public abstract class AbstractPromotionAction : MonoBehaviour {

    public abstract void InitComponent(InterstitialPopupConfigurator.InfoPromotionData _promotion);
}
