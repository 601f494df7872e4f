/*
 * Drives power-ups through a running level the way a player would: each test enters a level
 * through EnterLevel, taps a HUD button, taps a board cell at the screen point Device.CellToScreen
 * gives, then runs the engine until the board settles. It then checks the board, the saved uses in
 * itemController and the HUD. On levels 3 and 4 a tutorial limits which button and which cell are
 * accepted, so those tests close the opening popup first.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.PowerUps.Abstract;
using StandInPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Power-ups in a level (CommonPowerUp on the HUD's buttons: press, use on the board through the game's
    /// power-up action, uses saved).
    /// </summary>
    public class PowerUpTests : LevelTest
    {
        [Fact]
        public void TheBlasterPressedAndShotAtATile_DestroysItWithoutAMoveAndTakesAUse()
        {
            DordaTo dordaTo = EnterLevel(1);
            CommonPowerUp blaster = GameObject.Find("BlasterButton").GetComponent<CommonPowerUp>();
            // As a tutorial's power-up grant does.
            blaster.SetQuantity(2);

            Device.Tap("BlasterButton");
            EngineHost.RunSeconds(0.5f);
            Assert.True(blaster.isSelected);
            // While the Blaster is selected, swap input is off, so the next board tap is read as a
            // shot and not as the start of a swap.
            Assert.False(Manager.tileSwitchInput.IsInputEnabled());

            // The tile object is kept so that, after the shot, NotSame proves it left the cell and
            // NotNull proves the cell was refilled.
            AbstractTile tile = Tile(3, 3);
            FingerGestures.Tap(Device.CellToScreen(3, 3).Value);
            Until(() => Manager.logic.CanPlayerMove() && Manager.tileSwitchInput.IsInputEnabled());

            Assert.NotSame(tile, Tile(3, 3));
            Assert.NotNull(Tile(3, 3));
            Assert.Equal("Blaster", tile.destroyedBy);
            Assert.False(blaster.isSelected);
            // The move count is expected to stay at the level's fixed 20, because the shot is not
            // counted as a move.
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            // Two uses were set and one was spent, leaving 1; the button's Uses label must show
            // the same value.
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));
            Assert.Equal("1", GameObject.Find("BlasterButton/Uses").GetComponent<Text>().text);
        }

        [Fact]
        public void TheBlasterWonOnLevelTwo_IsShownUnlockedAndTaughtOnLevelThree()
        {
            DordaTo dordaTo = EnterLevel(3);
            // Level 2's reward, as the map grants it from the inbox.
            var level2 = (Core.Json.Levels.PlanetLevel)Core.Json.Levels.LevelDataController.GetAbstractLevel(dordaTo.gameLevels, "Jakku", 1);
            // Index 1 selects Jakku's second level; its tier1 BLASTER reward is granted directly,
            // and this grant is what brings up the unlocked popup waited for below.
            dordaTo.rewardController.GiveReward(level2.tier1.Find(r => r.name == "BLASTER"));
            EngineHost.RunSeconds(1f);
            Assert.Equal(3, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));
            Until(() => Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.PowerUpUnlockedPopup) != null);
            Assert.Equal("Blaster unlocked!", GameObject.Find("PowerUpUnlockedPopup/unlockedText/romanic").GetComponent<TMPro.TMP_Text>().text);
            Device.Tap("closeButton");
            EngineHost.RunSeconds(1f);

            // The tutorial leaves only the Blaster to press, then waits for it to be shot.
            Assert.False(GameObject.Find("SawButton").GetComponent<Button>().interactable);
            Device.Tap("BlasterButton");
            EngineHost.RunSeconds(0.5f);
            // The tutorial's press shows no cancel button, so the selection cannot be backed out
            // of.
            Assert.Null(GameObject.Find("PowerUpCancelButton"));
            FingerGestures.Tap(Device.CellToScreen(4, 4).Value);
            Until(() => !dordaTo.tutorialsManager.IsPlayingTutorial());
            Assert.True(dordaTo.tutorialsManager.HasBeenExecutedTutorialGroup("Jakku_03"));
            Assert.True(GameObject.Find("SawButton").GetComponent<Button>().interactable);
            // The tutorial's shot spends a real use: 3 becomes 2.
            Assert.Equal(2, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));
            // Out of the tutorial, a press shows the cancel button.
            Device.Tap("BlasterButton");
            EngineHost.RunSeconds(0.5f);
            Assert.NotNull(GameObject.Find("PowerUpCancelButton"));
        }

        [Fact]
        public void TheDroidPowerUpShotAtATile_LinksTheTilesOfItsColourAndDestroysThem()
        {
            DordaTo dordaTo = EnterLevel(1);
            // The first start's charge, from the configuration's initial data.
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP"));
            var destroyed = new System.Collections.Generic.List<AbstractTile>();
            Match3TurnDirector.OnAnyTileDestroyed += destroyed.Add;
            // Removing the same method group works because the two delegates compare equal;
            // without this, later tests would keep adding to this list.
            Ended += () => Match3TurnDirector.OnAnyTileDestroyed -= destroyed.Add;

            Device.Tap("DroidButton");
            EngineHost.RunSeconds(0.5f);
            AbstractTile touched = Tile(3, 3);
            int colour = touched.tileColor;
            FingerGestures.Tap(Device.CellToScreen(3, 3).Value);
            EngineHost.RunSeconds(3f);

            // Only tiles tagged "Link" count, so tiles lost to cascades after the chain are left
            // out.
            var linked = destroyed.FindAll(t => t.destroyedBy == "Link");
            Assert.True(linked.Count > 3);
            // The chain starts at the touched tile.
            Assert.Same(touched, linked[0]);
            Assert.All(linked, t => Assert.Equal(colour, t.tileColor));
            // The single starting charge is spent, leaving 0.
            Assert.Equal(0, dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP"));
        }

        [Fact]
        public void TheDroidTutorialOnLevelFour_RefusesATileOutsideItsLitCells()
        {
            DordaTo dordaTo = EnterLevel(4);
            Until(() => Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.PowerUpAchievePopup) != null);
            Device.Tap("closeButton");
            EngineHost.RunSeconds(3f);
            Device.Tap("DroidButton");
            EngineHost.RunSeconds(0.5f);
            // Charges are read after the press, so the press itself is shown not to spend one.
            int charges = dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP");

            // Cell (0, 0) lies outside the tutorial's lit cells: the shot is refused, no charge is
            // spent and the tutorial keeps playing.
            FingerGestures.Tap(Device.CellToScreen(0, 0).Value);
            EngineHost.RunSeconds(3f);
            Assert.Equal(charges, dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP"));
            Assert.True(dordaTo.tutorialsManager.IsPlayingTutorial());

            FingerGestures.Tap(Device.CellToScreen(6, 1).Value);
            // RunUntil returns false on timeout, so a shot at the lit cell that never lands fails
            // here after 20 seconds.
            Assert.True(EngineHost.RunUntil(() => !dordaTo.tutorialsManager.IsPlayingTutorial()
                && dordaTo.itemController.GetPowerUpUsesLeft("PU_BB8POWERUP") == charges - 1, 20f));
        }
    }
}
