/*
 * When configured, fills goalCompletedText with the level-completed message for the current game's
 * win conditions.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class FreeFallViewConfigurator : WindowViewConfigurator
    {
        [Header("References")]
        [Space(5)]
        public Text goalCompletedText;

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            SetText();
        }
        protected void SetText()
        {
            // Returns early and leaves the text unchanged if the game instance is invalid or its
            // text controller or UI is missing. The checks short-circuit, so Instance is not read
            // once IsInstanceValid is false.
            if (!ObnoNex.Game.Match3Engine.GameFlow.SWGame.IsInstanceValid || (ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.levelCompletedTextController == null) || (ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI == null))
            {
                return;
            }
            goalCompletedText.text = ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.levelCompletedTextController.GetText(ElmeNex.Core.Utils.Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.CurrentWinConditions);
        }
    }
}
