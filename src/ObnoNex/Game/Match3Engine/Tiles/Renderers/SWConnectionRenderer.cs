using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	/// <summary>
	/// Renderer of a connection tile (coins): animator triggers when it connects to its group, when
	/// the group breaks, and when it leaves the board.
	/// </summary>
	public class SWConnectionRenderer : SWNormalRenderer
	{
		public string connectTrigger = "Connected";
		public string disconnectTrigger = "Disconnect";
		public string exitTrigger = "Traveling";
		public string beforeExitTrigger = "BeforeExit";

		private Animator animator;
		private bool isConnected;

		public override void Init(params object[] initParameters)
		{
			base.Init(initParameters);
			animator = GetComponentInChildren<Animator>();
			isConnected = false;
		}

		public virtual void DoConnectAnim()
		{
			isConnected = true;
			SetTrigger(connectTrigger);
		}

		public virtual void DoDisconnectAnim()
		{
			isConnected = false;
			SetTrigger(disconnectTrigger);
		}

		public virtual void DoEffectOnExitAnim()
		{
			SetTrigger(exitTrigger);
		}

		public virtual void DoEffectBeforeExitAnim()
		{
			SetTrigger(beforeExitTrigger);
		}

		private void SetTrigger(string trigger)
		{
			if (animator == null)
			{
				animator = GetComponentInChildren<Animator>();
			}
			if (animator != null && !string.IsNullOrEmpty(trigger))
			{
				animator.SetTrigger(trigger);
			}
		}
	}
}
