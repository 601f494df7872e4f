/*
 * Fills a planet-unlocked popup with an image and a localized planet name, both chosen by the
 * planet id in the first configuration parameter, and also passes that id to the current popup's
 * window logic. One planet's texture loads at once from Resources, while the other arrives later
 * from an asset bundle callback. Both paths set spriteToLoad and planet before
 * ConfigureAfterAssetDownload copies them into the UI.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlanetUnlockedConfigurator : WindowViewConfigurator
{
    private string planet = string.Empty;
    public Image popupImage;
    public TextMeshProUGUI planetName;
    public TextMeshProUGUI planetNameShadow;
    public Text planetNameNonRomanic;

    private Sprite spriteToLoad;

    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        (ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as PlanetUnlockedWindowLogic).SetPlanet((string)configuration.parameters[0]);
        // Any other id leaves the image and texts as they were.
        switch ((string)configuration.parameters[0])
        {
            case "Takodana":
                Texture2D takodanaTexture = Resources.Load<Texture2D>("Takodana_nextPlanet");

                // The rect spans the whole texture, and a centered pivot of (0.5, 0.5) is used.
                spriteToLoad = Sprite.Create(takodanaTexture, new Rect(0, 0, takodanaTexture.width, takodanaTexture.height), new Vector2(0.5f, 0.5f));

                planet = Singleton<DordaTo>.Instance.localization.Get("memory_takodana");

                ConfigureAfterAssetDownload();
                break;
            case "DeathStarI":
                ElmeNex.Core.Utils.Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync<Texture2D>("textures/comingsoon", "DeathStarI", (Texture2D sprite) =>
                {
                    // A null bundle result skips the update, so the popup keeps its previous
                    // content.
                    if (sprite != null)
                    {
                        this.spriteToLoad = Sprite.Create(sprite, new Rect(0f, 0f, (float)sprite.width, (float)sprite.height), new Vector2(0.5f, 0.5f));
                        planet = Singleton<DordaTo>.Instance.localization.Get("memory_deathstar1");

                        ConfigureAfterAssetDownload();
                    }
                });
                break;
        }
    }

    private void ConfigureAfterAssetDownload()
    {
        // The same name is written to all three text fields.
        if (this.spriteToLoad != null)
        {
            popupImage.sprite = this.spriteToLoad;

            planetName.text = planet;
            planetNameShadow.text = planet;
            planetNameNonRomanic.text = planet;
        }
    }
}
