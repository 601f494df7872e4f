/*
 * Window logic for the missions popup. It finds buttons by mission id through the configurator's
 * MissionButtons and forwards per-mission requests: entry animation, availability, tap complete,
 * hiding, disabling reward collection, and the world position of the progress icon. FocusOnMission
 * tweens the scroll content so a button outside the view comes into view, and raises
 * OnFocusOnMission on every path, including early exits. Each animation end toggles an open flag
 * that raises the open or close event, and foregrounding refreshes the video button set by the
 * configurator.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;

namespace ObnoNex.UI.Windows
{
	public class MissionsPopupWindowLogic : StarWarsWindowLogic 
	{
		public static event System.Action OnCloseMissionsPanel;
        public static event System.Action OnOpenMissionsPanel;
        public static event System.Action OnFocusOnMission;

		/// <summary>
		/// Duration in seconds of the DOTween move in FocusOnMission.
		/// </summary>
		public float focusOnMissionTime = 1.0f;

		public WindowAnimator windowAnimator;
		/// <summary>
		/// Toggled on every animation end, whichever animation ended: the first end raises the open
		/// event, the second the close event.
		/// </summary>
		private bool isOpen;
        /// <summary>
        /// Set by MissionsPopupConfigurator.GenerateVideoButton; stays null when no video button
        /// was built.
        /// </summary>
        private VideoRewardButtonController videoRewardButtonController;

        public VideoRewardButtonController VideoRewardButtonController
        {
            get { return this.videoRewardButtonController; }
            set { this.videoRewardButtonController = value; }
        }

        private void Start()
        {
            // The inspector value is replaced by the component on this object; without one, the
            // open and close events never fire.
            windowAnimator = this.GetComponent<WindowAnimator>();
            if (windowAnimator != null)
            {
                windowAnimator.OnAnimationEnd += HandleOnAnimationEnd;
            }
        }

        private void OnDestroy()
        {
            if (windowAnimator != null)
            {
                windowAnimator.OnAnimationEnd -= HandleOnAnimationEnd;
            }
        }

        /// <summary>
        /// Callers can wait for OnFocusOnMission as the completion signal, since every exit path
        /// raises it.
        /// </summary>
        public void FocusOnMission(string missionId)
		{
			var configurator = this.Window.WindowViewConfigurator as ObnoNex.UI.PopUps.MissionsPopupConfigurator;
			if (configurator == null)
			{
				EndFocusMission();
				return;
			}

			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
			{
				EndFocusMission();
				return;
			}

			var scrollRect = configurator.scrollRect;
			// A disabled scroll means fewer than 4 buttons (see ConfigureScroll), so all of them
			// are already laid out in view.
			if (scrollRect == null || scrollRect.enabled == false ) //Si no puede hacerse scroll no tiene sentido buscar la mision
			{
				EndFocusMission();
				return;
			}

			RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
			RectTransform scrollContent = scrollRect.content;
			RectTransform missionButtonTransform = missionButton.GetComponent<RectTransform>();

			//Calculamos la posicion y tamaño en el mundo del panel que limita el scroll y la de la mision
			float scrollRectWorldCenterY = GetRectTransformWorldCenter(scrollRectTransform).y;
			float missionButtonWorldCenterY = GetRectTransformWorldCenter(missionButtonTransform).y;

			float scrollRectWorldHeight = GetRectTransformWorldSize(scrollRectTransform).y;
			float missionButtonWorldHeight = GetRectTransformWorldSize(missionButtonTransform).y;

			float scrollRectTopY = scrollRectWorldCenterY + scrollRectWorldHeight/2;
			float scrollRectBottomY = scrollRectWorldCenterY - scrollRectWorldHeight/2;

			float missionButtonTopY = missionButtonWorldCenterY + missionButtonWorldHeight/2;
			float missionButtonBottomY = missionButtonWorldCenterY - missionButtonWorldHeight/2;

			// True only when the button lies fully inside the scroll area vertically.
			bool vistable = scrollRectBottomY <= missionButtonBottomY && scrollRectTopY >= missionButtonTopY;

			//Si la mision ya se ve no hay ya que mover el scroll
			if (vistable)
			{
				EndFocusMission();
				return;
			}

			// Tenemos que sumar o restar depende de el signo de la diferencia
			float direction = Mathf.Sign(scrollRectWorldCenterY - missionButtonWorldCenterY);
			// Moves the content so the button ends flush with the nearer edge. Example: scroll
			// center 0 and height 10, button center -8 and height 2. The direction is +1 and
			// deltaY = 8 + (-5 + 1) = 4, which brings the button bottom from -9 to -5, the scroll
			// bottom.
			float deltaY = scrollRectWorldCenterY - missionButtonWorldCenterY + direction * (-scrollRectWorldHeight/2 + missionButtonWorldHeight/2);

			// Moves in world space without snapping, and signals completion when the tween ends.
			scrollContent.DOMoveY(
				scrollContent.position.y + deltaY, 
				focusOnMissionTime, 
				false
			).OnComplete(()=> 
				{
					EndFocusMission(); 
				}
			);
		}

		/// <summary>
		/// Returns Vector3.zero when the button or its controller is not found.
		/// </summary>
		public Vector3 GetMissionButtonCollectTileTargetPosition(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return Vector3.zero;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return Vector3.zero;

			return GetRectTransformWorldCenter(missionButtonController.progressGoalIconImage.transform as RectTransform);
		}

		public void DisableCollectRewardMission(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return;

			// Only sets the flag; MissionButtonController decides what it changes.
			missionButtonController.disableCollectReward = true;
		}

		public void HideMission(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return;

			missionButtonController.hiddenAfterPopupOpened = true;
		}

		/// <summary>
		/// Null or empty ids are skipped; an unknown id does nothing.
		/// </summary>
		public void ExecuteEntryAnimationForMissions(System.Collections.Generic.List<string> missionsIds)
		{
			if (missionsIds == null || missionsIds.Count == 0)
				return;

			for (int i = 0; i < missionsIds.Count; i++)
			{
				string missionId = missionsIds[i];
				if (string.IsNullOrEmpty(missionId))
					continue;

				ExecuteEntryAnimationForMission(missionId);
			}
		}

		public void ExecuteEntryAnimationForMission(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return;

			missionButtonController.ExecuteEntryAnimation();
		}

		public void ShowMissionAvailable(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return;

			missionButtonController.ShowAvailable();
		}

		public void ShowMissionTapComplete(string missionId)
		{
			GameObject missionButton = this.GetMissionButtonGameObject(missionId);
			if (missionButton == null)
				return;

			MissionButtonController missionButtonController = missionButton.GetComponent<MissionButtonController>();
			if (missionButtonController == null)
				return;

			missionButtonController.ShowTapComplete();
		}

		/// <summary>
		/// Does nothing when the current window is not a MapMainWindowLogic.
		/// </summary>
		public override void ExitButton() 
		{
			var windowLogic = Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as MapMainWindowLogic;

			if (windowLogic == null)
				return;

			windowLogic.CloseMissionsPopup(false);
		}

		public void ShowInfo() 
		{
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.MissionCyclePopup, null, NavigationActionPriority.ExecuteWhenReady);
		}

		private void HandleOnAnimationEnd(GUIAnimation animation)
        {
            OpenClosePopUp();
        }

        private void OpenClosePopUp()
        {
			isOpen = !isOpen;

            if (isOpen)
			{
                if (OnOpenMissionsPanel != null)
                    OnOpenMissionsPanel();
            }
			else 
			{
                if (OnCloseMissionsPanel != null)
                    OnCloseMissionsPanel();
			}
        }

		/// <summary>
		/// Linear search returning the first button whose MissionId matches. Returns null when the
		/// configurator is not a MissionsPopupConfigurator or no button matches.
		/// </summary>
		public GameObject GetMissionButtonGameObject(string missionId)
		{
			var configurator = this.Window.WindowViewConfigurator as ObnoNex.UI.PopUps.MissionsPopupConfigurator;
			if (configurator == null)
				return null;

			var missionButtonsGameObjects = configurator.MissionButtons;
			if (missionButtonsGameObjects == null)
				return null;

			for (int i = 0; i < missionButtonsGameObjects.Count; i++)
			{
				var mission = missionButtonsGameObjects[i];

				if (mission == null)
					continue;

				var missionButton = mission.GetComponent<MissionButtonController>();
				if (missionButton == null)
					continue;

				if (missionButton.MissionId == missionId)
					return mission;
			}

			return null;
		}

		private void EndFocusMission()
		{
			if (OnFocusOnMission != null)
				OnFocusOnMission();
		}

		private Vector3 GetRectTransformWorldCenter(RectTransform rectTransform)
		{
			Vector3[] pointss = new Vector3[4];
			rectTransform.GetWorldCorners(pointss);
			// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so halfway
			// from corner 0 to corner 2 is the center.
			Vector3 center = (pointss[2] - pointss[0]) / 2 + pointss[0];

			return center;
		}

		private Vector3 GetRectTransformWorldSize(RectTransform rectTransform)
		{
			Vector3[] pointss = new Vector3[4];
			rectTransform.GetWorldCorners(pointss);
			// The diagonal from bottom-left to top-right; its y is the world height used by
			// FocusOnMission.
			Vector3 worldSize = pointss[2] - pointss[0];

			return worldSize;
		}

        protected override void WindowOnForeground(Window window)
        {
            base.WindowOnForeground(window);
            // Refreshes the text when the popup returns to the foreground, if a video button was
            // registered.
            if (VideoRewardButtonController != null)
            {
                VideoRewardButtonController.RefreshText();
            }
        }
    }
}
