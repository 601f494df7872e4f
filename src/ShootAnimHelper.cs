/*
 * Plays a ranged attack: a marker effect at the target, a shot that flies there, and an impact
 * effect where it lands, each with its own audio event. Init loads any prefab that is named but
 * not assigned, from Resources or an asset bundle. DoTargetAnim and DoShootAnim share the
 * targetEffect field: the marker spawned by the first is destroyed when the shot from the second
 * lands or fails to spawn, so for one attack they are called in that order. Spawned objects are
 * parented under Match3Manager's fxPool.
 */
using DG.Tweening;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System;
using ElmeNex.Core.Utils;
using UnityEngine;

[Serializable]
public class ShootAnimHelper : AnimHelper
{
    [Header("Shot Settings")]
    public GameObject shotPrefab;
    public string shotPrefabName;
    public string shotPrefabBundle;
    public AnimationCurve shotAnimCurve;
    [Header("Target Settings")]
    public GameObject targetEffectPrefab;
    public string targetEffectPrefabName;
    public string targetEffectPrefabBundle;
    [Header("Impact Settings")]
    public GameObject impactEffectPrefab;
    public string impactEffectPrefabName;
    public string impactEffectPrefabBundle;

    [Space]
    public float shotAnimSpeed = 10;
    public Vector3 shotPosOffset = Vector3.zero;
    public float shotDirectionScale = 1f;

    public string shotAudioEvent = string.Empty;
    public string targetAudioEvent = string.Empty;
    public string impactAudioEvent = string.Empty;

    private GameObject targetEffect;

    public ShootAnimHelper() : base() { }
    
    public override void Init(CharacterAnimator charAnimator)
    {
        base.Init(charAnimator);

        // Loads only when no prefab was assigned and a name is given.
        if (shotPrefab == null && !string.IsNullOrEmpty(shotPrefabName))
        {
            this.LoadShotPrefab();
        }

        if (targetEffectPrefab == null && !string.IsNullOrEmpty(targetEffectPrefabName))
        {
            this.LoadTargetEffectPrefab();
        }

        if (impactEffectPrefab == null && !string.IsNullOrEmpty(impactEffectPrefabName))
        {
            this.LoadImpactEffect();
        }
    }

    private void LoadShotPrefab()
    {
        // With no bundle, or one excluded from prefab bundles, the prefab comes from Resources at
        // once. Otherwise it arrives later through the bundle callback; until then the field stays
        // null and that part of the animation is skipped.
        if (string.IsNullOrEmpty(shotPrefabBundle) || DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(shotPrefabBundle))
        {
            shotPrefab = Resources.Load<GameObject>(shotPrefabName);
        }
        else
        {
            StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(shotPrefabBundle, shotPrefabName, delegate (GameObject go)
            {
                shotPrefab = go;
            });
        }
    }

    private void LoadTargetEffectPrefab()
    {
        if (string.IsNullOrEmpty(targetEffectPrefabBundle) || DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(targetEffectPrefabBundle))
        {
            targetEffectPrefab = Resources.Load<GameObject>(targetEffectPrefabName);
        }
        else
        {
            StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(targetEffectPrefabBundle, targetEffectPrefabName, delegate (GameObject go)
            {
                targetEffectPrefab = go;
            });
        }
    }

    private void LoadImpactEffect()
    {
        if (string.IsNullOrEmpty(impactEffectPrefabBundle) || DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(impactEffectPrefabBundle))
        {
            impactEffectPrefab = Resources.Load<GameObject>(impactEffectPrefabName);
        }
        else
        {
            StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(impactEffectPrefabBundle, impactEffectPrefabName, delegate (GameObject go)
            {
                impactEffectPrefab = go;
            });
        }
    }

    public void DoTargetAnim(Vector3 piecePos, Action OnFinish)
    {
        // Only the latest marker is kept in targetEffect, so a second call before a shot replaces
        // the reference.
        targetEffect = this.Spawn(targetEffectPrefab, piecePos);
        if (targetEffect != null)
        {
            AudioEventsBroadcaster.SendAudioEvent(targetAudioEvent, MasterSoundManager.EventOption.PLAY, null);
        }

        // OnFinish runs at once and does not wait for any marker animation.
        if (OnFinish != null)
        {
            OnFinish();
        }
    }
    
    /// <summary>
    /// OnFinish is called once the shot lands, or straight away when no shot was spawned.
    /// </summary>
    public void DoShootAnim(Vector3 shotStartPos, Vector3 piecePos, Action OnFinish)
    {
        GameObject shot = this.Spawn(shotPrefab, shotStartPos);
        if (shot != null)
        {
            AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY, null);
            
            Vector3 destPos = piecePos + this.shotPosOffset;

            Vector3 shotTravelDir = shotStartPos - destPos;
            // The landing point is scaled along the line from the start. With start (0,0,0),
            // target (4,0,0), no offset and shotDirectionScale 1.5, the travel vector (-4,0,0)
            // becomes (-6,0,0) and the shot lands at (6,0,0); a scale of 1 keeps the target.
            Vector3 invertedShotTravelDir = Vector3.Scale(shotTravelDir, Vector3.one * this.shotDirectionScale);

            destPos = shotStartPos - invertedShotTravelDir;

            // SetSpeedBased makes shotAnimSpeed a speed in units per second rather than a
            // duration, and the curve sets the easing.
            shot.transform.DOMove(destPos, shotAnimSpeed)
            .SetEase(shotAnimCurve)
            .SetSpeedBased()
            .OnComplete(delegate
            {
                // On landing, the impact effect spawns, then the shot and the marker are
                // destroyed, and then OnFinish runs.
                this.SpawnImpactEffect(destPos);

                UnityEngine.Object.Destroy(shot);

                if (targetEffect != null)
                {
                    UnityEngine.Object.Destroy(targetEffect);
                }

                if (OnFinish != null)
                {
                    OnFinish();
                }
            });
        }
        else
        {
            // With no shot spawned, the marker is cleared and the call finishes at once.
            if (targetEffect != null)
            {
                UnityEngine.Object.Destroy(targetEffect);
            }

            if (OnFinish != null)
            {
                OnFinish();
            }
        }

    }

    GameObject Spawn(GameObject prefab, Vector3 originalPosition)
    {
        if (prefab != null)
        {
            GameObject obj = UnityEngine.Object.Instantiate(prefab);
            obj.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            // Position is set in world space after parenting.
            obj.transform.position = originalPosition;
            return obj;
        }

        return null;
    }

    private void SpawnImpactEffect(Vector3 impactPosition)
    {
        if (this.impactEffectPrefab != null)
        {
            GameObject obj = UnityEngine.Object.Instantiate(this.impactEffectPrefab);
            obj.transform.SetParent(ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.fxPool);
            obj.transform.position = impactPosition;
            AudioEventsBroadcaster.SendAudioEvent(impactAudioEvent, MasterSoundManager.EventOption.PLAY, null);
            // The impact effect removes itself after five seconds.
            UnityEngine.Object.Destroy(obj, 5f);
        }
    }
}
