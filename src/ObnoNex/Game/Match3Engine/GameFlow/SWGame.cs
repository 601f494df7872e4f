using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.UI;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.GameFlow
{
	/// <summary>
	/// The game scene of a level: its flow logic, its UI, its cameras and render targets, and the
	/// world layout shown around the board. Parts not wired in the scene are looked up when asked.
	/// </summary>
	public class SWGame : Singleton<SWGame>
	{
		[Header("Logic")]
		[SerializeField]
		private GameFlowLogic logic;

		[Header("UI")]
		[SerializeField]
		private GameUiController ui;
		public LevelCompletedTextController levelCompletedTextController;

		[Header("Rendering")]
		public Renderer quadRenderer;
		public Camera perspectiveCamera;
		public Camera ortographicCamera;
		public Camera worldMiddleGroundCamera;
		public Transform worldRepresentation;

		[Header("Flow")]
		/// <summary>
		/// The level ends through the game's own exit instead of the win panel's.
		/// </summary>
		public bool haveCustomExit = false;
		/// <summary>
		/// The board hides once the free fall of a won level is over.
		/// </summary>
		public bool haveHideBoardAfterFreeFall = true;

		/// <summary>
		/// True once the level and its layout are loaded (the loading screen waits for it).
		/// </summary>
		[HideInInspector]
		public bool layoutLoaded = false;

		private BaseLayout layout;

		/// <summary>
		/// Graphic variant used by the level for each tile type.
		/// </summary>
		private readonly Dictionary<int, string> variants = new Dictionary<int, string>();

		#region Properties
		public GameFlowLogic Logic
		{
			get
			{
				if (logic == null && Singleton<Match3Manager>.IsInstanceValid)
				{
					logic = Singleton<Match3Manager>.Instance.logic as GameFlowLogic;
				}
				return logic;
			}
			set { logic = value; }
		}

		public GameUiController UI
		{
			get
			{
				if (ui == null)
				{
					ui = FindObjectOfType<GameUiController>();
				}
				return ui;
			}
			set { ui = value; }
		}

		public BaseLayout Layout
		{
			get { return layout; }
			set { layout = value; }
		}
		#endregion

		#region Variants
		public void AddVariant(int tileType, object variant)
		{
			variants[tileType] = variant != null ? variant.ToString() : string.Empty;
		}

		/// <summary>
		/// The variant of the tile type in this level; empty when it has none.
		/// </summary>
		public string GetVariant(int tileType)
		{
			string variant;
			return variants.TryGetValue(tileType, out variant) ? variant : string.Empty;
		}
		#endregion
	}
}
