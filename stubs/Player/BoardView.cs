// Stand-in for the Unity player: the board of the level being played, as the device shows it. The screen prints it as a
// grid (row 0 at the top), and a swipe starts on a cell's place on screen, seen by the game camera.
using System.Text;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace StandInPlayer
{
    public static class BoardView
    {
        /// <summary>Tile colours 1, 2, ... as letters; special tiles in capitals, other types by their number.</summary>
        private const string COLOURS = "rgbypoct";

        [Install]
        private static void Install()
        {
            ScreenView.Board = Text;
            Device.CellToScreen = CellToScreen;
        }

        private static Board ActiveBoard()
        {
            if (!Singleton<Match3Manager>.IsInstanceValid) return null;
            Board board = Singleton<Match3Manager>.Instance.ActiveBoard;
            return board != null && board.boardData != null ? board : null;
        }

        private static string Text()
        {
            Board board = ActiveBoard();
            if (board == null) return null;
            BoardData data = board.boardData;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("board {0}x{1} (. empty cell, letters: tile colours, capitals: special tiles, # blocked):\n", data.numRows, data.numColumns);
            sb.Append("    ");
            for (int col = 0; col < data.numColumns; col++) sb.Append(col % 10).Append(' ');
            sb.Append('\n');
            for (int row = 0; row < data.numRows; row++)
            {
                sb.Append(row.ToString().PadLeft(3)).Append(' ');
                for (int col = 0; col < data.numColumns; col++)
                {
                    sb.Append(Cell(data[row, col])).Append(' ');
                }
                sb.Append('\n');
            }
            LoseMoves moves = Singleton<Match3Manager>.Instance.LoseCondition;
            if (moves != null)
            {
                sb.Append("moves left: ").Append(moves.RemainingMoves).Append('\n');
            }
            Elements(board, sb);
            return sb.ToString();
        }

        /// <summary>
        /// The board elements a letter can't show: battle pieces' owners and whose turn it is, and each tile that is not a
        /// plain or special tile, by its type (with its layers when it has some).
        /// </summary>
        private static void Elements(Board board, StringBuilder sb)
        {
            BoardData data = board.boardData;
            StringBuilder owners = new StringBuilder(), tiles = new StringBuilder();
            for (int row = 0; row < data.numRows; row++)
            {
                owners.Append(row.ToString().PadLeft(3)).Append(' ');
                for (int col = 0; col < data.numColumns; col++)
                {
                    BattleBoardPiece battle = data[row, col] as BattleBoardPiece;
                    owners.Append(battle == null ? ' ' : battle.ownedBy == BattleBoardPiece.PieceOwnedBy.player ? 'P' : battle.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy ? 'E' : '-').Append(' ');
                    AbstractTile tile = data[row, col] != null ? data[row, col].Tile : null;
                    if (tile != null && tile.tileType >= TileType.plusShape)
                    {
                        tiles.AppendFormat(" ({0},{1}) {2}", row, col, Singleton<Match3Manager>.Instance.tileTypeAsset.GetNameByIndex(tile.tileType));
                        BlockerTile blocker = tile as BlockerTile;
                        if (blocker != null) tiles.Append(" x").Append(blocker.NumLayers);
                    }
                }
                owners.Append('\n');
            }
            foreach (AbstractBoardController controller in board.abstractBoardControllers)
            {
                BattleController battle = controller as BattleController;
                if (battle != null) sb.Append("battle pieces (P player, E enemy, - nobody's), ").Append(battle.turn).Append(":\n").Append(owners);
            }
            if (tiles.Length > 0) sb.Append("elements:").Append(tiles).Append('\n');
        }

        private static char Cell(AbstractBoardPiece piece)
        {
            if (piece == null) return ' ';
            AbstractTile tile = piece.Tile;
            if (tile == null)
            {
                Match3BoardPiece m3 = piece as Match3BoardPiece;
                return m3 != null && m3.IsBlocked ? '#' : '.';
            }
            char colour = tile.tileColor > 0 && tile.tileColor <= COLOURS.Length ? COLOURS[tile.tileColor - 1] : '?';
            switch (tile.tileType)
            {
                case TileType.Normal: return colour;
                case TileType.HorizontalDirectional:
                case TileType.VerticalDirectional:
                case TileType.Bomb:
                case TileType.CrystalBomb:
                case TileType.TimeBomb:
                    return char.ToUpperInvariant(colour);
                case TileType.ColorBomb: return '*';
                case TileType.Blocker: return '#';
                default: return tile.tileType < 10 ? (char)('0' + tile.tileType) : '+';
            }
        }

        private static Vector2? CellToScreen(int row, int col)
        {
            Board board = ActiveBoard();
            if (board == null || board.boardRenderer == null || !board.boardData.IsValidPos(row, col)) return null;
            Camera camera = Singleton<Match3Manager>.Instance.gameCamera != null ? Singleton<Match3Manager>.Instance.gameCamera : Camera.main;
            if (camera == null) return null;
            Vector3 point = camera.WorldToScreenPoint(board.boardRenderer.GetWorldPosition(row, col));
            return new Vector2(point.x, point.y);
        }
    }
}
