/*
 * A UIObject that fades by tweening the alpha of its first child Image, and of every Image under
 * that one, over fadeTime. On Init it puts the configured background sprite on that first image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIPanel: UIObject {
	[Header("UIPanel")]

	public Sprite backgroundImage;

	private Image	uiImage;
	private Image[] otherImages;

	public override void Awake()
	{
		base.Awake ();
		uiImage = GetComponentInChildren<Image> ();
		if (uiImage != null)
			otherImages = uiImage.GetComponentsInChildren<Image> ();
	}

	public override void Init() {
		base.Init ();

		SetBackground (backgroundImage);
	}
	public override void FadeIn() {
		base.FadeIn ();

		// uiImage is used without a null check, so a panel with no child Image fails here.
		uiImage.DOFade (1, fadeTime);
		if (otherImages != null && otherImages.Length > 0) {
			foreach(Image img in otherImages) {
				img.DOFade (1, fadeTime);
			}
		}
	}

	public override void FadeOut() {
		base.FadeOut ();
		uiImage.DOFade (0, fadeTime);
		if (otherImages != null && otherImages.Length > 0) {
			foreach(Image img in otherImages) {
				img.DOFade (0, fadeTime);
			}
		}

	}

	public virtual void SetBackground(Sprite sprite) {
		backgroundImage = sprite;
		if(uiImage != null) {
			uiImage.sprite = backgroundImage;
		}
	}
}
