using System.Collections;
using UnityEngine;

/// <summary>
/// The squash a tile's model does when it lands: flattened by bounceAmount, then back to its size
/// over bounceDuration seconds.
/// </summary>
public class TileBounceEffect : MonoBehaviour
{
    public float bounceDuration = 0.15f;
    public float bounceAmount = 0.12f;

    private Transform bouncingModel;
    private Vector3 modelScale;

    public bool isBouncing { get; private set; }

    public void CallBounceEffect(AbstractTile tile)
    {
        if (!isActiveAndEnabled || tile == null || tile.tileModelTransform == null || bounceDuration <= 0f)
        {
            return;
        }

        if (isBouncing && bouncingModel != null)
        {
            StopAllCoroutines();
            bouncingModel.localScale = modelScale;
        }

        bouncingModel = tile.tileModelTransform;
        modelScale = bouncingModel.localScale;
        StartCoroutine(Bounce());
        GameplayAudioEventsBroadcaster.NotifyTileBounced(this);
    }

    private IEnumerator Bounce()
    {
        isBouncing = true;
        float time = 0f;
        while (time < bounceDuration && bouncingModel != null)
        {
            time += Time.deltaTime;
            // Squash in the first half, back in the second: y goes down by bounceAmount and x
            // widens by half of it.
            float t = Mathf.Clamp01(time / bounceDuration);
            float squash = Mathf.Sin(t * Mathf.PI) * bounceAmount;
            bouncingModel.localScale = new Vector3(modelScale.x * (1f + squash * 0.5f), modelScale.y * (1f - squash), modelScale.z);
            yield return null;
        }

        if (bouncingModel != null)
        {
            bouncingModel.localScale = modelScale;
        }
        isBouncing = false;
    }

    private void OnDisable()
    {
        if (isBouncing && bouncingModel != null)
        {
            bouncingModel.localScale = modelScale;
        }
        isBouncing = false;
    }
}
