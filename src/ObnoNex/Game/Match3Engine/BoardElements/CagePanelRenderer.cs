/*
 * Sizes a sliced cage sprite and lays out nine anchor transforms on the corners, edge midpoints
 * and centre of a panel collider. It can detach the four corner anchors and play their particles,
 * and it forwards sorting order and animator triggers to the sprite and the animator.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

namespace ObnoNex.Game.Match3Engine.BoardElements {
	public class CagePanelRenderer : MonoBehaviour {

		[Header("References")]
		[Space(5)]
		[SerializeField] protected Animator myAnimator;
		[SerializeField] protected tk2dSlicedSprite graphicTransform;

		public Transform cornerUpLeft;
		public Transform cornerUpRight;
		public Transform cornerDownLeft;
		public Transform cornerDownRight;
		public Transform cornerUp;
		public Transform cornerDown;
		public Transform cornerLeft;
		public Transform cornerRight;
		public Transform cornerCenter;

		[SerializeField] protected ParticleSystem particleUpLeft;
		[SerializeField] protected ParticleSystem particleUpRight;
		[SerializeField] protected ParticleSystem particleDownLeft;
		[SerializeField] protected ParticleSystem particleDownRight;

		MeshRenderer cachedSpriteMeshRenderer;
		/// <summary>
		/// Looked up on first use and reused after that.
		/// </summary>
		MeshRenderer CachedSpriteMeshRenderer {
			get {
				if(cachedSpriteMeshRenderer == null)
					cachedSpriteMeshRenderer = graphicTransform.GetComponent<MeshRenderer>();
				return cachedSpriteMeshRenderer;
			}
		}

		/// <summary>
		/// Base size that the sprite dimensions are divided by before scaling.
		/// </summary>
		protected virtual float SizeConstant { get { return 1.5f; } }
		
		/// <summary>
		/// Dimensions scale by the requested size over SizeConstant, so width 150 with
		/// horizontalSize 3 becomes 150 / 1.5 * 3 = 300. The anchors sit at the graphic position
		/// plus the collider center, offset by half the collider size on each axis.
		/// </summary>
		public virtual void SetDimensions(BoxCollider panelCollider, float horizontalSize, float verticalSize)
		{
			Singleton<StarWarsUtils>.Instance.GetCameraLayer (gameObject.layer, true);
			graphicTransform.dimensions = new Vector2 (
				graphicTransform.dimensions.x / SizeConstant * horizontalSize,
				graphicTransform.dimensions.y / SizeConstant * verticalSize);

			Vector3 _pos	= graphicTransform.transform.position + panelCollider.center;
			cornerUpLeft.position   = _pos + new Vector3 (-panelCollider.size.x,  panelCollider.size.y) * 0.5f;
			cornerUpRight.position  = _pos + new Vector3 ( panelCollider.size.x, panelCollider.size.y) * 0.5f;
			cornerDownLeft.position = _pos + new Vector3 (-panelCollider.size.x, -panelCollider.size.y) * 0.5f;
			cornerDownRight.position= _pos + new Vector3 ( panelCollider.size.x, -panelCollider.size.y) * 0.5f;
			cornerUp.position 		= _pos + new Vector3 ( 0, panelCollider.size.y) * 0.5f;
			cornerDown.position 	= _pos + new Vector3 ( 0,-panelCollider.size.y) * 0.5f;
			cornerLeft.position 	= _pos + new Vector3 (-panelCollider.size.x,0 ) * 0.5f;
			cornerRight.position 	= _pos + new Vector3 ( panelCollider.size.x,0 ) * 0.5f;
			cornerCenter.position 	= _pos;
		}

		/// <summary>
		/// Moves the four corner anchors under newParent before playing their particles with child
		/// systems, so the anchors no longer follow this object's transform.
		/// </summary>
		public void UnlinkAndEmitParticles(Transform newParent)
		{
			cornerDownLeft.SetParent(    newParent );
			cornerDownRight.SetParent(   newParent );
			cornerUpLeft.SetParent(      newParent );
			cornerUpRight.SetParent(     newParent );

			particleDownLeft.Play(true);
			particleDownRight.Play(true);
			particleUpLeft.Play(true);
			particleUpRight.Play(true);
		}

		public virtual void SetSortingOrder(int sortingOrder)
		{
			CachedSpriteMeshRenderer.sortingOrder = sortingOrder;
		}

		public int GetSortingOrder()
		{
			return CachedSpriteMeshRenderer.sortingOrder;
		}

		public Transform GetSpriteTransform()
		{
			return graphicTransform.transform;
		}

		public Transform GetSpriteCenter()
		{
			return cornerCenter;
		}

		public void SetTrigger(string trigger)
		{
			myAnimator.SetTrigger(trigger);
		}
	}
}
