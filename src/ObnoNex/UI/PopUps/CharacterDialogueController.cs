/*
 * Hides the character's renderers when it starts, using the assigned list or, if that is empty,
 * every renderer in its children; Disappear later fires the exit trigger and plays the particles.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
	public class CharacterDialogueController : MonoBehaviour
	{

		public Animator animator;
		public ParticleSystem particle;

		public Renderer[] myRenderer;

		private void Start()
		{
			DisableAllRenderers();
		}

		private void DisableAllRenderers()
		{
			if (myRenderer == null || myRenderer.Length == 0)
				myRenderer = GetComponentsInChildren<Renderer>();

			if (myRenderer != null && myRenderer.Length > 0)
			{
				foreach (Renderer r in myRenderer)
				{
					r.enabled = false;
				}
			}
		}

		public void Disappear()
		{
			animator.SetTrigger("Exit");
			particle.Play(true);
		}
	}
}
