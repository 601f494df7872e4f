/*
 * Buttons on the data conflict popup report the local or cloud choice through the static
 * OnSelectedData action, then close the popup.
 */
using System;
using ObnoNex.AppManager;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class DataConflictPopupWindowLogic : StarWarsWindowLogic
    {
        public static Action<SelectConflictType> OnSelectedData;

        #region PUBLIC_METHODS
        public void SelectLocal()
        {
            Select(SelectConflictType.LOCAL);
        }

        public void SelectCloud()
        {
            Select(SelectConflictType.CLOUD);
        }
        #endregion

        #region PRIVATE_METHODS
        private void Select(SelectConflictType type)
        {
            // Listeners run before the popup closes; with none attached, the popup still closes.
            if (OnSelectedData != null) OnSelectedData(type);
            WindowManager.Instance.ClosePopup(WindowId.DataConflictPopup, NavigationActionPriority.ExecuteWhenReady);
        }
        #endregion
    }
}
