// Stand-in for the Unity player: the board of the level being played, as the device shows it. The screen prints it as a
// grid (row 0 at the top), and a swipe starts on a cell's place on screen, seen by the game camera.
using System.Text;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.BoardPieces;
using UnityEngine;

namespace StandInPlayer
{
    public static class BoardView
    {
        /// <summary>Tile colours 1, 2, ... as letters (the initials of the colours asset: red, blue, green, yellow, purple, orange…); special tiles in capitals, other types by their number.</summary>
        private const string COLOURS = "rbgypoct";

        [Install]
        private static void Install()
        {
            ScreenView.Board = Text;
            Device.CellToScreen = CellToScreen;
            AbstractBoardRenderer.OnBoardFinishedSetup += HookPortals;
            AbstractBoardRenderer.OnBoardFinishedSetup += HookHints;
        }

        /// <summary>The cells of the tiles the game's hint makes glow (after a while with no move), or null.</summary>
        private static string hint;

        private static void HookHints(AbstractBoardRenderer boardRenderer)
        {
            hint = null;
            HintsController hints = Singleton<Match3Manager>.Instance.hintsController;
            hints.OnAnimHintTiles -= Hinted;
            hints.OnAnimHintTiles += Hinted;
            hints.OnStopAnimHintTiles -= Unhinted;
            hints.OnStopAnimHintTiles += Unhinted;
        }

        private static void Hinted(PossibleMatch match)
        {
            hint = string.Join(" ", match.matcheableTiles.ConvertAll(tile => "[" + Coord(tile.BoardPiece) + "]"));
        }

        private static void Unhinted()
        {
            hint = null;
        }

        /// <summary>Tiles taken through the board's portals, and the last one: where it went in and came out.</summary>
        private static int teleports;
        private static string lastTeleport;

        private static void HookPortals(AbstractBoardRenderer boardRenderer)
        {
            teleports = 0;
            lastTeleport = null;
            foreach (PortalBoardPiece portal in boardRenderer.GetComponentsInChildren<PortalBoardPiece>(true))
            {
                if (!portal.isExitFromBoard) portal.OnTeleportFrom += Teleported;
            }
        }

        // The entry portal raises it as it takes the tile above its exit portal (to) and drops it below itself (from).
        private static void Teleported(AbstractTile tile, PortalBoardPiece from, PortalBoardPiece to)
        {
            teleports++;
            lastTeleport = string.Format("{0} from {1} into the exit portal {2}, out of the entry portal {3} to {4}", Cell(tile),
                Coord(to.Top), Coord(to), Coord(from), Coord(from.Bottom));
        }

        private static string Coord(AbstractBoardPiece piece)
        {
            return piece != null ? piece.BoardPosition.row + "," + piece.BoardPosition.col : "-";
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
            sb.AppendFormat("board {0}x{1} (. empty cell, letters: tile colours, capitals: special tiles, # blocked, D drop, C coin, @ portal):\n", data.numRows, data.numColumns);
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
            // Blockers and pieces under the tiles that still have layers (sand over buried symbols, holo-layers…), as row,col:layers.
            StringBuilder layered = new StringBuilder();
            for (int row = 0; row < data.numRows; row++)
                for (int col = 0; col < data.numColumns; col++)
                {
                    IlluminableDroidBoardPiece holo = data[row, col] as IlluminableDroidBoardPiece;
                    BlockerTile blocker = data[row, col] != null ? data[row, col].Tile as BlockerTile : null;
                    int layers = holo != null ? holo.NumLayers : blocker != null ? blocker.NumLayers
                        : data[row, col] != null && data[row, col].HasLayers() ? data[row, col].GetLayersLeft() : 0;
                    if (layers > 0) layered.AppendFormat(" {0},{1}:{2}", row, col, layers);
                }
            if (layered.Length > 0) sb.Append("layers:").Append(layered).Append('\n');
            // Cage panels still standing, with the hits they take.
            StringBuilder panels = new StringBuilder();
            foreach (CagePanel panel in CagePanel.allCagePanels)
                if (panel != null && panel.IsInit && !panel.IsDead) panels.AppendFormat(" {0} {1}x{2} lives {3};", panel.name, panel.VerticalSize, panel.HorizontalSize, panel.Lives);
            foreach (IrregularCagePanel panel in IrregularCagePanel.allCagePanels)
                if (panel != null && panel.IsInit && panel.Lives > 0) panels.AppendFormat(" irregular at {0} cells lives {1};", panel.allCoveredPieces.Count, panel.Lives);
            if (panels.Length > 0) sb.Append("panels:").Append(panels).Append('\n');
            if (lastTeleport != null) sb.AppendFormat("portals: {0} tiles through, the last {1}\n", teleports, lastTeleport);
            LoseMoves moves = Singleton<Match3Manager>.Instance.LoseCondition;
            if (moves != null)
            {
                sb.Append("moves left: ").Append(moves.RemainingMoves).Append('\n');
            }
            if (hint != null) sb.Append("hint: the tiles at ").Append(hint).Append(" glow\n");
            // A board tutorial: the cells it lights (the only ones that move) and its helper hand showing the move.
            TutorialBoardController tutorial = Singleton<TutorialBoardController>.IsInstanceValid ? Singleton<TutorialBoardController>.Instance : null;
            StringBuilder lit = new StringBuilder();
            for (int row = 0; tutorial != null && row < data.numRows; row++)
            {
                for (int col = 0; col < data.numColumns; col++)
                {
                    if (tutorial.IsHighlightedTile(row, col)) lit.AppendFormat(" [{0},{1}]", row, col);
                }
            }
            if (lit.Length > 0)
            {
                sb.Append(tutorial.IsHelperHandShowing ? "tutorial: the hand shows the move between the lit cells" : "tutorial: lit cells").Append(lit).Append('\n');
            }
            Elements(board, sb);
            return sb.ToString();
        }

        /// <summary>
        /// The board elements a letter can't show: battle pieces' owners and whose turn it is, and each tile that is not a
        /// plain tile, by its type (with its layers when it has some).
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
                    if (tile != null && tile.tileType > TileType.Normal)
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
                if (piece is PortalBoardPiece) return '@';
                Match3BoardPiece m3 = piece as Match3BoardPiece;
                return m3 != null && m3.IsBlocked ? '#' : '.';
            }
            return Cell(tile);
        }

        private static char Cell(AbstractTile tile)
        {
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
                case TileType.Drop: return 'D';
                case TileType.Coin: return 'C';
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
