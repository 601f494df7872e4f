/*
 * Seeds a save with starting data and then writes it out. ReadInitialData refills health, gifts
 * the configured soft coins, creates power-ups that do not yet exist, and opens the first
 * chapter's progressions. It then sets the age to 99 and calls SaveGame. All state is reached
 * through the Singleton<DordaTo> instance.
 */
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

namespace SaveGame
{
    public static class InitialDataLoader
    {
        public static void ReadInitialData()
        {
            Health();
            Currencies();
            PowerUps();
            Progression();
            Singleton<DordaTo>.Instance.memoryCard.user.SetAge(99);
            // Saving comes last, so all the changes made above are written in a single save.
            Singleton<DordaTo>.Instance.SaveGame(false, null);
        }

        #region PROGRESSIONS
        static void Progression()
        {
            UnityEngine.Debug.Log(	Singleton<DordaTo>.Instance.configuration.progression);
            string[] initials = Singleton<DordaTo>.Instance.configuration.progression.GetFirstChapter();
            // Each first-chapter id gets a "coreMemories" progression added, then locked with
            // false, in that order.
            for (int i=0; i< initials.Length;i++) {
                Singleton<DordaTo>.Instance.memoryCard.planetProgression.AddProgression(initials[i], "coreMemories");
                Singleton<DordaTo>.Instance.memoryCard.planetProgression.LockProgression(initials[i], "coreMemories", false);
            }
        }
        #endregion
        
        #region HEALTH
        static void Health() {
            Singleton<DordaTo>.Instance.healthController.FullRefill();
        }
        #endregion

        #region CURRENCIES
        static void Currencies()
        {
            Singleton<DordaTo>.Instance.paymentsManager.GiftSoftCoins(Singleton<DordaTo>.Instance.configuration.initial.SoftCoins);
        }


        #endregion

        #region POWERS UPS
        static void PowerUps()
        {
            var itemsInfo = Singleton<DordaTo>.Instance.configuration.initial.GetPowerUps();
            foreach(var item in itemsInfo) {
                // Skips names that already exist, so their current amounts are not overwritten by
                // the initial amounts.
                if (!Singleton<DordaTo>.Instance.itemController.ExistsPowerUp(item.name)) {
                    Singleton<DordaTo>.Instance.itemController.NewPowerUp(item.name, item.initialAmmount);
                }
            }
        }
        #endregion





    }
}
