/*
 * A UIObject that keeps text and colour in fields and copies them to the first child Text
 * component when there is one. Init applies the inspector values, and the fades tween the text's
 * alpha over fadeTime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIText: UIObject {
	[Header("UIText")]
	public string text;
	protected Text uiText;
	public Color textColor = Color.white;

	public override void Awake()
	{
		base.Awake ();
		uiText = GetComponentInChildren<Text> ();
	}

	public override void Init() {
		base.Init ();

		SetText (text);
		SetColor (textColor);
	}
	public override void FadeIn() {
		base.FadeIn ();
		uiText.DOFade (1, fadeTime);
	}

	public override void FadeOut() {
		base.FadeOut ();
		uiText.DOFade (0, fadeTime);
	}

	public void SetText(string _text) {
		text = _text;
		// The field is updated even without a Text component, so the value is kept even when there
		// is no component to show it.
		if(uiText != null) {
			uiText.text = text;
		}
	}
	public void SetColor(Color _color) {
		textColor = _color;
		if(uiText != null) {
			uiText.color = textColor;
		}
	}

}
