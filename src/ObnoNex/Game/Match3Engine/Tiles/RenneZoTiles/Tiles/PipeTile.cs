/*
 * A pipe tile that finds its PipeRenderer among its children once graphics have loaded.
 * DoDestroyEffect does nothing until that lookup has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Renderers;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Tiles
{
    public class PipeTile : SpecialTile
    {
        private PipeRenderer pipeRenderer;


        #region MBehaviour

        protected override void Awake()
        {
            base.Awake();
            StartCoroutine(GetRenderer());
        }

        #endregion MBehaviour

        #region InitializationFunctions

        private IEnumerator GetRenderer()
        {
            while (!tileGraphicController.AreGraphicsLoaded)
            {
                yield return null;
            }
            pipeRenderer = GetComponentInChildren<PipeRenderer>();
        }

        #endregion InitializationFunctions

        #region Destruction

        public void DoDestroyEffect()
        {
            if (pipeRenderer != null)
            {
                pipeRenderer.DoDestroyEffect();
            }
        }

        #endregion Destruction
    }
}
