using System;
using System.Collections.Generic;
using UnityEngine;

public enum SWGlowEffectType
{
    NONE = 0,
    HINT = 1,
    MATCH = 2,
    TRIGGER = 3,
    TUTORIAL = 4
}

public enum SWGlowEffectDirection
{
    RIGHT = 0,
    UP = 1,
    LEFT = 2,
    DOWN = 3
}

/// <summary>
/// On a tile renderer: shows one glow object at a time, chosen by type and turned toward a
/// direction (RIGHT is unrotated, each next direction a quarter turn more).
/// </summary>
public class SWGlowEffectsController : MonoBehaviour
{
    [Serializable]
    public class GlowEntry
    {
        public SWGlowEffectType type;
        public GameObject glow;
    }

    public List<GlowEntry> glows = new List<GlowEntry>();

    private void Awake()
    {
        DeactivateGlow();
    }

    public void ActivateGlow(SWGlowEffectType type, SWGlowEffectDirection direction = SWGlowEffectDirection.RIGHT)
    {
        DeactivateGlow();
        foreach (GlowEntry entry in glows)
        {
            if (entry != null && entry.type == type && entry.glow != null)
            {
                entry.glow.SetActive(true);
                entry.glow.transform.localEulerAngles = new Vector3(0f, 0f, 90f * (int)direction);
            }
        }
    }

    public void DeactivateGlow()
    {
        foreach (GlowEntry entry in glows)
        {
            if (entry != null && entry.glow != null)
            {
                entry.glow.SetActive(false);
            }
        }
    }
}
