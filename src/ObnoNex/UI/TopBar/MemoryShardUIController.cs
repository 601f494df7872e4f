using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Memory shards (soft coins) counter, and the icon the shard rewards fly to.
/// </summary>
public class MemoryShardUIController : TopBarCounter
{
    public Transform shardIconTransform;

    private void OnEnable()
    {
        UpdateMemoryShardText();
    }

    public void UpdateMemoryShardText()
    {
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.currencyController == null)
        {
            return;
        }
        SetCounterText(DordaTo.Instance.localization.GetNumberFormatted(DordaTo.Instance.currencyController.SoftCoins));
    }
}
