/*
 * Window logic for the locked-memory popup. Its three overrides only call the base implementation.
 * The Configurator property looks up the current popup's view configurator as a
 * MemoryLockedViewConfigurator and caches it.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI.Windows
{
	public class MemoryLockedWindowLogic : StarWarsWindowLogic
	{
		private ObnoNex.UI.PopUps.MemoryLockedViewConfigurator configurator;
		private ObnoNex.UI.PopUps.MemoryLockedViewConfigurator Configurator
		{
			get
			{
				// Caches only a non-null result; a failed lookup is retried on the next access.
				if(configurator == null)
					configurator = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as ObnoNex.UI.PopUps.MemoryLockedViewConfigurator;
				return configurator;
			}
		}

		protected override void WindowPreShow(Window window, bool forward)
		{
			base.WindowPreShow(window, forward);
		}

		protected override void WindowShown(Window window)
		{
			base.WindowShown(window);
		}

		protected override void WindowPreHide(Window window, bool forward)
		{
			base.WindowPreHide(window, forward);
		}
	}
}
