/*
 * Progress bar made of two Images. The first Image found on this object or its children is the
 * bar, and the first Image under the bar's first child is the fill. Init applies the inspector
 * sprites and amount. SetProgress tweens the fill amount, and the fades tween the bar, the fill
 * and any decorators. PlaceSeparators shows separators that split the fill's width into equal
 * parts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;

public class UIBar : UIObject
{
    [Header("UIBar")]
    public Sprite barImage;
    public Sprite progressBarImage;
    [Range(0,1)] public float ammount;
    protected Image bar;
    protected Image progressBar;

    [Header("Add to list any image with aesthetic purpose. Can be empty.")]
    public Image[] imageDecorators; //Can be empty

    public Image[] separators;

    public override void Awake()
    {
        base.Awake();
        bar = GetComponentInChildren<Image>();
        // The bar must have at least one child, and the fill Image is looked up on that first
        // child or below it.
        progressBar = bar.transform.GetChild(0).GetComponentInChildren<Image>();

    }

    public override void Init()
    {
        base.Init();
        SetBarImage(barImage);
        SetBarProgressImage(progressBarImage);
        SetProgress(ammount);
    }

    public override void FadeIn()
    {
        base.FadeIn();
        bar.DOFade(1, fadeTime);
        progressBar.DOFade(1, fadeTime);

        // Null entries in imageDecorators are skipped.
        foreach(Image img in imageDecorators)
        {
            if (img != null)
            {
                img.DOFade(1, fadeTime);
            }
        }
    }

    public override void FadeOut()
    {
        base.FadeOut();
        bar.DOFade(0, fadeTime);
        progressBar.DOFade(0, fadeTime);

        foreach (Image img in imageDecorators)
        {
            if (img != null)
            {
                img.DOFade(0, fadeTime);
            }
        }
    }

    public virtual void SetProgress(float value01)
    {
        // The value is stored even before Awake has found the fill; Init applies it later.
        ammount = value01;
        if(progressBar != null) {
            // Linear tween over 0.25 s from the current fill to the new value.
            progressBar.DOFillAmount(ammount, 0.25F).SetEase(Ease.Linear);
        }
    }

    public virtual void SetBarImage(Sprite sprite)
    {
        barImage = sprite;
        if(bar != null) {
            bar.sprite = sprite;
        }
    }

    public virtual void SetBarProgressImage(Sprite sprite)
    {
        progressBarImage = sprite;
        if(progressBar != null) {
            progressBar.sprite = sprite;
        }
    }

    public void PlaceSeparators(int size)
    {
        // All separators are hidden first, so a smaller size removes ones placed earlier.
        foreach(Image g in separators){
            g.gameObject.SetActive(false);
        }

        // rect.min.x is the left edge relative to the pivot; with a centred pivot and a width of
        // 300 it is -150.
        float xMinLimit = progressBar.rectTransform.rect.min.x; //Left value wall of the bar
        float xBarWidth = progressBar.rectTransform.rect.width; //Bar width

        // Only sizes 2 and 3 place separators; 1 or less, and any larger size, leave them all
        // hidden.
        if (size <= 1) {
        }
        else if(size == 2)
        {
            separators[0].gameObject.SetActive(true);
            // Example: a left edge of -150, a width of 300 and size 2 give x = -150 + 150 = 0.
            separators[0].rectTransform.anchoredPosition = new Vector2(xMinLimit + xBarWidth/ size, 0);
        }
        else if(size == 3)
        {
            separators[0].gameObject.SetActive(true);
            separators[1].gameObject.SetActive(true);
            separators[0].rectTransform.anchoredPosition = new Vector2(xMinLimit + xBarWidth / size, 0);
            // Needs at least two separators. With size 3 and the same bar, they land at -150 + 100
            // = -50 and -150 + 200 = 50.
            separators[1].rectTransform.anchoredPosition = new Vector2(xMinLimit + (2 * (xBarWidth / size)), 0);
        }
    }
}
