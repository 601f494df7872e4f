using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a board element gives its counter panel: the pair it counts, where the panel sits and what
/// it follows.
/// </summary>
[System.Serializable]
public class UICounterPanelData
{
    [System.NonSerialized]
    public DestroyTilesPair tilePair;
    public Transform panelUiTransform;
    public Transform trasnformToFollow;
    public Vector3 offset;
}

/// <summary>
/// Small counter shown over a board element (a cage's lives...): it starts at the pair's number,
/// shows each new count it is given, follows its element and plays its end when the element is done.
/// </summary>
public class UICounterPanel : MonoBehaviour
{
    public Text counterText;
    public Animator animator;

    private UICounterPanelData data;

    public void InitComponent(UICounterPanelData panelData)
    {
        data = panelData;
        gameObject.SetActive(true);
        if (data != null && data.panelUiTransform != null)
        {
            transform.position = data.panelUiTransform.position + data.offset;
        }
        SetCurrentDestroyTiles(data != null && data.tilePair != null ? data.tilePair.number : 0);
    }

    public void SetCurrentDestroyTiles(int current)
    {
        if (counterText != null)
        {
            counterText.text = current.ToString();
        }
    }

    /// <summary>
    /// Plays the panel's "Finish" animation when it has one, else hides it.
    /// </summary>
    public void FinishPanelUI()
    {
        if (animator != null)
        {
            animator.SetTrigger("Finish");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        if (data != null && data.trasnformToFollow != null)
        {
            transform.position = data.trasnformToFollow.position + data.offset;
        }
    }
}
