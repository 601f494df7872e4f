/*
 * Button input that invokes a UnityEvent and then sends a click audio event. In Start it
 * optionally adds restrictions against multi-touch and against an open popup.
 */
using UnityEngine;
using UnityEngine.Events;

public class InputUnityAction : GUIInput
{
    public UnityEvent action;
    public string clickAudioEvent;
    public bool popUpOpenRestriction;
    public bool multiTouchRestriction = true;

    #region Restrictions
    public class MultitouchRestriction : InputManager.InputRestriction
    {
        public override bool CheckRestriction()
        {
            // Two or more simultaneous touches fail the check.
            return Input.touchCount <= 1;
        }
    }

    public class PopUpOpenRestriction : InputManager.InputRestriction
    {
        public override bool CheckRestriction()
        {
            return !(ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup != null);
        }
    }
    #endregion

    public override void Action()
    {
        action.Invoke();
        AudioEventsBroadcaster.SendAudioEvent(clickAudioEvent, MasterSoundManager.EventOption.PLAY);
    }

    public override void Start()
    {
        base.Start();
        // Runs after base.Start, so the list exists before anything is added to it.
        if (multiTouchRestriction) restrictions.Add(new MultitouchRestriction());
        if (popUpOpenRestriction) restrictions.Add(new PopUpOpenRestriction());
    }

}
