using System;

namespace ObnoNex.AppManager
{
	/// <summary>
	/// The application's quit as DordaTo sees it: listeners (local notifications) get
	/// OnBeforeApplicationQuit before the objects are torn down.
	/// </summary>
	public partial class DordaTo
	{
		public event Action OnBeforeApplicationQuit;

		protected override void OnApplicationQuit()
		{
			if (OnBeforeApplicationQuit != null)
			{
				OnBeforeApplicationQuit();
			}
			base.OnApplicationQuit();
		}
	}
}
