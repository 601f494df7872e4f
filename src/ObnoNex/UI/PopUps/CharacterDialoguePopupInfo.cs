/*
 * Carries the dialogue popup's dialogs and the voice-over key sent when it closes.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections.Generic;
    using AppManager;
    using Core.Json.Missions;
    using UnityEngine;

    public class CharacterDialoguePopupInfo
    {
        public string audioVOKey;
        public List<MissionDialogConfig> dialogs;
    }
}
