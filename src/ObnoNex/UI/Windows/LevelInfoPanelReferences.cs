/*
 * Serializable inspector references for one level info panel: its id, root object, a TextMeshPro
 * level label and a legacy Text level label, a goals wrapper and its reward containers.
 */
using System;
using TMPro;
using UnityEngine.UI;

using ElmeNex.Core.Utils;

using Core.Json.Levels;

using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.SceneManagement;
using ObnoNex.UI.Planet;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    [Serializable]
    public class LevelInfoPanelReferences
    {
        public string id;
        public GameObject panelGO;
        public TextMeshProUGUI levelLabel;
        public Text levelLabelNonRomanic;
        public TargetGoalUIWrapper goalsWrapper;
        public LevelInfoRewardContainer[] rewardContainers;

    }
}
