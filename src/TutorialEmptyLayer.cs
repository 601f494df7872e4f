/*
 * Darkening backdrop for the tutorial. Lock enables its sprite renderers and moves its whole
 * hierarchy into the "Tutorials" layer; Unlock disables them. Either call can also switch the
 * game's power-up buttons off or on through TutorialGameUIController. The renderers are the active
 * children found once in Awake.
 */
using UnityEngine;


using ElmeNex.Core.Utils;

public class TutorialEmptyLayer : MonoBehaviour
{
    private const string LAYER_BOARDTILE = "Tutorials";

    private SpriteRenderer[] _spriteRenderers;

    private void Awake()
    {
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    public void Lock(bool affectPowerUps)
    {
        if (_spriteRenderers != null)
        {
            for (int i = 0; i < _spriteRenderers.Length; i++)
            {
                SpriteRenderer spr = _spriteRenderers[i];
                if (spr == null) continue;
                spr.enabled = true;
            }
        }

        TutorialsUtils.ChangeLayersRecursively(transform, LAYER_BOARDTILE);

        // Power-ups are touched only when the caller asks and the UI controller instance is valid.
        if (affectPowerUps && TutorialGameUIController.IsInstanceValid) TutorialGameUIController.Instance.DeactivateAllPowerUps();
    }

    public void Unlock(bool affectPowerUps)
    {
        if (_spriteRenderers != null)
        {
            for (int i = 0; i < _spriteRenderers.Length; i++)
            {
                SpriteRenderer spr = _spriteRenderers[i];
                if (spr == null) continue;
                spr.enabled = false;
            }
        }

        // Called with no arguments, so it binds to the parameterless overload, which waits for the
        // UI when it does not exist yet.
        if (affectPowerUps && TutorialGameUIController.IsInstanceValid) TutorialGameUIController.Instance.ActivateAllPowerUps();
    }

    /// <summary>
    /// Returns min x, min y, max x, max y in x, y, z, w. With no renderers, min stays at
    /// float.MaxValue and max at float.MinValue, so min is greater than max.
    /// </summary>
    public Vector4 GetBounds()
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        if (_spriteRenderers != null)
        {
            for (int i = 0; i < _spriteRenderers.Length; i++)
            {
                SpriteRenderer spr = _spriteRenderers[i];
                if (spr == null) continue;

                Bounds bounds = spr.bounds;
                if (bounds.min.x < minX) minX = bounds.min.x;
                if (bounds.min.y < minY) minY = bounds.min.y;
                if (bounds.max.x > maxX) maxX = bounds.max.x;
                if (bounds.max.y > maxY) maxY = bounds.max.y;
            }
        }

        return new Vector4(minX, minY, maxX, maxY);
    }
}
