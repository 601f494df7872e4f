/*
 * Loads the end-game texture and shows it on the popup image as a sprite with a centred pivot. It
 * uses the same "textures/comingsoon" path as the coming-soon popup, with END_GAME_SUFFIX appended
 * to the current map name. For a map named "Desert", the requested name is "Desert_EndGame".
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------
/// <summary>
/// View of popup EndGame
/// </summary>
//-----------------------------------------------------------------
public class EndGameViewConfigurator : WindowViewConfigurator
{
    public Image popupImage;

    private const string END_GAME_SUFFIX = "_EndGame";

    #region GENERAL_METHODS

    protected internal override void StaticConfigure()
    {
        RenneZoUtils.Instance.GetAssetFromBundleAsync<Texture2D>("textures/comingsoon", DordaTo.Instance.memoryCard.user.GetCurrentMap() + END_GAME_SUFFIX, (sprite) =>
        {
            // A null result leaves the current sprite unchanged.
            if(sprite != null)
            {
                popupImage.sprite = Sprite.Create(sprite, new Rect(0, 0, sprite.width, sprite.height), new Vector2(0.5f, 0.5f));
            }
        });
    }

    #endregion
}
