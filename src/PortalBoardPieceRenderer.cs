/*
 * Handles a portal's visuals. It shows topGO when the owner has isExitFromBoard set and bottomGO
 * otherwise, and turns on the enableOnStartGame objects at game start. It plays a timed effect
 * with a "Portal" audio event whenever the owner raises a teleport event. InitComponent does
 * nothing; setup happens in Init, which PortalBoardPiece calls after board setup.
 */
using ObnoNex.Utils;
using UnityEngine;
using ElmeNex.Core.Utils;

public class PortalBoardPieceRenderer : PieceRenderer
{
    public GameObject topGO;
    public GameObject bottomGO;
    public GameObject effectFromGO;
    public GameObject effectToGO;
    public float timeToDisableEffect;
    public GameObject[] enableOnStartGame;
    public string[] askCamerasForLayers;

    protected PortalBoardPiece owner;

    #region Init
    public override void InitComponent()
    {

    }

    public void Init(PortalBoardPiece portalPiece)
    {
        // Each name goes through LayerMask.NameToLayer, which returns -1 for an unknown layer
        // name.
        if (askCamerasForLayers != null && askCamerasForLayers.Length > 0)
        {

            foreach(var str in askCamerasForLayers)
            {
                Singleton<RenneZoUtils>.Instance.GetCameraLayer(LayerMask.NameToLayer(str), true);
            }
        }
        owner = portalPiece;
        owner.OnTeleportFrom += HandleTeleportFromCallback;
        owner.OnTeleportTo += HandleTeleportToCallback;
        // UpdateRenderer reads owner, so it must come after the assignment.
        UpdateRenderer();

        Match3Logic.OnStartGame += Match3Logic_OnStartGame;
    }

    private void OnDestroy()
    {
        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
        // owner is still null if Init never ran.
        if(owner != null)
        {
            owner.OnTeleportFrom -= HandleTeleportFromCallback;
            owner.OnTeleportTo -= HandleTeleportToCallback;
        }
    }
    #endregion

    #region UI CALLBACK
    private void Match3Logic_OnStartGame(int obj)
    {
        Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
        foreach (GameObject o in enableOnStartGame)
        {
            o.SetActive(true);
        }
    }
    #endregion

    #region Update Renderer
    public void UpdateRenderer()
    {
        topGO.gameObject.SetActive(false);
        bottomGO.gameObject.SetActive(false);

        if (owner.isExitFromBoard)
        {
            topGO.gameObject.SetActive(true);
        }
        else
        {
            bottomGO.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The effect object is switched off again after timeToDisableEffect seconds; a null object
    /// plays no sound.
    /// </summary>
    public void PlayEffeect(GameObject go)
    {
        if (go != null)
        {
            go.SetActive(true);
            AudioEventsBroadcaster.SendAudioEvent("Portal", MasterSoundManager.EventOption.PLAY);
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(timeToDisableEffect, () =>
            {
                go.SetActive(false);
            });
        }
    }
    #endregion


    /// <summary>
    /// The From and To effects are separate objects, each played by its own event of the owning
    /// piece.
    /// </summary>
    private void HandleTeleportFromCallback(AbstractTile tile, PortalBoardPiece from, PortalBoardPiece to)
    {
        PlayEffeect(effectFromGO);
    }
    private void HandleTeleportToCallback(AbstractTile tile, PortalBoardPiece from, PortalBoardPiece to)
    {
        PlayEffeect(effectToGO);
    }
}
