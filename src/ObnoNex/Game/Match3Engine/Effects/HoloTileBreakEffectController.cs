/*
 * Fades the first child SpriteRenderer to fully transparent over timeForSpriteToFade seconds with
 * DOTween; Awake caches the renderer before Start begins the fade.
 */
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Effects
{
    public class HoloTileBreakEffectController : MonoBehaviour
    {
        public bool sendToLevelCamera;
        public float timeForSpriteToFade;
        SpriteRenderer spriteToFade;

        void Awake()
        {
            spriteToFade = GetComponentInChildren<SpriteRenderer>();
        }

        void Start()
        {
            spriteToFade.DOFade(0, timeForSpriteToFade);
        }
    }
}
