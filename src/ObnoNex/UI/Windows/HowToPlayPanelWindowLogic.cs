namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Adds no behaviour beyond StarWarsWindowLogic.
    /// </summary>
    public class HowToPlayPanelWindowLogic : StarWarsWindowLogic
    {
    }
}
