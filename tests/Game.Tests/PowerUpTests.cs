using ObnoNex.AppManager;
using ObnoNex.PowerUps.Abstract;
using StandInPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 7: power-ups in a level (CommonPowerUp on the HUD's buttons: press, use on the board through the game's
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
            Assert.False(Manager.tileSwitchInput.IsInputEnabled());

            AbstractTile tile = Tile(3, 3);
            FingerGestures.Tap(Device.CellToScreen(3, 3).Value);
            Assert.True(EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() && Manager.tileSwitchInput.IsInputEnabled(), 20f));

            Assert.NotSame(tile, Tile(3, 3));
            Assert.NotNull(Tile(3, 3));
            Assert.Equal("Blaster", tile.destroyedBy);
            Assert.False(blaster.isSelected);
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("BLASTER"));
            Assert.Equal("1", GameObject.Find("BlasterButton/Uses").GetComponent<Text>().text);
        }
    }
}
