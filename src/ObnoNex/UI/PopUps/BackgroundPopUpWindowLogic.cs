/*
 * Lets any code show or hide a popup's background through static delegates: each instance adds its
 * handlers on Awake and removes them on OnDestroy, and the handlers drive the
 * BackgroundPopupWindowView on the same object. Invoking ShowBackground or HideBackground reaches
 * every live instance at once. OnOpen is raised after the base window-shown handling, only when it
 * has subscribers.
 */
using System;
using ObnoNex.UI.Windows;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class BackgroundPopUpWindowLogic : StarWarsWindowLogic
    {
        public static Action OnOpen;

        public static Action ShowBackground;

        public static Action HideBackground;

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);

            if (OnOpen != null)
            {
                OnOpen();
            }
        }

        protected void Awake()
        {
            this.SubscribeControlEvents();
        }

        protected void OnDestroy()
        {
            this.UnsubscribeControlEvents();
        }

        protected void SubscribeControlEvents()
        {
            ShowBackground += DoShowBackground;
            HideBackground += DoHideBackground;
        }

        protected void UnsubscribeControlEvents()
        {
            ShowBackground -= DoShowBackground;
            HideBackground -= DoHideBackground;
        }

        public void DoShowBackground()
        {
            GetComponent<BackgroundPopupWindowView>().ShowBackground();
        }

        public void DoHideBackground()
        {
            GetComponent<BackgroundPopupWindowView>().HideBackground();
        }
    }
}
