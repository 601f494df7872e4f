/*
 * UI element that shows a sprite on the first child Image at a given size. Init applies the
 * inspector sprite and size. The fades tween the Image's alpha over fadeTime. SetImage ignores
 * null but still refreshes the Image's enabled state, so the Image stays hidden until a sprite is
 * set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIImage : UIObject
{
    [Header("UIImage")]
    public Sprite image = null;
    private Image uiImage = null;
    public Vector2 size = new Vector2(20, 20);

    public override void Awake()
    {
        base.Awake();
        uiImage = GetComponentInChildren<Image>();
    }

    public override void Init()
    {
        base.Init();
        SetImage(image);
        SetSize(size);

    }

    public override void FadeIn()
    {
        base.FadeIn();
        uiImage.DOFade(1, fadeTime);
    }

    public override void FadeOut()
    {
        base.FadeOut();
        uiImage.DOFade(0, fadeTime);
    }

    public virtual void SetImage(Sprite sprite)
    {
        if (sprite != null)
        {
            image = sprite;
            if (uiImage)
            {
                uiImage.sprite = image;
            }
        }
        // Enabled follows the stored image, not the argument, so SetImage(null) after a sprite was
        // set keeps the Image visible.
        uiImage.enabled = image != null;
    }

    public virtual void SetSize(Vector2 _size)
    {
        size = _size;
        if (uiImage)
        {
            // sizeDelta equals the size only when the anchors coincide; with stretched anchors it
            // is added to the anchored area.
            uiImage.rectTransform.sizeDelta = size;
        }

    }

}
