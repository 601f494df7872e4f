using ObnoNex.UI.Windows;

/// <summary>
/// Logic of the next-planet popup: keeps the planet it announces (set by PlanetUnlockedConfigurator).
/// </summary>
public class PlanetUnlockedWindowLogic : StarWarsWindowLogic
{
    public string Planet { get; private set; }

    public void SetPlanet(string planet)
    {
        Planet = planet;
    }
}
