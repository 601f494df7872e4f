/*
 * Shows an up or a down effect object for a limited time. DoEffect waits delayToActive seconds,
 * activates the object, then waits timeToDeactive more seconds and deactivates it. Each stage
 * checks the reference again before using it. With the default values the effect appears at 0.2 s
 * and hides at 1.2 s.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class DianogaEffects : MonoBehaviour
{
    public EffectData upEffect;
    public EffectData downEffect;


    public void DoUpEffects()
    {
        DoEffect(upEffect);
    }

    public void DoDownEffects()
    {
        DoEffect(downEffect);
    }

    private void DoEffect(EffectData data)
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
    public class EffectData
    {
        public GameObject effect;
        public float delayToActive = 0.2F;
        public float timeToDeactive = 1.0F;
    }
}
