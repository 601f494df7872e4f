/*
 * Steps a tutorial panel through several localized texts before handing over to the base tutorial
 * flow. Each Continue call advances the counter, shows texts[counter] in the tutorial view, and
 * plays the matching voice-over when one exists. Once every text has been shown, the next call
 * runs the base Continue.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI.PopUps;

namespace ObnoNex.UI.Windows
{
    public class MultiTutorialPanelWindowLogic : TutorialPanelWindowLogic
    {
        public string[] texts;
        public string[] audioVO;
        /// <summary>
        /// Starts at -1 so the first Continue shows texts[0]; with two texts, the third call falls
        /// through to base.Continue.
        /// </summary>
        int counter = -1;

        float audioDelay = 0.5f;

        public override void Continue()
        {
            counter++;
            if (counter < texts.Length)
            {
                UITutorialViewConfigurator configurator = this.Window.WindowViewConfigurator as UITutorialViewConfigurator;
                configurator.tutorialText.text = Singleton<DordaTo>.Instance.localization.Get(texts[counter]);
                // audioVO may be shorter than texts; later texts are then shown without a
                // voice-over.
                if (counter<audioVO.Length)
                {
                    Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(audioVO[counter],audioDelay);
                }
            }
            else
            {
                base.Continue();
            }
        }
    }  
}
