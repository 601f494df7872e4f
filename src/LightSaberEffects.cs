/*
 * Plays a lightsaber block effect and its audio object together. DoSableBlockEffect starts both
 * timers at once, so each object switches on after its own delayToActive and off timeToDeactive
 * seconds later. The defaults show each object immediately for one second. A null entry, or one
 * without an effect object, is skipped.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class LightSaberEffects : MonoBehaviour
{
    public GameObjectData sableBlockEffect;
    public GameObjectData sableBlockAudioEffect;

    public void DoSableBlockEffect()
    {
        DoEffect(sableBlockEffect);
        DoEffect(sableBlockAudioEffect);
        Debug.Log("DoSableBlockEffect!!", Color.cyan);
    }

    private void DoEffect(GameObjectData data)
    {
        if (data != null && data.effect != null)
        {
            Singleton<StarWarsUtils>.Instance.DoAfterSeconds(data.delayToActive, () =>
            {
                if (data.effect != null)
                {
                    data.effect.SetActive(true);
                }

                Singleton<StarWarsUtils>.Instance.DoAfterSeconds(data.timeToDeactive, () =>
                {
                    if (data.effect != null)
                    {
                        data.effect.SetActive(false);
                    }
                });
            });
        }
    }

    [Serializable]
    public class GameObjectData
    {
        public GameObject effect;
        public float delayToActive = 0.0F;
        public float timeToDeactive = 1.0F;
    }
}
