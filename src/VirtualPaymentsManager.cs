using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using Core.Json;
using Core.Json.Levels;

/// <summary>
/// Purchases with the game's own currencies, on the same GameObject as PaymentsManager: checks and
/// spends gems (hard coins) and memory discs (soft coins) through the CurrencyController, and adds
/// what a virtual product gives (currencies, power-ups, lives, unlimited lives, moves, keys, gates)
/// to the save game. Every change is saved at once.
/// </summary>
public class VirtualPaymentsManager : MonoBehaviour
{
    #region constants

    private const string VIRTUAL_ITEMS_DATABASE_PATH = "VirtualItemsDatabase";
    private const string EXTRA_PARAM_MAX_AMOUNT = "maxAmount";
    private const string EXTRA_PARAM_VARIABLE_COST = "variableCost";
    private const string POWER_UP_ID_PREFIX = "PU_";
    private const string SOFT_GATE_KEY_FORMAT = "softGate_{0}_{1}";
    private const string DEFAULT_CHAPTER_PROGRESSION = "coreMemories";

    #endregion

    #region unity editor properties

    public VirtualItemsDatabase virtualItemsDatabase;

    #endregion

    #region events

    /// <summary>
    /// A soft gate (heroic level) opened by a purchase: chapter and level number.
    /// </summary>
    public static event Action<string, int> OnSoftGateAdded;

    #endregion

    #region currencies

    public bool HasEnoughHardCoins(int cost)
    {
        return cost <= 0 || GetHardCoinsBalance() >= cost;
    }

    public bool HasEnoughSoftCoins(int cost)
    {
        return cost <= 0 || GetSoftCoinsBalance() >= cost;
    }

    public int GetHardCoinsBalance()
    {
        return Singleton<DordaTo>.Instance.currencyController.HardCoins;
    }

    public int GetSoftCoinsBalance()
    {
        return Singleton<DordaTo>.Instance.currencyController.SoftCoins;
    }

    /// <summary>
    /// Spends gems; refuses (false, nothing spent) a cost above the balance. A cost of 0 is free.
    /// </summary>
    public bool ConsumeHardCoin(int cost)
    {
        if (cost <= 0)
        {
            return cost == 0;
        }
        return Singleton<DordaTo>.Instance.currencyController.DecrementHardCoins(cost);
    }

    public bool ConsumeSoftCoin(int cost)
    {
        if (cost <= 0)
        {
            return cost == 0;
        }
        return Singleton<DordaTo>.Instance.currencyController.DecrementSoftCoins(cost);
    }

    /// <summary>
    /// Gems that buy softCoinAmount memory discs: the amount times the store's conversion factor,
    /// rounded up, at least 1 gem for any positive amount. Without a factor one disc costs one gem.
    /// </summary>
    public int ConvertSoftCoinToHardCoin(int softCoinAmount)
    {
        if (softCoinAmount <= 0)
        {
            return 0;
        }

        float factor = -1f;
        Core.Json.Areas.Store store = GetStoreConfig();
        if (store != null)
        {
            factor = store.GetSoftToHardCurrencyConversionFactor();
        }
        if (factor <= 0f)
        {
            factor = 1f;
        }

        return Mathf.Max(1, Mathf.CeilToInt(softCoinAmount * factor));
    }

    #endregion

    #region virtual products

    /// <summary>
    /// Adds a virtual product given by name: a VirtualItemIds name (exact case) or, otherwise, the
    /// name of a power-up.
    /// </summary>
    public void AddVirtualProduct(string virtualItemName, int amount)
    {
        if (string.IsNullOrEmpty(virtualItemName) || amount == 0)
        {
            return;
        }

        VirtualItemData.VirtualItemIds virtualItemId;
        if (Enum.TryParse(virtualItemName, false, out virtualItemId) && Enum.IsDefined(typeof(VirtualItemData.VirtualItemIds), virtualItemId))
        {
            AddVirtualProduct(virtualItemId, amount);
            return;
        }

        AddPowerUp(virtualItemName, amount);
    }

    public void AddVirtualProduct(VirtualItemData.VirtualItemIds virtualItemId, int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        DordaTo dordaTo = Singleton<DordaTo>.Instance;

        switch (virtualItemId)
        {
            case VirtualItemData.VirtualItemIds.SOFT_COIN:
                dordaTo.currencyController.IncrementSoftCoins(amount);
                break;

            case VirtualItemData.VirtualItemIds.HARD_COIN:
                dordaTo.currencyController.IncrementHardCoins(amount);
                break;

            case VirtualItemData.VirtualItemIds.LIFES:
                dordaTo.healthController.AddLives(amount);
                break;

            case VirtualItemData.VirtualItemIds.INFINITE_LIFES:
                // The amount of unlimited lives is a number of minutes.
                dordaTo.healthController.AddInfiniteLivesMinutes(amount);
                break;

            case VirtualItemData.VirtualItemIds.MOVES:
                AddMoves(amount);
                break;

            case VirtualItemData.VirtualItemIds.KEYS:
                string chapter = dordaTo.memoryCard.user.GetCurrentMap();
                for (int i = 0; i < amount; i++)
                {
                    dordaTo.itemController.AddKey(chapter);
                }
                dordaTo.SaveGame(false, null);
                break;

            case VirtualItemData.VirtualItemIds.GATE:
                AddSoftGateForNextLevel();
                break;

            default:
                AddPowerUp(GetPowerUpName(virtualItemId), amount);
                break;
        }
    }

    /// <summary>
    /// How many units of an item are missing to fill it: lives up to the maximum, or up to the
    /// item's "maxAmount" parameter in the virtual items database. 0 when nothing is missing or
    /// the item has no maximum.
    /// </summary>
    public int GetLeftAmount(VirtualItemData.VirtualItemIds virtualItemId)
    {
        DordaTo dordaTo = Singleton<DordaTo>.Instance;

        if (virtualItemId == VirtualItemData.VirtualItemIds.LIFES)
        {
            return Mathf.Max(0, dordaTo.configuration.settings.MaxLives - dordaTo.healthController.GetLivesLeft());
        }

        int maxAmount = GetExtraIntValue(virtualItemId, EXTRA_PARAM_MAX_AMOUNT, -1);
        if (maxAmount < 0)
        {
            return 0;
        }

        int current = 0;
        switch (virtualItemId)
        {
            case VirtualItemData.VirtualItemIds.SOFT_COIN:
                current = GetSoftCoinsBalance();
                break;
            case VirtualItemData.VirtualItemIds.HARD_COIN:
                current = GetHardCoinsBalance();
                break;
            case VirtualItemData.VirtualItemIds.KEYS:
                current = dordaTo.itemController.GetKeys(dordaTo.memoryCard.user.GetCurrentMap());
                break;
            default:
                string powerUpName = GetPowerUpName(virtualItemId);
                if (dordaTo.itemController.ExistsPowerUp(powerUpName))
                {
                    current = dordaTo.itemController.GetPowerUpUsesLeft(powerUpName);
                }
                break;
        }

        return Mathf.Max(0, maxAmount - current);
    }

    /// <summary>
    /// Unit cost that may change with the player's state: the life refill cost for lives, the
    /// item's "variableCost" parameter, or else the store's unitary cost (-1 when none).
    /// </summary>
    public int GetVariableCost(VirtualItemData.VirtualItemIds virtualItemId)
    {
        if (virtualItemId == VirtualItemData.VirtualItemIds.LIFES)
        {
            int refillCost = Singleton<DordaTo>.Instance.configuration.settings.CostOfLifeRefill;
            if (refillCost > 0)
            {
                return refillCost;
            }
        }

        int variableCost = GetExtraIntValue(virtualItemId, EXTRA_PARAM_VARIABLE_COST, -1);
        if (variableCost >= 0)
        {
            return variableCost;
        }

        Core.Json.Areas.Store store = GetStoreConfig();
        return store != null ? store.GetUnitaryCost(virtualItemId) : -1;
    }

    public VirtualItemConfig GetVirtualItemConfigByVirtualItemId(VirtualItemData.VirtualItemIds virtualItemId)
    {
        VirtualItemsDatabase database = GetDatabase();
        if (database == null || database.virtualItemsConfig == null)
        {
            return null;
        }
        return database.GetVirtualItemConfigByVirtualItemId(virtualItemId);
    }

    #endregion

    #region soft gates

    /// <summary>
    /// Price in memory discs of opening the heroic level levelNumber (1-based) of a chapter, or -1
    /// when the level is not a gate.
    /// </summary>
    public int GetSoftGateCost(string chapterName, int levelNumber)
    {
        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        if (dordaTo.gameLevels == null || string.IsNullOrEmpty(chapterName) || levelNumber <= 0)
        {
            return -1;
        }

        if (!LevelDataController.IsPlanetLevelBlocked(dordaTo.gameLevels, chapterName, levelNumber - 1))
        {
            return -1;
        }

        return LevelDataController.GetPlanetLevelQuantityKeys(dordaTo.gameLevels, chapterName, levelNumber - 1);
    }

    /// <summary>
    /// Records in the save game that the gate at levelNumber of the chapter was opened.
    /// </summary>
    public void AddSoftGate(string chapterName, int levelNumber)
    {
        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        dordaTo.memoryCard.items.AddKey(GetSoftGateKey(chapterName, levelNumber), 1);
        dordaTo.SaveGame(false, null);

        if (OnSoftGateAdded != null)
        {
            OnSoftGateAdded(chapterName, levelNumber);
        }
    }

    public bool IsSoftGateOpened(string chapterName, int levelNumber)
    {
        return Singleton<DordaTo>.Instance.memoryCard.items.GetKey(GetSoftGateKey(chapterName, levelNumber)) > 0;
    }

    private static string GetSoftGateKey(string chapterName, int levelNumber)
    {
        return string.Format(SOFT_GATE_KEY_FORMAT, chapterName, levelNumber);
    }

    /// <summary>
    /// A GATE item opens the level after the farthest one finished on the current map.
    /// </summary>
    private void AddSoftGateForNextLevel()
    {
        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        string chapter = dordaTo.memoryCard.user.GetCurrentMap();
        int nextLevelNumber = dordaTo.memoryCard.GetProgression.FarthestLevelFinished(chapter, DEFAULT_CHAPTER_PROGRESSION) + 2;
        AddSoftGate(chapter, nextLevelNumber);
    }

    #endregion

    #region private methods

    private void AddPowerUp(string powerUpName, int amount)
    {
        if (string.IsNullOrEmpty(powerUpName))
        {
            return;
        }

        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        if (dordaTo.itemController.ExistsPowerUp(powerUpName))
        {
            dordaTo.itemController.IncrementPowerUp(powerUpName, amount);
        }
        else
        {
            dordaTo.itemController.NewPowerUp(powerUpName, amount);
        }
        dordaTo.SaveGame(false, null);
    }

    /// <summary>
    /// Moves bought during a level go to its move counter; bought elsewhere they are kept as the
    /// "ExtraMoves" consumable.
    /// </summary>
    private void AddMoves(int amount)
    {
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            LoseMoves loseMoves = Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves;
            if (loseMoves != null)
            {
                loseMoves.RemainingMoves += amount;
                return;
            }
        }

        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        dordaTo.itemController.AddConsumible(DordaTo.EXTRAMOVES_KEY, amount);
        dordaTo.SaveGame(false, null);
    }

    /// <summary>
    /// The power-up a PU_ item gives: the configured power-up named like the item's id in the
    /// virtual items database or like the enum name without "PU_" (case-insensitive); else that
    /// id, or that name.
    /// </summary>
    private string GetPowerUpName(VirtualItemData.VirtualItemIds virtualItemId)
    {
        VirtualItemConfig config = GetVirtualItemConfigByVirtualItemId(virtualItemId);
        string configId = config != null ? config.id : null;

        string idName = virtualItemId.ToString();
        if (idName.StartsWith(POWER_UP_ID_PREFIX))
        {
            idName = idName.Substring(POWER_UP_ID_PREFIX.Length);
        }

        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        string[] powerUpNames = (dordaTo.configuration != null && dordaTo.configuration.items != null && dordaTo.configuration.items.PowerUps != null)
            ? dordaTo.itemController.GetAllPowerUpsNames() : new string[0];
        for (int i = 0; i < powerUpNames.Length; i++)
        {
            if (string.Equals(powerUpNames[i], configId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(powerUpNames[i], idName, StringComparison.OrdinalIgnoreCase))
            {
                return powerUpNames[i];
            }
        }

        return string.IsNullOrEmpty(configId) ? idName : configId;
    }

    private int GetExtraIntValue(VirtualItemData.VirtualItemIds virtualItemId, string param, int defaultValue)
    {
        VirtualItemConfig config = GetVirtualItemConfigByVirtualItemId(virtualItemId);
        if (config == null)
        {
            return defaultValue;
        }

        int value;
        if (int.TryParse(config.GetExtraValue(param), out value))
        {
            return value;
        }
        return defaultValue;
    }

    private VirtualItemsDatabase GetDatabase()
    {
        if (virtualItemsDatabase == null)
        {
            virtualItemsDatabase = Resources.Load(VIRTUAL_ITEMS_DATABASE_PATH) as VirtualItemsDatabase;
        }
        return virtualItemsDatabase;
    }

    private Core.Json.Areas.Store GetStoreConfig()
    {
        DordaTo dordaTo = Singleton<DordaTo>.Instance;
        return dordaTo.configuration != null ? dordaTo.configuration.store : null;
    }

    #endregion
}
