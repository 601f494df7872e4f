using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends soundEvent each time the button on this object is clicked; callers may swap soundEvent
/// (for example to an error sound) before the next click.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonClickSound : MonoBehaviour
{
    public string soundEvent = "UI_Click";

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        button.onClick.AddListener(PlaySound);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(PlaySound);
    }

    public void PlaySound()
    {
        if (!string.IsNullOrEmpty(soundEvent))
        {
            AudioEventsBroadcaster.SendAudioEvent(soundEvent, MasterSoundManager.EventOption.PLAY, null);
        }
    }
}
