using Core.Json;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.UI.Windows.Store;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 13 and 14: real-money purchases (unpaid here) and buying with the game's currencies.</summary>
    public class StoreTests : GameTest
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
        public void BuyingABoosterWithGemsTakesTheGemsAndIsRefusedWithoutThem()
        {
            DordaTo dordaTo = Boot();
            AddVirtualPayment(dordaTo, "saw_pack", VirtualItemData.VirtualItemIds.PU_SAW, 3, 10);
            dordaTo.paymentsManager.GiftHardCoins(15);
            string purchased = null;
            PaymentsManager.OnVirtualProductPurchased += (id, cost) => purchased = id;

            // As BuyBoosterWindowLogic buys it.
            dordaTo.paymentsManager.PurchaseVirtualProduct("saw_pack", false);
            EngineHost.RunFrames(3);
            Assert.Equal("saw_pack", purchased);
            Assert.Equal(5, dordaTo.currencyController.HardCoins);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("SAW"));

            // 5 gems don't buy a 10-gem pack: nothing is taken or given.
            purchased = null;
            dordaTo.paymentsManager.PurchaseVirtualProduct("saw_pack", false);
            EngineHost.RunFrames(3);
            Assert.Null(purchased);
            Assert.Equal(5, dordaTo.currencyController.HardCoins);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("SAW"));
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
