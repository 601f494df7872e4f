/*
 * Base behaviour for screen UI elements that can follow a world object. Each frame, the target's
 * position is projected through the camera that renders the target's layer, mapped into the UI
 * camera's world space, and z is set to 0. FadeIn and FadeOut are hooks that subclasses extend;
 * FadeOut also calls SetVisible(false) after fadeTime seconds.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;

public class UIObject : MonoBehaviour
{
		[Header("UIObject")]
		public Transform 		transformToFollow;
		protected RectTransform rectTransform;
		private Camera 			originCamera;
		private Transform		_trasform;
		public float fadeTime = 0.5f;

		public RectTransform RectTransform {
				get {
						return rectTransform;
				}
		}

		public virtual void Awake ()
		{
				rectTransform = GetComponent<RectTransform> ();
				_trasform = GetComponent<Transform> ();

		}

		public virtual void Init ()
		{
		}

		public virtual void FadeIn() {
				SetVisible (true);
		}

		
		public virtual void FadeOut() {
			Singleton<RenneZoUtils>.Instance.DoAfterSeconds (fadeTime, () => {
				// Unity's null check is true for a destroyed object, so the delayed call is
				// skipped if the element was destroyed during the wait.
				if (this != null) {
					SetVisible (false);
				}
			});
		}

		public void SetVisible(bool visible) {
		}

		public virtual void Update(){
			FollowTransform();
		}

		public void SetTransformToFollow(Transform trans)
		{
			transformToFollow = trans;

			if (transformToFollow != null) {
				// The camera is found by the target's layer. Without it, FollowTransform leaves
				// the position unchanged.
				originCamera = Singleton<RenneZoUtils>.Instance.GetCameraLayer (transformToFollow.gameObject.layer);
			}
			// The element is positioned at once instead of waiting for the next Update.
			FollowTransform ();
		}

		public void FollowTransform()
		{
			if (transformToFollow != null && originCamera != null) {
				_trasform.position = Singleton<SWGame>.Instance.UI.uiCamera.ScreenToWorldPoint(originCamera.WorldToScreenPoint(transformToFollow.position)) ;
				// Flattening z keeps the element on the UI plane whatever depth ScreenToWorldPoint
				// returns.
				_trasform.position = new Vector3 (_trasform.position.x, _trasform.position.y, 0);
			}
		}
}
