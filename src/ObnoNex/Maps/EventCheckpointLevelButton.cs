using System;
using ObnoNex.Maps.Bases;

namespace ObnoNex.Maps
{
    /// <summary>
    /// A checkpoint level of an event map: a lost level sends the player back to the last
    /// checkpoint won, and winning it opens its chest of rewards.
    /// </summary>
    public class EventCheckpointLevelButton : EventLevelButton
    {
        public static new event Action<int> OnOpenedLevelInfo;

        public void OpenChest()
        {
            LevelButtonRenderer levelRenderer = abtractLevelButtonRenderer as LevelButtonRenderer;
            if (levelRenderer != null)
            {
                levelRenderer.OpenChest();
            }
        }

        protected override void RaiseOpenedLevelInfo()
        {
            if (OnOpenedLevelInfo != null) OnOpenedLevelInfo(levelNumber);
        }
    }
}
