/*
 * Checks how the game handles its JSON data when its server can't be reached. Each test boots
 * through Boot, which loads the first scene and runs frames until DordaTo is ready.
 * Restart.QuitAndStartAgain stands for a new launch, so the next Boot reads what the last one
 * saved. Damage is made by cutting or overwriting a saved file between launches. The breadcrumb
 * log, cleared first, shows whether the local-file check reported an error.
 */
using System.IO;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ExternalDataController, BundlesController and GalsaTec without the game's server.</summary>
    public class ExternalDataTests : GameTest
    {
        [Fact]
        public void WithoutTheServerTheShippedDataIsCopiedAndUsed()
        {
            DordaTo dordaTo = Boot();
            Assert.True(dordaTo.gameChapters.ContainsKey(DordaTo.JAKKU_MAP));
            Assert.True(File.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH + "Configuration.json"));
            Assert.True(File.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH + "Levels.json"));
            Assert.True(File.Exists(DordaTo.MISSIONS_PERSISTENT_FULL_PATH + "Missions.json"));
            // The Jakku levels are restored from the shipped streaming assets.
            Assert.NotEmpty(Directory.GetFiles(DordaTo.LEVELS_PERSISTENT_FULL_PATH + DordaTo.JAKKU_MAP, "*.json"));
            // The test expects this preference, keyed by the map's name, to be 1 once the Jakku
            // level files have been copied.
            Assert.Equal(1, PlayerPrefs.GetInt("Jakku_levelsJson"));
        }

        [Fact]
        public void ASecondStartReadsTheDataSavedEncrypted()
        {
            Boot();
            // Frames run after the boot and before the quit; the next assertion expects
            // Levels.json to be on disk in encrypted form by then.
            EngineHost.RunSeconds(5f);
            Restart.QuitAndStartAgain();
            Assert.True(ExternalDataController.IsEncryptedFile(DordaTo.JSON_PERSISTENT_FULL_PATH, "Levels.json"));
            // Cleared so that the check after the second boot sees only that boot's messages.
            Crittercism.Breadcrumbs.Clear();

            Boot();
            Assert.DoesNotContain("[Check Local Files] Error loading local files", Crittercism.Breadcrumbs);

            // Cut short, the saved configuration can't be decrypted: it is replaced by the shipped one, as damaged data is.
            Restart.QuitAndStartAgain();
            Assert.True(ExternalDataController.IsEncryptedFile(DordaTo.JSON_PERSISTENT_FULL_PATH, "Configuration.json"));
            // OpenWrite keeps the existing bytes, and SetLength cuts the file down to its first
            // 300.
            using (FileStream file = File.OpenWrite(DordaTo.JSON_PERSISTENT_FULL_PATH + "Configuration.json")) file.SetLength(300);
            Boot();
            // A file longer than the 300 bytes left shows it was written again rather than kept.
            Assert.True(new FileInfo(DordaTo.JSON_PERSISTENT_FULL_PATH + "Configuration.json").Length > 300);
            Assert.Contains("[Check Local Files] Error loading local files", Crittercism.Breadcrumbs);
        }

        [Fact]
        public void DamagedLocalDataIsReplacedByTheShippedOneAtTheNextStart()
        {
            Boot();
            Restart.QuitAndStartAgain();
            // This text is neither valid JSON nor the encrypted form, so loading it at the next
            // boot fails.
            File.WriteAllText(DordaTo.JSON_PERSISTENT_FULL_PATH + "Levels.json", "{ damaged");
            Crittercism.Breadcrumbs.Clear();

            DordaTo dordaTo = Boot();
            Assert.Contains("[Check Local Files] Error loading local files", Crittercism.Breadcrumbs);
            Assert.True(dordaTo.gameChapters.ContainsKey(DordaTo.JAKKU_MAP));
            // Any other content shows the damaged file was overwritten.
            Assert.NotEqual("{ damaged", File.ReadAllText(DordaTo.JSON_PERSISTENT_FULL_PATH + "Levels.json"));
        }
    }
}
