/*
 * Tests that progress, currencies and items survive a save and a simulated reboot, that a save
 * file in the old 1.1 form is converted when the game boots and is re-saved in the current form,
 * and how the cloud conflict resolver chooses between a local and a cloud copy. Each test gets its
 * world from Boot(). Reboot tears that world down but keeps the save folder, so everything
 * asserted afterwards is read back from the file that SaveGame(true) wrote. The conversion test
 * writes the file itself before booting. The cloud test drives the resolver's coroutine by running
 * engine frames and seconds.
 */
using System.Reflection;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using SaveGame.Saver;
using SaveGame.Slots;
using StandInPlayer;
using UnityEngine;
using Xunit;
using Old = SaveGame.Slots.V_1_1;

namespace Game.Tests
{
    /// <summary>The save game through the memory card, its version conversions and the cloud.</summary>
    public class SaveGameTests : GameTest
    {
        /// <summary>
        /// Short name for the progression key that every map call below passes.
        /// </summary>
        private const string CORE = DordaTo.CORE_MEMORY_KEY;

        /// <summary>The device is switched off and on: the world goes, the saved files stay.</summary>
        private DordaTo Reboot()
        {
            EngineHost.Reset();
            // The static ready flag is cleared through reflection, so the next Boot starts as a
            // fresh launch rather than reusing the torn-down world's state.
            typeof(DordaTo).GetProperty("isReady").SetValue(null, false);
            Scenes.Install();
            return Boot();
        }

        [Fact]
        public void ProgressInTwoChaptersCurrenciesAndItemsReadBackAfterAReboot()
        {
            DordaTo dordaTo = Boot();
            var progression = dordaTo.memoryCard.planetProgression;
            // The arguments are map, key, level index, stars and score, as the reads after the
            // reboot confirm: level 0 of Jakku gets 3 stars and 1500 points.
            progression.AddOrUpdateProgression("Jakku", CORE, 0, 3, 1500);
            progression.AddOrUpdateProgression("Jakku", CORE, 1, 2, 900);
            progression.AddProgression("Takodana", CORE);
            progression.AddOrUpdateProgression("Takodana", CORE, 0, 1, 300);
            dordaTo.paymentsManager.GiftHardCoins(7);
            dordaTo.paymentsManager.GiftPowerUp("SAW", 4);
            dordaTo.itemController.AddConsumible(DordaTo.EXTRAMOVES_KEY, 2);
            // Soft coins are not changed here; the starting amount is recorded so that the value
            // after the reboot can be compared with it.
            int discs = dordaTo.currencyController.SoftCoins;
            dordaTo.SaveGame(true);
            Assert.True(SaveGameFile.Exists());

            dordaTo = Reboot();
            progression = dordaTo.memoryCard.planetProgression;
            Assert.Equal(3, progression.GetLevelInfo("Jakku", CORE, 0).stars);
            Assert.Equal(2, progression.GetLevelInfo("Jakku", CORE, 1).stars);
            Assert.Equal(900, progression.GetLevelInfo("Jakku", CORE, 1).score);
            Assert.Equal(1, progression.GetLevelInfo("Takodana", CORE, 0).stars);
            // 5 is 3 stars on Jakku level 0 plus 2 on level 1; Takodana's star does not count
            // because it is another map.
            Assert.Equal(5, progression.GetStarsAchievedUntilFarthestLevel("Jakku", CORE));
            Assert.Equal(7, dordaTo.currencyController.HardCoins);
            Assert.Equal(discs, dordaTo.currencyController.SoftCoins);
            Assert.Equal(4, dordaTo.itemController.GetPowerUpUsesLeft("SAW"));
            Assert.Equal(2, dordaTo.itemController.GetConsumibleQuantiy(DordaTo.EXTRAMOVES_KEY));
        }

        [Fact]
        public void AVersion11SaveIsConvertedWhenTheGameBoots()
        {
            // A save as version 1.1 wrote it: plain text, its own slot form, gates with skip.
            var old = new Old.SWSlot_V_1_1();
            old.user.currentMap = "Jakku";
            old.currencies.softCoins = 321;
            old.currencies.hardCoins = 12;
            var jakku = new Old.ProgressionSlot(CORE) { isLocked = false };
            jakku.levels.Add(new Old.LevelSlot { stars = 3, score = 1000 });
            jakku.levels.Add(new Old.LevelSlot { stars = 1, score = 200 });
            jakku.gatesWithSkip.Add(new Old.GateWithSkipSlot { levelIndex = 1 });
            old.progression.Add("Jakku", new System.Collections.Generic.List<Old.ProgressionSlot> { jakku });
            // Substring(1) drops the serialized object's opening brace, so that "version" is
            // spliced in as its first member, the way a 1.1 file carries it.
            string text = "{\"version\":\"1.1\"," + JsonWriter.Serialize(old).Substring(1);
            System.IO.Directory.CreateDirectory(SaveGameFile.DirectoryPath);
            System.IO.File.WriteAllText(SaveGameFile.DirectoryPath + SaveGameFile.FILE_NAME, text);

            DordaTo dordaTo = Boot();
            Assert.Equal(321, dordaTo.currencyController.SoftCoins);
            Assert.Equal(12, dordaTo.currencyController.HardCoins);
            var progression = dordaTo.memoryCard.planetProgression;
            Assert.Equal(3, progression.GetLevelInfo("Jakku", CORE, 0).stars);
            Assert.Equal(200, progression.GetLevelInfo("Jakku", CORE, 1).score);
            Assert.False(progression.IsLockedProgression("Jakku", CORE));

            // Saves before 3.17.0 number their levels the old way: a chapter's conversion renumbers
            // them (a level not in the table keeps its number) and may move them to another map.
            dordaTo.memoryCard.chaptersConversion.Add(new ChapterConversion
            {
                chapterName = "Jakku",
                mapId = "JakkuNew",
                levelsConversion = new[] { new LevelConversion { gameLevel = 1, convertedLevel = 2 } },
            });
            // With the conversion table in place, the same text is parsed again, so the result
            // shows what the table does to a pre-conversion save.
            SWSlot converted = dordaTo.memoryCard.GetDeserializedSlotFromFileContent(text);
            Assert.False(converted.progression.ContainsKey("Jakku"));
            Assert.Equal("JakkuNew", converted.user.currentMap);
            var levels = converted.progression["JakkuNew"][0].levels;
            Assert.Equal(new[] { 200, 200 }, levels.ConvertAll(l => l.score));

            // Saved again, it is in the current form.
            dordaTo.SaveGame(true);
            var saved = (System.Collections.Generic.Dictionary<string, object>)JsonReader.Deserialize(dordaTo.memoryCard.GetLocalFileContent());
            // The saved file's version field now equals the current version, which shows that the
            // re-save wrote the current form rather than copying the old text.
            Assert.Equal(SWSlot.VERSION, saved["version"]);
        }

        [Fact]
        public void ACloudCopyInConflictOpensThePopupAndThePlayerPicksTheCloud()
        {
            DordaTo dordaTo = Boot();
            dordaTo.SaveGame(true);
            string local = dordaTo.memoryCard.GetLocalFileContent();
            // The cloud copy was saved on another device, with more gems.
            SWSlot other = dordaTo.memoryCard.GetDeserializedSlotFromFileContent(local);
            // A different device id and gem count make the two copies disagree, and that
            // disagreement is what leads to the popup below.
            other.deviceId = "other-device";
            other.currencies.hardCoins = 50;
            string cloud = JsonWriter.Serialize(other);
            string chosen = null;

            // Copies that agree give the local one, with no popup.
            dordaTo.cloudManager.StartCoroutine(dordaTo.cloudManager.conflictResolver.SolveConflict(local, local, r => chosen = r));
            // SolveConflict is a coroutine and needs frames to reach its callback; Assert.Same
            // then checks that the very same local string instance comes back.
            EngineHost.RunFrames(2);
            Assert.Same(local, chosen);
            Assert.Null(Object.FindObjectOfType<DataConflictPopupWindowLogic>());

            // As CloudManager.LoadSaveGame solves it: the popup shows both copies and waits for the player.
            chosen = null;
            // The resolver's static conflict flag is cleared when the test ends, because the world
            // is shared and later tests would otherwise start with it set.
            Ended += () => SWCloudConflictSolver.conflictFound = false;
            dordaTo.cloudManager.StartCoroutine(dordaTo.cloudManager.conflictResolver.SolveConflict(local, cloud, r => chosen = r));
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<DataConflictPopupWindowLogic>() != null, 10f));
            // Waiting one more second shows that the resolver holds its answer until the player
            // picks, rather than deciding by itself.
            EngineHost.RunSeconds(1f);
            Assert.Null(chosen);
            var texts = Object.FindObjectOfType<DataConflictPopupConfigurator>();
            Assert.Equal("50", texts.hardCoinCloudText.text);
            Assert.Equal(dordaTo.currencyController.HardCoins.ToString(), texts.hardCoinLocalText.text);

            // Tapping the cloud button hands the callback the cloud string itself, not a rebuilt
            // copy.
            Device.Tap("CloudButton");
            Assert.True(EngineHost.RunUntil(() => chosen != null, 5f));
            Assert.Same(cloud, chosen);
        }
    }
}
