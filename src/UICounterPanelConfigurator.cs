using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The counters over a character: tiles it still has to collect and turns left before it acts.
/// </summary>
public class UICounterPanelConfigurator : MonoBehaviour
{
    public Text destroyTilesText;
    public Text turnsText;

    private int currentTurns;

    public void SetCurrentDestroyTiles(int destroyTiles)
    {
        if (destroyTilesText != null)
        {
            destroyTilesText.text = destroyTiles.ToString();
        }
    }

    public void SetCurrentTurns(int turns)
    {
        currentTurns = turns;
        if (turnsText != null)
        {
            turnsText.text = turns.ToString();
        }
    }

    public int GetCurrentTurns()
    {
        return currentTurns;
    }
}
