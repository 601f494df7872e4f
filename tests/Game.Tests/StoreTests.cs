using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Real-money purchases (unpaid here) and buying with the game's currencies (with the power-ups' purchase
    /// popups).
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
            Until(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() != null);
            EngineHost.RunSeconds(1f);
            Assert.False(GameObject.Find("BlasterButton").GetComponent<CommonPowerUp>().isSelected);
            Assert.Contains("\"30\"", ScreenView.Text());

            // Its buy button takes the gems, gives the uses and closes it.
            Device.Tap("BuyBoosterPopup/BuyButton");
            Until(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() == null);
            Assert.Equal(15, dordaTo.currencyController.HardCoins);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));

            // The droid's power-up opens its own charge popup: a charge for 10 gems.
            Device.Tap("DroidButton");
            Until(() => Object.FindObjectOfType<ChargeDroidPowerUpPopUpViewConfigurator>() != null);
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"10\"", ScreenView.Text());
            Device.Tap("ChargeDroidPowerUpPopup/FillButton");
            Until(() => Object.FindObjectOfType<ChargeDroidPowerUpPopUpViewConfigurator>() == null);
            Assert.Equal(5, dordaTo.currencyController.HardCoins);
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP"));
            Assert.Equal("1", GameObject.Find("DroidButton/Uses").GetComponent<UnityEngine.UI.Text>().text);

            // 5 gems don't buy the saw's pack: nothing is taken or given.
            Device.Tap("SawButton");
            Until(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() != null);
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
            Until(() => Object.FindObjectOfType<SoftLosePanelWindowLogic>() != null);
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"9\"", ScreenView.Text());

            // 5 moves for 9 gems: the offer closes and the level is played on with them.
            Device.Tap("SoftLosePopup/BuyButton");
            Until(() => Manager.logic.CanPlayerMove() && Object.FindObjectOfType<SoftLosePanelWindowLogic>() == null);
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
            System.Action<string> onClosed = id => closed = id;
            PaymentsManager.OnVirtualStoreClosed += onClosed;
            Ended += () => PaymentsManager.OnVirtualStoreClosed -= onClosed;

            // On the map, as the lives counter's button opens it.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            dordaTo.paymentsManager.ShowVirtualStore(PaymentsManager.VIRTUAL_POPUP_ID_LIVES);
            Until(() => Object.FindObjectOfType<MoreLivesWindowLogic>() != null);
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"12\"", ScreenView.Text());

            // Its refill button buys the missing life (the shipped refill: one life for 12 gems) and closes it.
            Device.Tap("notFullPanel/refillButton");
            Until(() => closed != null);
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
            System.Action<string> onPurchased = id => purchased = id;
            PaymentsManager.OnAppStoreProductPurchased += onPurchased;
            Ended += () => PaymentsManager.OnAppStoreProductPurchased -= onPurchased;

            // On the map, the store (after its first-visit notice) lists the shipped packs with their gems; a pack the
            // configuration marks most popular shows its label.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            dordaTo.configuration.store.GetAppPaymentsConfigFromPopUp("main")[0].mostPopular = true;
            dordaTo.paymentsManager.ShowMainStorePopUp();
            Until(() => Object.FindObjectOfType<DialogOkPanelWindowLogic>() != null);
            EngineHost.RunSeconds(1f);
            Device.Tap("DialogOkPopup/okButton");
            Until(() => Object.FindObjectOfType<SingleStoreItemPopUpButton>() != null);
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"300\"", ScreenView.Text());
            Assert.Contains("\"Most popular\"", ScreenView.Text());

            // A pack's button asks billing, which answers unpaid: the game's failure popup, nothing granted.
            bool? paid = null;
            Object.FindObjectOfType<IAppStoreManager>().OnTransactionFinished += (id, success, error) => paid = success;
            Device.Tap("SingleShopItem(Clone)");
            Until(() => paid.HasValue);
            Until(() => Object.FindObjectOfType<DialogOkPanelWindowLogic>() != null);
            Assert.Null(purchased);
            Assert.Equal(gems, dordaTo.currencyController.HardCoins);
            Assert.False(dordaTo.memoryCard.store.IsPayerUser);
        }
    }
}
