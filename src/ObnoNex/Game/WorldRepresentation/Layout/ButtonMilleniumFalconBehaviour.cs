using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    /// <summary>
    /// A button of the ship's layout: a tap sends its event name to the ship's controller through
    /// OnButtonFalconClicked (its animations can send other stage names with SendButtonEvent).
    /// </summary>
    public class ButtonMilleniumFalconBehaviour : MonoBehaviour, IPointerClickHandler
    {
        public static event Action<string> OnButtonFalconClicked;

        public string eventName = "OnFirstStageCompleted";
        public bool interactable = true;
        public string pressAudioEvent;

        public void OnPointerClick(PointerEventData eventData)
        {
            Press();
        }

        private void OnMouseUpAsButton()
        {
            Press();
        }

        public void Press()
        {
            if (!interactable || !isActiveAndEnabled)
            {
                return;
            }
            AudioEventsBroadcaster.SendAudioEvent(pressAudioEvent, MasterSoundManager.EventOption.PLAY, null);
            SendButtonEvent(eventName);
        }

        public void SendButtonEvent(string buttonEventName)
        {
            if (OnButtonFalconClicked != null && !string.IsNullOrEmpty(buttonEventName))
            {
                OnButtonFalconClicked(buttonEventName);
            }
        }
    }
}
