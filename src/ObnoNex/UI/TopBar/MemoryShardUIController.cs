using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.CurrencySystem;
using UnityEngine;

/// <summary>
/// Memory shards (soft coins) counter, following every change of the shards, and the icon the shard rewards fly to.
/// </summary>
public class MemoryShardUIController : TopBarCounter
{
    public Transform shardIconTransform;

    private void OnEnable()
    {
        CurrencyController.OnSoftCoinsValueChanged += UpdateMemoryShardText;
        UpdateMemoryShardText();
    }

    private void OnDisable()
    {
        CurrencyController.OnSoftCoinsValueChanged -= UpdateMemoryShardText;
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
