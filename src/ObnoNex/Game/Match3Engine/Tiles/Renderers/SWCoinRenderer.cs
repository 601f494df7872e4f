/*
 * Drives a coin tile's Animator and glow object through connect, disconnect and traveling triggers
 * on top of the connection renderer. Init must run first, because it finds the child Animator and
 * hides the glow.
 */
using ObnoNex.Game.Match3Engine.Tiles;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
	public class SWCoinRenderer : SWConnectionRenderer
	{
		[Header("Coin")]
		public GameObject glowEffect;

		private Animator myAnim;

		public override void Init(params object[] initParameters)
		{
			base.Init(initParameters);

			myAnim = GetComponentInChildren<Animator>();
			glowEffect.SetActive(false);
		}

		#region Animations

		public override void DoConnectAnim()
		{
			// If Init found no child Animator, the glow object is left unchanged as well.
			if (myAnim != null)
			{
				myAnim.SetTrigger("Connected");

				glowEffect.SetActive(true);

				Debug.Log("CONNETED!!!");
			}
		}

		public override void DoDisconnectAnim()
		{
			if (myAnim != null)
			{
				myAnim.SetTrigger("Disconnect");

				glowEffect.SetActive(false);

				Debug.Log("DESCONNETED!!!");
			}
		}

		public override void DoEffectOnExitAnim()
		{
			if (myAnim != null)
			{
				myAnim.SetTrigger("Traveling");
			}
		}

		public override void DoEffectBeforeExitAnim(){

		}

		#endregion
	}
}
