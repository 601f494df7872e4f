using ObnoNex.UI.Windows;

/// <summary>
/// Logic of the next-planet popup. PlanetUnlockedConfigurator hands it the planet it announces; nothing here reads
/// it back: the configurator itself shows the planet.
/// </summary>
public class PlanetUnlockedWindowLogic : StarWarsWindowLogic
{
    public void SetPlanet(string planet)
    {
    }
}
