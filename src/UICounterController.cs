/*
 * Creates a counter widget from a Resources prefab through the game UI and then drives its text,
 * progress bar and visibility. The widget can be attached to a world transform and can show a tile
 * sprite. It starts faded out. BlockUI fades it in or out and blocks it, and after
 * HideUIPermanently, BlockUI always hides it. Text and block calls do nothing when creating the
 * widget returned null, and one of the Init overloads must run before any of them.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class  UICounterController  {
	protected string uiCounterPrefabName;
	protected Sprite tileSprite;
	protected Transform followTransfom;
	private UICounter uiCounter;
	private bool hideUi;
	private bool isValid;

	public void Init(Sprite _tileSprite, Transform _followTransform, string _uiCounterPrefab = "UICounter") {

		uiCounterPrefabName = _uiCounterPrefab;
		tileSprite = _tileSprite;
		followTransfom = _followTransform;
		CreateUIPanel ();
	}

	public void Init(string _uiCounterPrefab, Transform _followTransform = null) {
		uiCounterPrefabName = _uiCounterPrefab;
		followTransfom = _followTransform;
		CreateUIPanel ();
	}

	public void SetPosition(Vector3 _pos) {
		uiCounter.SetPosition (_pos);
	}


	public void UpdateUICounter(DestroyTilesPair pair) {
		// Shows the pair's current and number values as the count and progress.
		UpdateUICounter(pair.current, pair.number);
	}

	public void UpdateUICounter(int current, int number) {
		if (isValid) {
			uiCounter.SetText (string.Format("{0}/{1}", current, number));
			// Example: current 3 and number 12 show "3/12" and set progress to 0.25. The casts
			// avoid integer division, which would give 0.
			uiCounter.SetProgress ((float)current / (float)number);
		}
	}

	public void UpdateUICounter(string current) {
		if (isValid) {
			uiCounter.SetText (current);
		}
	}

	private void CreateUIPanel() {		
		uiCounter = Singleton<SWGame>.Instance.UI.CreateNewUICounter (Resources.Load<UICounter> (uiCounterPrefabName));

		if (uiCounter != null) {				
			if (followTransfom != null) {
				uiCounter.SetTransformToFollow (followTransfom);
			} 

			if (tileSprite != null) {
				uiCounter.SetImage (tileSprite);
			}

			uiCounter.Init ();
			uiCounter.FadeOut ();
			// Only set after a widget was really created, which guards every later text and block
			// call.
			isValid = true;
		}
	}

	public void BlockUI(bool val) {
		if (isValid) {
			bool activeVal = val;
			// Once hidden permanently, the counter stays faded out and blocked whatever the caller
			// passes.
			if (hideUi)
				activeVal = true;

			if (uiCounter != null) {
				if (activeVal) {
					uiCounter.FadeOut ();
				} else {
					uiCounter.FadeIn ();
				}


				uiCounter.Block (activeVal);

			}
		}
	}

	public UICounter GetUICounter() {
		return uiCounter;
	}

	public void HideUIPermanently() {
		hideUi = true;
	}
}
