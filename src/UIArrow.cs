/*
 * UI element whose child Image fades along with the base fade and can be rotated around z. Awake
 * must run before FadeIn, FadeOut or SetArrowRotation, because they use the Image found there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIArrow : UIObject
{
    [Header("UIImage")]
    private Image uiImage = null;

    public override void Awake()
    {
        base.Awake();
        uiImage = GetComponentInChildren<Image>();
    }

    public override void Init()
    {
        base.Init();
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

    public void SetArrowRotation(float rotation)
    {
        uiImage.rectTransform.rotation = Quaternion.Euler(0, 0, rotation);
    }
}
