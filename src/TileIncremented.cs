/*
 * Shows an xN multiplier on a tile, multiplies the tile's points by N and counts N down once per
 * move. InitComponent binds the tile, records its base points and subscribes to turn and board
 * events. Each new move sets a flag, and the next stable board lowers the count, spawns an effect
 * and sends an audio event. When the count can fall no further, the tile's value and points are
 * restored and this object is destroyed. The object hides itself when its tile is destroyed.
 */
using UnityEngine;
using TMPro;

public class TileIncremented : MonoBehaviour
{
    [SerializeField]
	protected int incrementedAmmount = 1;

    public TextMeshPro textMeshPro;
    public GameObject decreaseEffectPrefab;
    public Transform centerTransform;

    private int originalNumPoints;
    private AbstractTile ownerTile;
    private bool needsReduction;
    private SpriteRenderer tileRenderer;

    private SpriteRenderer circleRenderer;

    public int TileAmmountValue
    {
        get { return incrementedAmmount; }
    }

    private void Awake()
    {
        // Zeroing the count here makes the first IncrementAmmount call from InitComponent set it
        // to exactly the amount passed in.
        incrementedAmmount = 0;
        needsReduction = false;
        circleRenderer = centerTransform.GetComponent<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
    }

    void LateUpdate()
    {
        // Keeps the circle five sorting orders above the tile and the text five above the circle,
        // on the same layer, so both stay drawn on top as the tile's order changes.
        if( tileRenderer != null && circleRenderer != null) {
            circleRenderer.sortingLayerName = tileRenderer.sortingLayerName;
            circleRenderer.sortingOrder = tileRenderer.sortingOrder + 5;
        }

        if( textMeshPro != null && circleRenderer != null) {
            textMeshPro.renderer.sortingLayerName = circleRenderer.sortingLayerName;
            textMeshPro.sortingOrder = circleRenderer.sortingOrder + 5;
        }
    }

    private void HandleOnNewMove( AbstractTile arg1, AbstractTile arg2)
    {
        needsReduction = true;
    }

    private void HandleOnStableBoard()
    {
        if (ownerTile == null) { return; }
        // Moves only set a flag, so several moves before one stable board still lower the count by
        // just one.
        if (needsReduction == false) { return; }

        needsReduction = false;

        // For example, 3 becomes 2 with points at twice the base. At 2 or less, the count resets
        // to 1 with base points and the object is destroyed, yet the effect and sound below still
        // play on that step.
        if (incrementedAmmount > 2)
        {
            incrementedAmmount -= 1;
            ownerTile.TileValue = incrementedAmmount;
            ownerTile.numPoints = originalNumPoints * incrementedAmmount;
            UpdateText();
        }
        else
        {
            incrementedAmmount = 1;
            ownerTile.TileValue = incrementedAmmount;
            ownerTile.numPoints = originalNumPoints;
            Destroy( gameObject );
        }
    
        SpawnDecrementEffect();
        AudioEventsBroadcaster.SendAudioEvent("JakkuBoard_GonkDroid_Count", MasterSoundManager.EventOption.PLAY);
    }

    public void InitComponent( int incrementAmmount, AbstractTile tile )
    {
        ownerTile = tile;

        // If the tile or its renderer is missing, returns before recording base points or
        // subscribing to any event.
        if( ownerTile == null || ownerTile.tileGraphicController == null || ownerTile.tileGraphicController.GetRendererComponent() == null) { return; }
        tileRenderer = ownerTile.tileGraphicController.GetRendererComponent().spriteRenderer;
        originalNumPoints = ownerTile.numPoints;

        IncrementAmmount( incrementAmmount );
        Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
    }

    public void IncrementAmmount( int incrementAmmount )
    {
        if (ownerTile == null) { return; }

        incrementedAmmount += incrementAmmount;
        ownerTile.TileValue = incrementedAmmount;
        ownerTile.numPoints = originalNumPoints * incrementedAmmount;
        UpdateText();
    }

    private void UpdateText()
    {
        textMeshPro.text = "x" + incrementedAmmount.ToString();
    }

    private void SpawnDecrementEffect()
    {
        GameObject effect = Instantiate( decreaseEffectPrefab );
        effect.transform.position = centerTransform.position;
        effect.transform.SetParent( transform );
        Destroy( effect, 5f );
    }

    private void Match3TurnDirector_OnAnyTileDestroyed( AbstractTile obj )
    {
        if (obj == ownerTile)
        {
            gameObject.SetActive(false);
        }
    }
}
