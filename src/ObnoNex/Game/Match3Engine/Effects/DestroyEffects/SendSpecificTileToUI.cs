using System;
using System.Collections;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// On a goal frame: every destroyed tile that counts for the frame's goal (when its tiles fly to
/// the UI) sends a copy of its model flying to the frame; OnSpecificTileReachedUI is raised when it
/// arrives.
/// </summary>
public class SendSpecificTileToUI : MonoBehaviour
{
    public static event Action<SendSpecificTileToUI, AbstractTile> OnSpecificTileReachedUI;

    public float flyTime = 0.6f;
    public Transform target;

    private GoalFrame goalFrame;

    private void Awake()
    {
        goalFrame = GetComponent<GoalFrame>();
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }

    private void OnDestroy()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        if (this == null || !isActiveAndEnabled || goalFrame == null || !goalFrame.tilesWillFlyToUI || goalFrame.pair == null)
        {
            return;
        }

        if (goalFrame.pair.Matches(tile))
        {
            Send(tile);
        }
    }

    /// <summary>
    /// Flies a copy of the tile's model from where the tile is to the frame.
    /// </summary>
    public void Send(AbstractTile tile)
    {
        if (tile == null)
        {
            return;
        }

        GameObject flying = null;
        if (tile.tileModelTransform != null)
        {
            flying = Instantiate(tile.tileModelTransform.gameObject, tile.tileModelTransform.position, tile.tileModelTransform.rotation);
            if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.fxPool != null)
            {
                flying.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool, true);
            }
        }

        StartCoroutine(Fly(flying, tile));
    }

    private IEnumerator Fly(GameObject flying, AbstractTile tile)
    {
        Transform destination = target != null ? target : transform;
        if (flying != null)
        {
            Vector3 start = flying.transform.position;
            float time = 0f;
            while (time < flyTime && flying != null && destination != null)
            {
                time += Time.deltaTime;
                flying.transform.position = Vector3.Lerp(start, destination.position, Mathf.Clamp01(time / flyTime));
                yield return null;
            }
            if (flying != null)
            {
                Destroy(flying);
            }
        }
        else
        {
            yield return new WaitForSeconds(flyTime);
        }

        if (OnSpecificTileReachedUI != null)
        {
            OnSpecificTileReachedUI(this, tile);
        }
    }
}
