using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.UI.Windows.Store;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 13 and 14: real-money purchases (unpaid here) and buying with the game's currencies (with job 7's purchase
    /// popups of the power-ups).
    /// </summary>
    public class StoreTests : LevelTest
    {
        [Fact]
        public void APowerUpWithNoUsesLeftOpensItsStoreWhereGemsBuyUsesOnlyWhenTheyAreEnough()
        {
            DordaTo dordaTo = EnterLevel(1);
            GameObject.Find("BlasterButton").GetComponent<CommonPowerUp>().SetQuantity(0);
            GameObject.Find("SawButton").GetComponent<CommonPowerUp>().SetQuantity(0);
            GameObject.Find("DroidButton").GetComponent<CommonPowerUp>().SetQuantity(0);
            dordaTo.paymentsManager.GiftHardCoins(45 - dordaTo.currencyController.HardCoins);

            // Pressed with no uses left, the blaster opens the buy-booster popup with the store's pack (3 for 30 gems).
            Device.Tap("BlasterButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Assert.False(GameObject.Find("BlasterButton").GetComponent<CommonPowerUp>().isSelected);
            Assert.Contains("\"30\"", ScreenView.Text());

            // Its buy button takes the gems, gives the uses and closes it.
            Device.Tap("BuyBoosterPopup/BuyButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() == null, 5f));
            Assert.Equal(15, dordaTo.currencyController.HardCoins);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));

            // The droid's power-up opens its own charge popup: a charge for 10 gems.
            Device.Tap("DroidButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ObnoNex.UI.PopUps.ChargeDroidPowerUpPopUpViewConfigurator>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"10\"", ScreenView.Text());
            Device.Tap("ChargeDroidPowerUpPopup/FillButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ObnoNex.UI.PopUps.ChargeDroidPowerUpPopUpViewConfigurator>() == null, 5f));
            Assert.Equal(5, dordaTo.currencyController.HardCoins);
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP"));
            Assert.Equal("1", GameObject.Find("DroidButton/Uses").GetComponent<UnityEngine.UI.Text>().text);

            // 5 gems don't buy the saw's pack: nothing is taken or given.
            Device.Tap("SawButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Device.Tap("BuyBoosterPopup/BuyButton");
            EngineHost.RunSeconds(3f);
            // It sends the player to the gems store, which opens with its first-visit notice.
            Assert.NotNull(Object.FindObjectOfType<DialogOkPanelWindowLogic>());
            Assert.Equal(5, dordaTo.currencyController.HardCoins);
            Assert.Equal(0, dordaTo.itemController.GetPowerUpUsesLeft("SAW"));
        }

        [Fact]
        public void OutOfMovesTheSoftLoseOfferSellsMovesForGemsAndTheLevelGoesOn()
        {
            DordaTo dordaTo = EnterLevel(7);
            dordaTo.paymentsManager.GiftHardCoins(10 - dordaTo.currencyController.HardCoins);
            Manager.LoseCondition.RemainingMoves = 1;

            (int row, int col, string dir) swap = FindSwap().Value;
            Swipe(swap.row, swap.col, swap.dir);
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<SoftLosePanelWindowLogic>() != null, 10f));
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"9\"", ScreenView.Text());

            // 5 moves for 9 gems: the offer closes and the level is played on with them.
            Device.Tap("SoftLosePopup/BuyButton");
            Assert.True(EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() && Object.FindObjectOfType<SoftLosePanelWindowLogic>() == null, 10f));
            Assert.Equal(5, Manager.LoseCondition.RemainingMoves);
            Assert.Equal(1, dordaTo.currencyController.HardCoins);
            Assert.Null(Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.LosePopup));
            // Analytics hears the gems spent, on what and where.
            System.Collections.Generic.Dictionary<string, string> spent = System.Linq.Enumerable.Last(SwrveSDK.Records, r => r.Name == "purchase_custom").Payload;
            Assert.Equal(new[] { "MOVES", "9", "Gems", "SoftLosePopup" }, new[] { spent["item"], spent["cost"], spent["currency"], spent["context"] });
        }

        [Fact]
        public void TheMoreLivesPopupRefillsTheLivesForGems()
        {
            DordaTo dordaTo = Boot();
            dordaTo.paymentsManager.GiftHardCoins(20);
            dordaTo.healthController.ConsumeLife();
            string closed = null;
            PaymentsManager.OnVirtualStoreClosed += id => closed = id;

            // On the map, as the lives counter's button opens it.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            dordaTo.paymentsManager.ShowVirtualStore(PaymentsManager.VIRTUAL_POPUP_ID_LIVES);
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MoreLivesWindowLogic>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"12\"", ScreenView.Text());

            // Its refill button buys the missing life (the shipped refill: one life for 12 gems) and closes it.
            Device.Tap("notFullPanel/refillButton");
            Assert.True(EngineHost.RunUntil(() => closed != null, 5f));
            Assert.Equal(PaymentsManager.VIRTUAL_POPUP_ID_LIVES, closed);
            Assert.True(dordaTo.healthController.IsLifeAtMax());
            Assert.Equal(8, dordaTo.currencyController.HardCoins);
        }

        [Fact]
        public void GemsBuyMemoryDiscsByTheStoresConversion()
        {
            DordaTo dordaTo = Boot();
            dordaTo.paymentsManager.GiftHardCoins(25);

            // Memory discs cost gems by the store's conversion (one gem a disc without a factor).
            int discs = dordaTo.currencyController.SoftCoins;
            dordaTo.paymentsManager.PurchaseSoftCoin(5);
            Assert.Equal(discs + 5, dordaTo.currencyController.SoftCoins);
            Assert.Equal(20, dordaTo.currencyController.HardCoins);
        }

        [Fact]
        public void ARealMoneyPurchaseIsUnpaidAndGrantsNothing()
        {
            DordaTo dordaTo = Boot();
            int gems = dordaTo.currencyController.HardCoins;
            string purchased = null;
            PaymentsManager.OnAppStoreProductPurchased += id => purchased = id;

            // On the map, the store (after its first-visit notice) lists the shipped packs with the billing's prices; a
            // pack the configuration marks most popular shows its label.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            dordaTo.configuration.store.GetAppPaymentsConfigFromPopUp("main")[0].mostPopular = true;
            dordaTo.paymentsManager.ShowMainStorePopUp();
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<DialogOkPanelWindowLogic>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Device.Tap("DialogOkPopup/okButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<SingleStoreItemPopUpButton>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"$0.99\"", ScreenView.Text());
            Assert.Contains("\"Most popular\"", ScreenView.Text());

            // A pack's button asks billing, which answers unpaid: the game's failure popup, nothing granted.
            bool? paid = null;
            Object.FindObjectOfType<IAppStoreManager>().OnTransactionFinished += (id, success, error) => paid = success;
            Device.Tap("SingleShopItem(Clone)");
            Assert.True(EngineHost.RunUntil(() => paid.HasValue, 5f));
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<DialogOkPanelWindowLogic>() != null, 5f));
            Assert.Null(purchased);
            Assert.Equal(gems, dordaTo.currencyController.HardCoins);
            Assert.False(dordaTo.memoryCard.store.IsPayerUser);
        }
    }
}
