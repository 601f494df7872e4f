/*
 * Loads the coming-soon texture for the user's current map and shows it on the popup image. In
 * StaticConfigure the texture is requested asynchronously from the "textures/comingsoon" bundle
 * path. In DynamicConfigure a true first parameter sets showEndGame on the window's
 * ComingSoonWindowLogic.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------
/// <summary>
/// View of popup ComingSoon
/// </summary>
//-----------------------------------------------------------------
public class ComingSoonPopupViewConfigurator : WindowViewConfigurator
{
    public Image popupImage;

    #region GENERAL_METHODS

    protected internal override void StaticConfigure()
    {
        RenneZoUtils.Instance.GetAssetFromBundleAsync<Texture2D>("textures/comingsoon", DordaTo.Instance.memoryCard.user.GetCurrentMap(), (sprite) =>
        {
            // The callback may run after StaticConfigure returns; a null texture leaves whatever
            // sprite the image already had.
            if(sprite != null)
            {
                // The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
                popupImage.sprite = Sprite.Create(sprite, new Rect(0, 0, sprite.width, sprite.height), new Vector2(0.5f, 0.5f));
            }
        });
    }

    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        // parameters[0] must hold a boxed bool, or this cast throws.
        if((bool)configuration.parameters[0])
        {
            (Window.WindowLogic as ComingSoonWindowLogic).showEndGame = true;
        }
    }

    #endregion
}
