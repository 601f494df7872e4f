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
    /// <summary>Jobs 13 and 14: real-money purchases (unpaid here) and buying with the game's currencies.</summary>
    public class StoreTests : LevelTest
    {
        /// <summary>A store entry, as the configuration's store data would list it.</summary>
        private static void AddVirtualPayment(DordaTo dordaTo, string id, VirtualItemData.VirtualItemIds item, int amount, int gems)
        {
            StoreDeviceConfig device = dordaTo.configuration.store.DeviceConfig;
            var config = new VirtualPaymentConfig
            {
                virtualPaymentId = id,
                itemName = id,
                description = id + "_description",
                currencyType = VirtualPaymentCurrencyType.HARD_CURRENCY,
                packageCostType = VirtualPaymentCostType.CONFIG,
                packageCost = gems,
                virtualPayments = new[] { new VirtualPaymentItemConfig { virtualItemId = item, amount = amount } },
            };
            device.virtualPaymentsConfig = new[] { config };
        }

        [Fact]
        public void APowerUpWithNoUsesLeftOpensItsStoreWhereGemsBuyUsesOnlyWhenTheyAreEnough()
        {
            DordaTo dordaTo = EnterLevel(1);
            GameObject.Find("BlasterButton").GetComponent<CommonPowerUp>().SetQuantity(0);
            GameObject.Find("SawButton").GetComponent<CommonPowerUp>().SetQuantity(0);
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

            // 15 gems don't buy the saw's pack: nothing is taken or given.
            Device.Tap("SawButton");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BuyBoosterWindowLogic>() != null, 5f));
            EngineHost.RunSeconds(1f);
            Device.Tap("BuyBoosterPopup/BuyButton");
            EngineHost.RunSeconds(3f);
            // It sends the player to the gems store (unreachable offline: an error dialog).
            Assert.NotNull(Object.FindObjectOfType<DialogOkPanelWindowLogic>());
            Assert.Equal(15, dordaTo.currencyController.HardCoins);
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
        }

        [Fact]
        public void TheMoreLivesPopupRefillsTheLivesForGems()
        {
            DordaTo dordaTo = Boot();
            AddVirtualPayment(dordaTo, "lives_refill", VirtualItemData.VirtualItemIds.LIFES, 2, 12);
            dordaTo.configuration.store.DeviceConfig.virtualPopUpsConfig = new[]
            {
                new PaymentPopUpConfig { popUpId = PaymentsManager.VIRTUAL_POPUP_ID_LIVES, paymentIds = new[] { "lives_refill" } },
            };
            dordaTo.paymentsManager.GiftHardCoins(20);
            dordaTo.healthController.ConsumeLife();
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

            // Its refill button buys the missing lives and closes it.
            Object.FindObjectOfType<MoreLivesWindowLogic>().RefillButton();
            Assert.True(EngineHost.RunUntil(() => closed != null, 5f));
            Assert.Equal(PaymentsManager.VIRTUAL_POPUP_ID_LIVES, closed);
            Assert.True(dordaTo.healthController.IsLifeAtMax());
            Assert.Equal(8, dordaTo.currencyController.HardCoins);
        }

        [Fact]
        public void MemoryDiscsBuyAHeroicGateOnlyWhenTheyAreEnough()
        {
            DordaTo dordaTo = Boot();
            dordaTo.paymentsManager.GiftHardCoins(25);

            // Memory discs cost gems by the store's conversion (one gem a disc without a factor).
            int discs = dordaTo.currencyController.SoftCoins;
            dordaTo.paymentsManager.PurchaseSoftCoin(5);
            Assert.Equal(discs + 5, dordaTo.currencyController.SoftCoins);
            Assert.Equal(20, dordaTo.currencyController.HardCoins);

            // Jakku's tenth level is a heroic gate that 60 memory discs open (the shipped levels data).
            var gates = dordaTo.paymentsManager.GetComponent<VirtualPaymentsManager>();
            Assert.Equal(60, dordaTo.paymentsManager.GetSoftGateCost(DordaTo.JAKKU_MAP, 10));
            dordaTo.currencyController.DecrementSoftCoins(dordaTo.currencyController.SoftCoins - 59);
            Assert.False(dordaTo.paymentsManager.PurchaseSoftGate(VirtualPaymentCurrencyType.SOFT_CURRENCY, DordaTo.JAKKU_MAP, 10));
            Assert.False(gates.IsSoftGateOpened(DordaTo.JAKKU_MAP, 10));
            Assert.Equal(59, dordaTo.currencyController.SoftCoins);
            dordaTo.paymentsManager.GiftSoftCoins(1);
            Assert.True(dordaTo.paymentsManager.PurchaseSoftGate(VirtualPaymentCurrencyType.SOFT_CURRENCY, DordaTo.JAKKU_MAP, 10));
            Assert.True(gates.IsSoftGateOpened(DordaTo.JAKKU_MAP, 10));
            Assert.Equal(0, dordaTo.currencyController.SoftCoins);
        }

        [Fact]
        public void ARealMoneyPurchaseIsUnpaidAndGrantsNothing()
        {
            DordaTo dordaTo = Boot();
            StoreDeviceConfig device = dordaTo.configuration.store.DeviceConfig;
            device.appStorePaymentsConfig = new[]
            {
                new AppStorePaymentConfig
                {
                    appStorePaymentId = "gems_100",
                    virtualPayments = new[] { new VirtualPaymentItemConfig { virtualItemId = VirtualItemData.VirtualItemIds.HARD_COIN, amount = 100 } },
                },
            };
            int gems = dordaTo.currencyController.HardCoins;
            string purchased = null;
            PaymentsManager.OnAppStoreProductPurchased += id => purchased = id;

            // On the map, the store button: without a network the store can't reach the app store.
            UnityEngine.SceneManagement.SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            dordaTo.paymentsManager.ShowMainStorePopUp();
            EngineHost.RunSeconds(3f);
            Assert.NotNull(Object.FindObjectOfType<DialogOkPanelWindowLogic>());
            Assert.Null(Object.FindObjectOfType<StoreWindowLogic>());

            // A purchase, as the store's product button makes it, is unpaid and grants nothing.
            dordaTo.paymentsManager.PurchaseStoreProduct("gems_100", false);
            EngineHost.RunSeconds(5f);
            Assert.Null(purchased);
            Assert.Equal(gems, dordaTo.currencyController.HardCoins);
            Assert.False(dordaTo.memoryCard.store.IsPayerUser);
        }
    }
}
