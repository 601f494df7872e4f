/*
 * Switches a droid cell between a stone layer and one of two sand layers, and can point the
 * inherited spriteRenderer at the layer now shown. It also spawns a short-lived particle copy at
 * the cell.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.Match3Engine.BoardPieces.Renderers
{
    public class IlluminableDroidRenderer : PieceSpriteRenderer 
    {
        [Space(5)]
        [Header("GameObject Illuminables")]
        public GameObject stoneLayer;
        public GameObject sandDroidLayer;
        public GameObject sandLayer;
        public GameObject sandEffect;

        public GameObject particle;

        private bool isSandEffect;

        private void Awake()
        {
            // Passing true hides the three layers but leaves sandEffect as it is.
            DisableAllLayers(true);
        }

        /// <summary>
        /// Index 2 shows stone. Index 1 hides stone and shows the droid or plain sand layer
        /// depending on hasDroid, without hiding the other sand layer. Any other value does
        /// nothing. Example: SetLayer(1, true, true) turns stoneLayer off, turns sandDroidLayer on
        /// and makes it the spriteRenderer.
        /// </summary>
        public void SetLayer(int index, bool hasDroid = false, bool isFirst = false)
        {
            switch (index)
            {
                case 2:
                    stoneLayer.SetActive(true);
                    if (isFirst)
                    {
                        spriteRenderer = stoneLayer.GetComponent<SpriteRenderer>();
                    }
                    break;
                case 1:
                    stoneLayer.SetActive(false);
                    if (hasDroid)
                    { 
                        sandDroidLayer.SetActive(true);
                        if (isFirst)
                        {
                            spriteRenderer = sandDroidLayer.GetComponent<SpriteRenderer>();
                        }
                    }
                    else
                    {
                        sandLayer.SetActive(true);
                        if (isFirst)
                        {
                            spriteRenderer = sandLayer.GetComponent<SpriteRenderer>();
                        }
                    }
                    break;
            }
        }

        public void LaunchParticle()
        {
            // Spawned at this cell's position; assigning the parent afterwards keeps that world
            // position, and the copy is destroyed one second later.
            Transform particleGO = Instantiate(particle).transform;
            particleGO.position = transform.position;
            particleGO.parent = Match3Manager.Instance.fxPool;
            Destroy(particleGO.gameObject, 1.0f);
        }

        public void DisableAllLayers(bool isFirst = false)
        {
            stoneLayer.SetActive(false);
            if (!isFirst)
            {
                sandEffect.SetActive(false);
            }
            sandDroidLayer.SetActive(false);
            sandLayer.SetActive(false);
        }
    }
}
