using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the sprite of a button's image between its states: normal, highlighted (in use),
/// disabled (no uses left) and locked (not owned yet). A state without a sprite keeps the normal one.
/// </summary>
public class ButtonGraphicSwaper : MonoBehaviour
{
    public Image targetImage;
    public Sprite normalSprite;
    public Sprite highlightSprite;
    public Sprite disableSprite;
    public Sprite lockedSprite;

    private void Awake()
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
        }
        if (normalSprite == null && targetImage != null)
        {
            normalSprite = targetImage.sprite;
        }
    }

    public void SetNormalSprite()
    {
        SetSprite(normalSprite);
    }

    public void SetHighlightSprite()
    {
        SetSprite(highlightSprite);
    }

    public void SetDisableSprite()
    {
        SetSprite(disableSprite);
    }

    public void SetLockedSprite()
    {
        SetSprite(lockedSprite != null ? lockedSprite : disableSprite);
    }

    private void SetSprite(Sprite sprite)
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
        }
        if (targetImage != null)
        {
            targetImage.sprite = sprite != null ? sprite : normalSprite;
        }
    }
}
