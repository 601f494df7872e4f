/*
 * Sends a traveller object along a curved path from the board's entry node, through a target
 * piece, to the exit node. DoTravelAnim starts the movement and a coroutine on the character
 * animator. That coroutine calls OnFinish as soon as the traveller comes within distanceToFinish
 * of the target, which can be before the path ends. The traveller destroys itself at the end of
 * the path, and its prefab may be loaded in Init from Resources or an asset bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;

[System.Serializable]
public class TravelAnimHelper : AnimHelper
{
    public GameObject travellerPrefab;
    public string travellerPrefabName;
    public string travellerPrefabBundle;
    public TravelNodes travelCoord;

    public float moveSpeed = 10;
    public float distanceToFinish = 0.25f;


    public AnimationCurve moveAnimCurve;

    public const string travelStartAudioEvent = "";
    public const string travelEndAudioEvent = "";

    private GameObject obj;

    public GameObject TravellerGO { get { return obj; } }

    public override void Init(CharacterAnimator charAnimator)
    {
        base.Init(charAnimator);

        if (travellerPrefab == null && !string.IsNullOrEmpty(travellerPrefabName))
        {
            this.LoadTravellerPrefab();
        }
    }

    private void LoadTravellerPrefab()
    {
        if (string.IsNullOrEmpty(travellerPrefabBundle) || ObnoNex.AppManager.DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(travellerPrefabBundle))
        {
            travellerPrefab = Resources.Load<GameObject>(travellerPrefabName);
        }
        else
        {
            ObnoNex.Utils.StarWarsUtils.Instance.GetAssetFromBundleAsync<GameObject>(travellerPrefabBundle, travellerPrefabName, delegate (GameObject go)
            {
                travellerPrefab = go;
            });
        }
    }

    public void DoTravelAnim(Vector3 targetPiecePos, System.Action OnFinish)
    {
        // Without a prefab, or with a target at the zero vector, the method returns and OnFinish
        // is never called.
        if (travellerPrefab == null)
        {
            return;
        }

        obj = GameObject.Instantiate(travellerPrefab);

        if (obj == null || targetPiecePos.Equals(default(Vector3)))
        {
            return;
        }

        List<Vector3> wayPoints = new List<Vector3>();
        Vector2 entryPos = travelCoord.GetEntryNodeBoardPosition();
        Vector2 exitPos = travelCoord.GetExitNodeBoardPosition();

        // Entry and exit take the target's z, so the whole path lies at the piece's depth.
        Vector3 travelStart = new Vector3(entryPos.x, entryPos.y, targetPiecePos.z);
        Vector3 travelEnd = new Vector3(exitPos.x, exitPos.y, targetPiecePos.z);

        wayPoints.Add(travelStart);
        wayPoints.Add(targetPiecePos);
        wayPoints.Add(travelEnd);
        obj.transform.position = travelStart;

        AudioEventsBroadcaster.SendAudioEvent(travelStartAudioEvent, MasterSoundManager.EventOption.PLAY, null);

        // A local copy, so the tween destroys this traveller even if a later call replaces obj.
        GameObject traveller = obj;
        obj.transform.DOPath(wayPoints.ToArray(), moveSpeed, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(moveAnimCurve).SetSpeedBased().OnComplete(() =>
        {
            GameObject.Destroy(traveller);
        });

        // The helper is a plain class, so the animator hosts the coroutine.
        characterAnimator.StartCoroutine(WaitForTileDistance(obj, targetPiecePos, OnFinish));
    }

    IEnumerator WaitForTileDistance(GameObject travellingObj, Vector3 targetPiecePos, System.Action OnFinish)
    {
        // Distance checks begin one frame after the travel starts.
        yield return null;

        // Ends when the traveller is within distanceToFinish (0.25 units by default) of the
        // target, or once it has been destroyed.
        while (travellingObj != null && Vector3.Distance(travellingObj.transform.position, targetPiecePos) > distanceToFinish) {
            yield return null;
        }

        AudioEventsBroadcaster.SendAudioEvent(travelEndAudioEvent, MasterSoundManager.EventOption.PLAY, null);

        if (OnFinish != null)
        {
            OnFinish();
        }
    }
}
