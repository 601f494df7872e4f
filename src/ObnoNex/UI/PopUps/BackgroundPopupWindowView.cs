/*
 * Popup view that sends the same Show or Hide trigger to every animator in its background list, in
 * list order, with no per-entry check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class BackgroundPopupWindowView : PopupWindowView
    {
        public List<Animator> backgroundAnimators;

        public void ShowBackground()
        {
            for (int i = 0, n = backgroundAnimators.Count; i < n; i++)
            {
                backgroundAnimators[i].SetTrigger("Show");
            }
        }

        public void HideBackground()
        {
            for (int i = 0, n = backgroundAnimators.Count; i < n; i++)
            {
                backgroundAnimators[i].SetTrigger("Hide");
            }
        }
    }
}
