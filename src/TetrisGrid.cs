using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    /// <summary>
    /// One player's playing field. The falling block lives only in grid (its type in its cells),
    /// floatingGrid (true on its cells) and currentBlockPos (the top-left of its cells), so a copy
    /// of these three puts it back exactly. Row 0 is the top.
    /// </summary>
    public class TetrisGrid
    {
        public enum BlockTypes
        {
            Empty = 0,
            None = Empty,
            // classic pieces
            Square = 1,
            Line,
            T,
            LeftL,
            RightL,
            RightZ,
            LeftZ,
            LastClassicBlock = 8,
            // new pieces
            Dot = 9,
            Domino,
            ShortLine,
            Corner,
            Plus,
            U,
            BigT,
            LongL,
            LastBasicBlock = 17,
            // advanced pieces
            P = 18,
            V,
            W,
            F,
            N,
            Y,
            BigZ,
            LastAdvancedBlock = 25,
            // attack blocks; 26 to 35 last on the victim
            ZVirus = 26,
            NoNextBlockVirus,
            ReverseKeysVirus,
            MultiBlocksVirus,
            CircleVirus,
            MinusForRotate,
            ClearVirus = 36,
            MedKit = 37,
            SlowDown,
            FlipGrid,
            FillHalf,
            Ladder,
            DiagonalLine,
            CheckerBoard,
            SpeedUp,
            SwitchGrids,
            AddRowToTop
        }

        public enum MoveTypes
        {
            None,
            Left,
            Right,
            Down,
            Rotate,
            Drop,
            Heal,
            ChangeVictim,
            Test
        }

        /// <summary>
        /// One 4x4 shape for every BlockTypes number up to LastAdvancedBlock, read as shape[x, y].
        /// </summary>
        public static int[][,] BlockTypeShapesNormal = {
            Shape(),
            Shape("##", "##"), Shape("####"), Shape("###", ".#"), Shape("#", "###"),
            Shape("..#", "###"), Shape(".##", "##"), Shape("##", ".##"),
            Shape(),
            Shape("#"), Shape("##"), Shape("###"), Shape("##", "#"),
            Shape(".#", "###", ".#"), Shape("#.#", "###"), Shape("###", ".#", ".#"), Shape("#", "####"),
            Shape(),
            Shape("##", "##", "#"), Shape("#", "#", "###"), Shape("#", "##", ".##"), Shape(".##", "##", ".#"),
            Shape("##", ".###"), Shape("####", ".#"), Shape("##", ".#", ".##"),
            Shape()
        };

        /// <summary>
        /// Indexed as BlockTypeShapesNormal; index 0 is the colour of an empty cell.
        /// </summary>
        public static Color[] BlockColor = {
            Color.Black,
            Color.Yellow, Color.Cyan, Color.Purple, Color.Blue, Color.Orange, Color.LimeGreen, Color.Red,
            Color.White,
            Color.Pink, Color.Gold, Color.Teal, Color.Salmon, Color.Magenta, Color.SkyBlue, Color.Olive, Color.Coral,
            Color.White,
            Color.Khaki, Color.Turquoise, Color.Orchid, Color.Chartreuse, Color.Tomato, Color.SlateBlue, Color.Crimson,
            Color.White
        };

        static int[,] Shape(params string[] rows)
        {
            int[,] shape = new int[4, 4];
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    shape[x, y] = rows[y][x] == '#' ? 1 : 0;
            return shape;
        }

        CombaTris game;
        public Player player;

        public BlockTypes[,] grid;
        public bool[,] floatingGrid;
        public Point currentBlockPos;

        public int score;
        public int lines;
        public bool gameOver;
        /// <summary>
        /// Set when the falling block could not go down; Player then steps the grid at once, and
        /// the block settles.
        /// </summary>
        public bool movingDownWasBlocked;

        /// <summary>
        /// Where the grid stands on the 1024x768 screen; the cells scale to fit it.
        /// </summary>
        public Rectangle gridRect;
        public NextBlock nextBlock;
        public SpriteHelper blockSprite;
        /// <summary>
        /// The icon of every attack block number from LastAdvancedBlock (25) to 46.
        /// </summary>
        public SpriteHelper[] attackBlocks = new SpriteHelper[22];

        /// <summary>
        /// Game time when the attack block standing in the grid was put there.
        /// </summary>
        System.TimeSpan attackAddedAt;

        public int GridWidth
        {
            get { return grid.GetLength(0); }
        }

        public int GridHeight
        {
            get { return grid.GetLength(1); }
        }

        public TetrisGrid(CombaTris setGame, Player owningPlayer)
        {
            game = setGame;
            player = owningPlayer;

            gridRect = new Rectangle(20 + 256 * (int)player.playerIndex, 150, 216, 500);
            nextBlock = new NextBlock(game, this, new Rectangle(gridRect.X, gridRect.Y - 120, 100, 100));

            SetBlockTexture("Block");
            for (int i = 0; i < attackBlocks.Length; i++)
                attackBlocks[i] = new SpriteHelper(game.Content.Load<Texture2D>("Attack Blocks\\Attack" + (i + (int)BlockTypes.LastAdvancedBlock)));
        }

        public void SetBlockTexture(string textureName)
        {
            blockSprite = new SpriteHelper(game.Content.Load<Texture2D>(textureName));
        }

        /// <summary>
        /// Empties the grid at the size the settings give, starts the preview afresh from this
        /// round's settings, and brings in the first block for a player who is playing.
        /// </summary>
        public void Restart()
        {
            grid = new BlockTypes[game.gameSettings.gridWidth, game.gameSettings.gridHeight];
            floatingGrid = new bool[game.gameSettings.gridWidth, game.gameSettings.gridHeight];
            nextBlock = new NextBlock(game, this, nextBlock.nextBlockRect);
            score = 0;
            lines = 0;
            gameOver = false;
            movingDownWasBlocked = false;
            if (player.isPlaying)
                NewBlock();
        }

        /// <summary>
        /// Nothing changes between fall steps: the moves come from the player's controller.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// One fall step: the block goes down a row or settles, full lines go, and a settled block
        /// is followed by the next one. Returns the attack block cleared in this step, else Empty.
        /// </summary>
        public BlockTypes UpdateGrid(GameTime gameTime)
        {
            movingDownWasBlocked = false;
            bool settled = !MoveFloating(0, 1);
            if (settled)
                ClearFloatingGrid();

            BlockTypes clearedAttack = ClearFullLines();

            if (GetTopMostFilledRow() < GridHeight / 4)
                player.UpdateSmokePlume();

            if (settled)
                NewBlock();
            return clearedAttack;
        }

        void NewBlock()
        {
            BlockTypes type = nextBlock.SetNewRandomBlock();
            int[,] shape = BlockTypeShapesNormal[(int)type];
            Point pos = new Point((GridWidth - 3) / 2, 0);
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 4; y++)
                    if (shape[x, y] != 0 && (pos.X + x >= GridWidth || grid[pos.X + x, pos.Y + y] != BlockTypes.Empty))
                    {
                        gameOver = true;
                        return;
                    }

            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 4; y++)
                    if (shape[x, y] != 0)
                    {
                        grid[pos.X + x, pos.Y + y] = type;
                        floatingGrid[pos.X + x, pos.Y + y] = true;
                    }
            currentBlockPos = pos;
        }

        List<Point> FloatingCells()
        {
            List<Point> cells = new List<Point>();
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                    if (floatingGrid[x, y])
                        cells.Add(new Point(x, y));
            return cells;
        }

        /// <summary>
        /// Moves the falling block's cells to new places when every one lies in the grid and is free
        /// or the block's own.
        /// </summary>
        bool PlaceFloating(List<Point> to)
        {
            if (to.Count == 0)
                return false;
            foreach (Point p in to)
                if (p.X < 0 || p.X >= GridWidth || p.Y < 0 || p.Y >= GridHeight ||
                    (grid[p.X, p.Y] != BlockTypes.Empty && !floatingGrid[p.X, p.Y]))
                    return false;

            BlockTypes type;
            LiftBlock(out type);
            foreach (Point p in to)
            {
                grid[p.X, p.Y] = type;
                floatingGrid[p.X, p.Y] = true;
            }
            return true;
        }

        bool MoveFloating(int dx, int dy)
        {
            List<Point> from = FloatingCells();
            List<Point> to = new List<Point>();
            foreach (Point p in from)
                to.Add(new Point(p.X + dx, p.Y + dy));
            if (!PlaceFloating(to))
                return false;
            currentBlockPos.X += dx;
            currentBlockPos.Y += dy;
            return true;
        }

        public bool MoveBlock(MoveTypes move)
        {
            switch (move)
            {
                case MoveTypes.Left:
                    return MoveFloating(-1, 0);
                case MoveTypes.Right:
                    return MoveFloating(1, 0);
                case MoveTypes.Down:
                    if (MoveFloating(0, 1))
                        return true;
                    movingDownWasBlocked = true;
                    return false;
                case MoveTypes.Rotate:
                    return RotateBlock();
                case MoveTypes.Drop:
                    // Down as far as it goes; the block keeps floating there.
                    bool moved = false;
                    while (MoveFloating(0, 1))
                        moved = true;
                    return moved;
            }
            return false;
        }

        /// <summary>
        /// Turns the falling block a quarter clockwise about the middle of its cells, kept inside
        /// the grid. Nothing happens when the turned block would hit a block.
        /// </summary>
        public bool RotateBlock()
        {
            List<Point> from = FloatingCells();
            if (from.Count == 0)
                return false;
            int minX = GridWidth, minY = GridHeight, maxX = 0, maxY = 0;
            foreach (Point p in from)
            {
                minX = System.Math.Min(minX, p.X);
                minY = System.Math.Min(minY, p.Y);
                maxX = System.Math.Max(maxX, p.X);
                maxY = System.Math.Max(maxY, p.Y);
            }
            int width = maxX - minX + 1;
            int height = maxY - minY + 1;
            // The turned block is height wide and width high.
            int newX = MathHelper.Clamp(minX + (width - height) / 2, 0, GridWidth - height);
            int newY = MathHelper.Clamp(minY + (height - width) / 2, 0, GridHeight - width);

            List<Point> to = new List<Point>();
            foreach (Point p in from)
                to.Add(new Point(newX + maxY - p.Y, newY + p.X - minX));
            if (!PlaceFloating(to))
                return false;
            currentBlockPos = new Point(newX, newY);
            return true;
        }

        /// <summary>
        /// The player's hard drop: down as far as it goes; with lockAtOnce the block settles on the
        /// next step instead of after the fall interval.
        /// </summary>
        public void DropBlock(bool lockAtOnce)
        {
            MoveBlock(MoveTypes.Drop);
            if (lockAtOnce)
                movingDownWasBlocked = true;
        }

        /// <summary>
        /// Settles the falling block where it stands.
        /// </summary>
        public void ClearFloatingGrid()
        {
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                    floatingGrid[x, y] = false;
        }

        /// <summary>
        /// The row of the highest settled cell, or GridHeight when none is settled.
        /// </summary>
        public int GetTopMostFilledRow()
        {
            for (int y = 0; y < GridHeight; y++)
                for (int x = 0; x < GridWidth; x++)
                    if (grid[x, y] != BlockTypes.Empty && !floatingGrid[x, y])
                        return y;
            return GridHeight;
        }

        static bool IsAttack(BlockTypes type)
        {
            return type >= BlockTypes.LastAdvancedBlock;
        }

        /// <summary>
        /// Takes the falling block out of the grid, so the settled cells can be moved freely.
        /// </summary>
        List<Point> LiftBlock(out BlockTypes type)
        {
            List<Point> cells = FloatingCells();
            type = cells.Count > 0 ? grid[cells[0].X, cells[0].Y] : BlockTypes.Empty;
            foreach (Point p in cells)
            {
                grid[p.X, p.Y] = BlockTypes.Empty;
                floatingGrid[p.X, p.Y] = false;
            }
            return cells;
        }

        /// <summary>
        /// Puts a lifted block back where it stood or, where settled cells stand now, as few rows
        /// higher as it fits. A block that fits nowhere ends the grid.
        /// </summary>
        void PutBackBlock(List<Point> cells, BlockTypes type)
        {
            if (cells.Count == 0)
                return;
            for (int up = 0; ; up++)
            {
                bool fits = true;
                foreach (Point p in cells)
                {
                    if (p.Y - up < 0)
                    {
                        gameOver = true;
                        return;
                    }
                    if (grid[p.X, p.Y - up] != BlockTypes.Empty)
                        fits = false;
                }
                if (fits)
                {
                    foreach (Point p in cells)
                    {
                        grid[p.X, p.Y - up] = type;
                        floatingGrid[p.X, p.Y - up] = true;
                    }
                    currentBlockPos.Y -= up;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes a row of settled cells; the rows above come down one.
        /// </summary>
        void RemoveRow(int row)
        {
            for (int y = row; y >= 0; y--)
                for (int x = 0; x < GridWidth; x++)
                    grid[x, y] = y > 0 ? grid[x, y - 1] : BlockTypes.Empty;
        }

        BlockTypes ClearFullLines()
        {
            BlockTypes type;
            List<Point> block = LiftBlock(out type);
            BlockTypes clearedAttack = BlockTypes.Empty;
            int cleared = 0;
            for (int y = GridHeight - 1; y >= 0; y--)
            {
                BlockTypes rowAttack = BlockTypes.Empty;
                bool full = true;
                for (int x = 0; x < GridWidth; x++)
                {
                    if (grid[x, y] == BlockTypes.Empty)
                        full = false;
                    else if (IsAttack(grid[x, y]))
                        rowAttack = grid[x, y];
                }
                if (!full)
                    continue;
                if (rowAttack != BlockTypes.Empty)
                    clearedAttack = rowAttack;
                RemoveRow(y);
                cleared++;
                // the row above is now in this row
                y++;
            }
            lines += cleared;
            score += 10 * cleared * cleared;
            PutBackBlock(block, type);
            return clearedAttack;
        }

        /// <summary>
        /// A plain settled block, in a classic piece's colour.
        /// </summary>
        BlockTypes RandomFill()
        {
            return (BlockTypes)(1 + RandomHelper.GetRandomInt(7));
        }

        /// <summary>
        /// Puts a settled block in an empty cell, unless that would fill its row: an attack hands
        /// its victim no lines.
        /// </summary>
        void LayBlock(int x, int y)
        {
            if (y < 0 || grid[x, y] != BlockTypes.Empty)
                return;
            for (int i = 0; i < GridWidth; i++)
                if (i != x && grid[i, y] == BlockTypes.Empty)
                {
                    grid[x, y] = RandomFill();
                    return;
                }
        }

        /// <summary>
        /// The one attack block in the grid, if there is one.
        /// </summary>
        bool FindAttackBlock(out Point position)
        {
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                    if (IsAttack(grid[x, y]) && !floatingGrid[x, y])
                    {
                        position = new Point(x, y);
                        return true;
                    }
            position = Point.Zero;
            return false;
        }

        /// <summary>
        /// Turns a settled cell into the given attack block, while none stands in the grid.
        /// </summary>
        public void AddAttackBlock(GameTime gameTime, BlockTypes attack)
        {
            Point position;
            if (FindAttackBlock(out position))
                return;
            List<Point> settled = new List<Point>();
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                    if (grid[x, y] != BlockTypes.Empty && !floatingGrid[x, y])
                        settled.Add(new Point(x, y));
            if (settled.Count == 0)
                return;
            position = settled[RandomHelper.GetRandomInt(settled.Count)];
            grid[position.X, position.Y] = attack;
            attackAddedAt = gameTime.TotalGameTime;
        }

        public void ClearAttackBlock()
        {
            Point position;
            if (FindAttackBlock(out position))
                grid[position.X, position.Y] = RandomFill();
        }

        /// <summary>
        /// An attack block that has stood attacksLastMS becomes an ordinary block.
        /// </summary>
        public void TimeOutAttack(GameTime gameTime)
        {
            if ((gameTime.TotalGameTime - attackAddedAt).TotalMilliseconds >= game.gameSettings.attacksLastMS)
                ClearAttackBlock();
        }

        /// <summary>
        /// Pushes a full line holding the attack block in at the bottom, so the next step clears
        /// it.
        /// </summary>
        public void AddFilledLineWithAttack(BlockTypes attack, GameTime gameTime)
        {
            BlockTypes type;
            List<Point> block = LiftBlock(out type);
            for (int y = 0; y < GridHeight - 1; y++)
                for (int x = 0; x < GridWidth; x++)
                    grid[x, y] = grid[x, y + 1];
            for (int x = 0; x < GridWidth; x++)
                grid[x, GridHeight - 1] = RandomFill();
            grid[RandomHelper.GetRandomInt(GridWidth), GridHeight - 1] = attack;
            attackAddedAt = gameTime.TotalGameTime;
            PutBackBlock(block, type);
        }

        /// <summary>
        /// Mirrors the settled cells left to right.
        /// </summary>
        public void FlipGrid()
        {
            BlockTypes type;
            List<Point> block = LiftBlock(out type);
            for (int x = 0; x < GridWidth / 2; x++)
                for (int y = 0; y < GridHeight; y++)
                {
                    BlockTypes swap = grid[x, y];
                    grid[x, y] = grid[GridWidth - 1 - x, y];
                    grid[GridWidth - 1 - x, y] = swap;
                }
            PutBackBlock(block, type);
        }

        /// <summary>
        /// Fills about half of the empty cells of the lower half at random.
        /// </summary>
        public void RandomFillHalfGrid()
        {
            for (int y = GridHeight / 2; y < GridHeight; y++)
                for (int x = 0; x < GridWidth; x++)
                    if (RandomHelper.GetRandomInt(2) == 0)
                        LayBlock(x, y);
        }

        /// <summary>
        /// A ladder in the lower half: two rails one cell in from the walls, and a rung every
        /// other row.
        /// </summary>
        public void LadderFillHalfGrid()
        {
            for (int y = GridHeight / 2; y < GridHeight; y++)
                for (int x = 1; x < GridWidth - 1; x++)
                    if (x == 1 || x == GridWidth - 2 || (GridHeight - y) % 2 == 0)
                        LayBlock(x, y);
        }

        /// <summary>
        /// A line of blocks from the bottom left corner up to the right.
        /// </summary>
        public void DiagonalLineGrid()
        {
            for (int i = 0; i < GridWidth; i++)
                LayBlock(i, GridHeight - 1 - i);
        }

        /// <summary>
        /// Every other cell of the lower half.
        /// </summary>
        public void CheckerBoard()
        {
            for (int y = GridHeight / 2; y < GridHeight; y++)
                for (int x = 0; x < GridWidth; x++)
                    if ((x + y) % 2 == 0)
                        LayBlock(x, y);
        }

        /// <summary>
        /// Lays rows of blocks, each with one gap, on top of the settled stack.
        /// </summary>
        public void AddLinesAlongTop(int numLines)
        {
            int top = GetTopMostFilledRow();
            for (int y = top - 1; y >= top - numLines; y--)
            {
                int gap = RandomHelper.GetRandomInt(GridWidth);
                for (int x = 0; x < GridWidth; x++)
                    if (x != gap)
                        LayBlock(x, y);
            }
        }

        /// <summary>
        /// Removes every settled cell.
        /// </summary>
        public void ClearGrid()
        {
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                    if (!floatingGrid[x, y])
                        grid[x, y] = BlockTypes.Empty;
        }

        /// <summary>
        /// Removes the lowest rows; the rows above come down.
        /// </summary>
        public void ClearBottomRows(int numRows)
        {
            BlockTypes type;
            List<Point> block = LiftBlock(out type);
            for (int i = 0; i < numRows; i++)
                RemoveRow(GridHeight - 1);
            PutBackBlock(block, type);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            int cellWidth = gridRect.Width / GridWidth;
            int cellHeight = gridRect.Height / GridHeight;
            for (int x = 0; x < GridWidth; x++)
                for (int y = 0; y < GridHeight; y++)
                {
                    BlockTypes type = grid[x, y];
                    if (type == BlockTypes.Empty)
                        continue;
                    Rectangle cell = new Rectangle(gridRect.X + x * cellWidth, gridRect.Y + y * cellHeight, cellWidth - 1, cellHeight - 1);
                    if (IsAttack(type))
                        attackBlocks[(int)type - (int)BlockTypes.LastAdvancedBlock].Render(cell);
                    else
                        blockSprite.Render(cell, BlockColor[(int)type]);
                }
            nextBlock.Draw(spriteBatch);
        }
    }
}
