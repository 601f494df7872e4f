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
    /// Job 7: power-ups in a level (CommonPowerUp: press, use on the board, uses saved). The game ships no concrete
    /// power-up action, so the button holds a small one of the test's: it destroys the tile the next finger touches.
    /// </summary>
    public class PowerUpTests : LevelTest
    {
        private class DestroyTouchedTileAction : AbstractPowerUpAction
        {
            public override void Activate() { FingerGestures.OnFingerEvent += HandleFinger; }

            public override void Deactivate() { FingerGestures.OnFingerEvent -= HandleFinger; }

            private void HandleFinger(FingerEvent e)
            {
                AbstractTile tile = e.Name == "OnFingerDown" ? Singleton<Match3Manager>.Instance.tileSwitchInput.GetTileAtScreenPosition(e.Position) : null;
                if (tile == null) return;
                FingerGestures.OnFingerEvent -= HandleFinger;
                tile.Destroy();
                ActionComplete();
            }
        }

        [Fact]
        public void APowerUpPressedAndUsedOnATile_DestroysItWithoutAMoveAndTakesAUse()
        {
            DordaTo dordaTo = EnterLevel(1);
            dordaTo.itemController.NewPowerUp("Hammer", 2);
            CommonPowerUp powerUp = PowerUpButton("Hammer");

            Device.Tap("HammerButton");
            EngineHost.RunSeconds(0.5f);
            Assert.True(powerUp.isSelected);
            Assert.False(Manager.tileSwitchInput.IsInputEnabled());

            AbstractTile tile = Tile(3, 3);
            FingerGestures.Tap(Device.CellToScreen(3, 3).Value);
            Assert.True(EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() && Manager.tileSwitchInput.IsInputEnabled(), 20f));

            Assert.NotSame(tile, Tile(3, 3));
            Assert.NotNull(Tile(3, 3));
            Assert.False(powerUp.isSelected);
            Assert.Equal(20, Manager.LoseCondition.RemainingMoves);
            Assert.Equal(1, dordaTo.itemController.GetPowerUpUsesLeft("Hammer"));
        }

        /// <summary>A power-up button of the HUD, set up as the game UI sets up its power-ups.</summary>
        private static CommonPowerUp PowerUpButton(string key)
        {
            GameObject action = Make.Obj(key + "Action");
            action.AddComponent<DestroyTouchedTileAction>();
            Button button = Make.Button(GameObject.Find("BottomCanvas"), key + "Button", null, null);
            button.gameObject.AddComponent<ButtonGraphicSwaper>();
            CommonPowerUp powerUp = button.gameObject.AddComponent<CommonPowerUp>();
            powerUp.powerUpKey = key;
            powerUp.powerUpActionPrefab = action.GetComponent<AbstractPowerUpAction>();
            Make.Label(button.gameObject, "Uses", string.Empty);
            powerUp.plusText = Make.Label(button.gameObject, "Plus", "+");
            button.onClick.AddListener(powerUp.PressPowerUpButton);
            powerUp.InitComponent();
            return powerUp;
        }
    }
}
