namespace ObnoNex.UI.Windows
{
	using AppManager;
	using ElmeNex.Core.Utils;
	using Game.Match3Engine.GameFlow;
	using PopUps;
	using UnityEngine;
	using Utils;

	/// <summary>
	/// Virtual store window logic.
	/// </summary>
	public class VirtualStoreWindowLogic : StarWarsWindowLogic
	{
		/// <summary>
		/// When true, the game HUD is hidden while the store is open and shown again when it
		/// closes.
		/// </summary>
		public bool hideGameUIWhenShown = true;

		/// <summary>
		/// Subscribes to needed events.
		/// </summary>
		private void Awake()
		{
			// Subscribed on Awake and removed on OnDestroy, so purchase presses are handled even
			// while the window is hidden.
			VirtualBundleStoreItemPopUpButton.OnVirtualStoreItemButtonPushed += this.HandleOnVirtualStoreItemButtonPushed;
		}

		/// <summary>
		/// Unsubscribes from events.
		/// </summary>
		private void OnDestroy()
		{
			VirtualBundleStoreItemPopUpButton.OnVirtualStoreItemButtonPushed -= this.HandleOnVirtualStoreItemButtonPushed;
		}

		/// <summary>
		/// Invoked when the window is about to be shown to the screen.
		/// </summary>
		/// <param name="window">The window about to be shown.</param>
		/// <param name="forward">If the window in on forward.</param>
		protected override void WindowPreShow(Window window, bool forward)
		{
			base.WindowPreShow(window, forward);

			// Game time is stopped while the store is open; WindowPreHide resumes it, so the two
			// must stay paired.
			Singleton<StarWarsUtils>.Instance.SaveAndStopTime();

			// IsInstanceValid guards against the store opening with no game running.
			if (hideGameUIWhenShown && Singleton<SWGame>.IsInstanceValid)
			{
				Singleton<SWGame>.Instance.UI.DoHideGameUI();
			}
		}

		/// <summary>
		/// Invoked when the view is shown to the stage.
		/// </summary>
		/// <param name="window">The window shown.</param>
		protected override void WindowShown(Window window)
		{
			base.WindowShown(window);
		}

		/// <summary>
		/// Invoked when the window animations just started.
		/// </summary>
		/// <param name="window">The window that started it's animations.</param>
		/// <param name="guiAnimationContext">The gui animation context.</param>
		protected override void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
		{
			base.WindowAnimationStarted(window, guiAnimationContext);
		}

		/// <summary>
		/// Invoked when the window is about to be hidden from view.
		/// </summary>
		/// <param name="window">The window about to e hidden.</param>
		/// <param name="forward">If the window is about to go forward.</param>
		protected override void WindowPreHide(Window window, bool forward)
		{
			base.WindowPreHide(window, forward);

			Singleton<StarWarsUtils>.Instance.ResumeTime();

			if (hideGameUIWhenShown && Singleton<SWGame>.IsInstanceValid)
			{
				Singleton<SWGame>.Instance.UI.DoShowGameUI(true);
			}
		}

		protected override void WindowOnForeground(Window window)
		{
			base.WindowOnForeground(window);
		}

		/// <summary>
		/// Triggers buying the corresponding pack.
		/// </summary>
		/// <param name="paymentId">The id of the package to purchase.</param>
		private void HandleOnVirtualStoreItemButtonPushed(string paymentId)
		{
			// Every button press starts a purchase; nothing here filters duplicate presses.
			Singleton<DordaTo>.Instance.paymentsManager.PurchaseVirtualProduct(paymentId, false);
		}
	}
}
