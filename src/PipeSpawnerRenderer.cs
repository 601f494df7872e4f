/*
 * Gives a pipe spawner tile its feedback. When a match reaches it, it plays a hit sound, spawns an
 * effect at the matching tile and shakes itself along the match direction. After it spawns a tile,
 * it plays a spawn sound and spawns an effect on that tile. Effects are separate copies parented
 * to the shared FX pool and destroyed on a timer.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class PipeSpawnerRenderer : TileSpriteRenderer
{
    public GameObject tileSpawnedEffect;
    public GameObject receiveMatchEffect;
    public string hitAudioEvent = string.Empty;
    public string spawnAudioEvent = string.Empty;
    public float offsetShakeMove = 0.1f;
    public float timeToShakeStep = 0.1f;

    /// <summary>
    /// Direction of the incoming match, used to pick the shake axis and sign.
    /// </summary>
    public enum MatchSense
    {
        Up,
        Right,
        Down,
        Left
    }

    public override void Init(params object[] initParameters)
    {
    }

    public void DoBeforeSpawnEffect(AbstractTile fromTile, MatchSense sense)
    {
        AudioEventsBroadcaster.SendAudioEvent(this.hitAudioEvent, MasterSoundManager.EventOption.PLAY);
        InstantiateEffect(fromTile, receiveMatchEffect);
        DoShakeEffect(sense);
    }
    public void DoAfterSpawnEffect(AbstractTile spawnedTile)
    {
        AudioEventsBroadcaster.SendAudioEvent(spawnAudioEvent, MasterSoundManager.EventOption.PLAY);
        InstantiateEffect(spawnedTile, tileSpawnedEffect);
    }

    private void DoShakeEffect(MatchSense sense)
    {
        // Stays zero for any value outside the four cases, so the shake then does not move.
        var offsetPosition = new Vector3();
        switch (sense)
        {
            case MatchSense.Up:
                offsetPosition = new Vector3(0, offsetShakeMove, 0);
                break;
            case MatchSense.Down:
                offsetPosition = new Vector3(0, -offsetShakeMove, 0);
                break;
            case MatchSense.Left:
                offsetPosition = new Vector3(-offsetShakeMove, 0, 0);
                break;
            case MatchSense.Right:
                offsetPosition = new Vector3(offsetShakeMove, 0, 0);
                break;
        }

        var localPos = this.transform.localPosition;
        
        // With offsetShakeMove 0.1 and Up, each loop goes to y+0.1 then y-0.1 around the start
        // position; three loops at 0.1 s per step take 0.6 s, after which a separate tween returns
        // to the captured start position.
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOLocalMove(localPos + offsetPosition, timeToShakeStep));
        sequence.Append(transform.DOLocalMove(localPos - offsetPosition, timeToShakeStep));
        sequence.OnComplete(() =>
            {
                transform.DOLocalMove(localPos, timeToShakeStep);
            });

        sequence.SetLoops(3);
        
        sequence.Play();
    }

    private void InstantiateEffect(AbstractTile spawnedTile, GameObject effect, float timeToDestroy = 2f)
    {
        if(spawnedTile != null && effect != null)
        {
            // Copies go under the FX pool rather than the tile and are destroyed after
            // timeToDestroy seconds, two by default; nothing is spawned when the tile or prefab is
            // null.
            var spawnEffect = Instantiate(effect);
            spawnEffect.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
            spawnEffect.transform.position = spawnedTile.transform.position;

            Destroy(spawnEffect, timeToDestroy);
        }
    }
}
