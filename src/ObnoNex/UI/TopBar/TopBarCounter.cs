using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the top-bar counters of the map and event screens: the counter's object (hidden
/// whole), its button (the counter opens its store) and its label.
/// </summary>
public abstract class TopBarCounter : MonoBehaviour
{
    [SerializeField]
    protected Button button;

    [SerializeField]
    protected Text counter;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetButtonInteractable(bool interactable)
    {
        if (button != null)
        {
            button.interactable = interactable;
        }
    }

    protected void SetCounterText(string text)
    {
        if (counter != null)
        {
            counter.text = text;
        }
    }
}
