/*
 * Checks one rule at a time: menu selection, settings limits, grid moves and line clears, the
 * shared block sequence, attacks and heals, teams, round ends and loading settings. Most facts
 * start a new match or rebuild a menu with fresh GameSettings, because the game instance is
 * shared. Cells are set directly with Lay and Spawn and read back with FloatingCells as "x,y "
 * pairs. Grids are indexed [x, y], and row 19 is the bottom row in these facts.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BatLBlocks.Tests.TheGame;
using BlockTypes = BatLBlocks.TetrisGrid.BlockTypes;

namespace BatLBlocks.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Menu_SelectionSkipsDisabledItemsAndWrapsBothWays()
        {
            // Three items with B disabled. Next from A skips to C and then wraps to A. Previous
            // wraps back to C. Selecting the disabled B lands on A instead.
            Menu menu = new Menu();
            menu.Items.Add(new MenuItem("A"));
            menu.Items.Add(new MenuItem("B"));
            menu.Items[1].IsDisabled = true;
            menu.Items.Add(new MenuItem("C"));

            menu.SelectNext();
            Assert.Equal(2, menu.currentItem);
            menu.SelectNext();
            Assert.Equal(0, menu.currentItem);
            menu.SelectPrevious();
            Assert.Equal(2, menu.currentItem);
            menu.SelectItem(1);
            Assert.Equal(0, menu.currentItem);
        }

        [Fact]
        public void MainMenu_SettingsStopAtTheirEndsAndSetWhatTheyName()
        {
            Instance.gameSettings = new GameSettings();
            ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).CreateMenu();
            List<MenuItem> items = MenuOf(TetrisGameState.MainMenu).Items;
            GameSettings settings = Instance.gameSettings;

            // Left on the first game type stays put. Four Rights reach the two-grid type, which
            // disables items 3 and 5 and leaves item 4 enabled.
            Item(TetrisGameState.MainMenu, "Game Type").PerformOptionLeft();
            Assert.Equal(GameSettings.GameTypes.gameTypeFreeForAll, settings.gameType);
            for (int i = 0; i < 4; i++)
                Item(TetrisGameState.MainMenu, "Game Type").PerformOptionRight();
            Assert.Equal(GameSettings.GameTypes.gameTypeTwoGrids, settings.gameType);
            Assert.True(items[3].IsDisabled);
            Assert.True(items[5].IsDisabled);
            Assert.False(items[4].IsDisabled);

            // The number of rounds stops at 1 at the bottom and at 100 at the top.
            settings.numRounds = 1;
            Item(TetrisGameState.MainMenu, "Number of Rounds").PerformOptionLeft();
            Assert.Equal(1, settings.numRounds);
            settings.numRounds = 100;
            Item(TetrisGameState.MainMenu, "Number of Rounds").PerformOptionRight();
            Assert.Equal(100, settings.numRounds);

            // classic, new, advanced for each Block type step from 0 to 5, then 5 stays
            bool[,] flags = { { true, false, false }, { true, true, false }, { true, true, true },
                { false, true, false }, { false, true, true }, { false, false, true }, { false, false, true } };
            // Starting at block step 0, six Rights walk the rows of the table. The seventh row
            // repeats the sixth, which shows that step 5 is the last.
            settings.SetBlockTypes(0);
            for (int step = 0; step < 7; step++)
            {
                if (step > 0)
                    Item(TetrisGameState.MainMenu, "Block").PerformOptionRight();
                Assert.Equal(flags[step, 0], settings.useClassicBlocks);
                Assert.Equal(flags[step, 1], settings.useNewBlocks);
                Assert.Equal(flags[step, 2], settings.useAdvancedBlocks);
            }
        }

        [Fact]
        public void OtherGameSettings_StayInTheirRangesAndNeverTimerDisablesTheRoundTimer()
        {
            Instance.gameSettings = new GameSettings();
            ((GameOptionsGameState)Manager.GameStates[TetrisGameState.GameOptionsMenu]).CreateMenu();
            GameSettings settings = Instance.gameSettings;
            // Width stops at 5 and 20, and height stops at 6 and 40. A step past either end leaves
            // the value as it was.
            settings.gridWidth = 5;
            settings.gridHeight = 6;
            Item(TetrisGameState.GameOptionsMenu, "Grid width").PerformOptionLeft();
            Item(TetrisGameState.GameOptionsMenu, "Grid height").PerformOptionLeft();
            Assert.Equal(5, settings.gridWidth);
            Assert.Equal(6, settings.gridHeight);
            settings.gridWidth = 20;
            settings.gridHeight = 40;
            Item(TetrisGameState.GameOptionsMenu, "Grid width").PerformOptionRight();
            Item(TetrisGameState.GameOptionsMenu, "Grid height").PerformOptionRight();
            Assert.Equal(20, settings.gridWidth);
            Assert.Equal(40, settings.gridHeight);

            // Round timer is disabled while Timer used is at its first option. One Right enables
            // it, and one Left disables it again.
            MenuItem roundTimer = Item(TetrisGameState.GameOptionsMenu, "Round timer");
            Assert.True(roundTimer.IsDisabled);
            Item(TetrisGameState.GameOptionsMenu, "Timer used").PerformOptionRight();
            Assert.False(roundTimer.IsDisabled);
            Item(TetrisGameState.GameOptionsMenu, "Timer used").PerformOptionLeft();
            Assert.True(roundTimer.IsDisabled);

            int[] msBetweenSpeedUps = { 0, 50000, 20000, 5000 };
            // Three Lefts reach the first option, 0 ms. Each Right after that must give 50000,
            // 20000 and then 5000 ms.
            for (int i = 0; i < 3; i++)
                Item(TetrisGameState.GameOptionsMenu, "Game speeds up").PerformOptionLeft();
            for (int speed = 0; speed < 4; speed++)
            {
                if (speed > 0)
                    Item(TetrisGameState.GameOptionsMenu, "Game speeds up").PerformOptionRight();
                Assert.Equal(msBetweenSpeedUps[speed], settings.msBetweenSpeedUps);
            }
        }

        [Fact]
        public void Grid_ABlockThatCannotMoveDownSettlesOnTheNextStep()
        {
            NewMatch(s => s.playerType[0] = 1);
            Player player = Seat(0);
            Lay(player.grid);
            // W moves the Square at (3, 18) down one, so its cells reach row 19 and still float.
            // Only the next Press settles it into the grid.
            Spawn(player.grid, BlockTypes.Square, 3, 18);
            Press(player, Keys.W);
            Assert.True(player.grid.floatingGrid[3, 19]);
            Press(player);
            Assert.False(player.grid.floatingGrid[3, 19]);
            Assert.Equal(BlockTypes.Square, player.grid.grid[3, 19]);
        }

        [Fact]
        public void Grid_AFullLineClearsScoresAndLowersTheRowsAbove()
        {
            TetrisGrid grid = NewMatch(s => s.playerType[0] = 1).playerGrids[0].grid;
            // The four rows fill rows 16 to 19. Rows 17 and 19 are full and clear, which gives 2
            // lines and 40 points. The cell at (2, 16) drops two rows to 18. The gap row drops to
            // 19, so (1, 19) is empty. The Dot moves from row 5 to 6.
            Lay(grid, "..#.....", "########", "#.######", "########");
            Spawn(grid, BlockTypes.Dot, 7, 5);
            grid.UpdateGrid(Time(0));
            Assert.Equal(2, grid.lines);
            Assert.Equal(40, grid.score);
            Assert.Equal(BlockTypes.Square, grid.grid[2, 18]);
            Assert.Equal(BlockTypes.Empty, grid.grid[1, 19]);
            Assert.Equal("7,6 ", FloatingCells(grid));
        }

        [Fact]
        public void Grid_MovesAndTurnsIntoAWallOrABlockDoNotHappen()
        {
            TetrisGrid grid = NewMatch(s => s.playerType[0] = 1).playerGrids[0].grid;
            Lay(grid);
            // The Line lies on x 0 to 3 of row 10. The left wall, the cell at (4, 10) and the cell
            // at (1, 11), where the upright Line would pass in column 1, block each move. Every
            // move must return false and change nothing.
            grid.grid[4, 10] = BlockTypes.Square;
            grid.grid[1, 11] = BlockTypes.Square;
            Spawn(grid, BlockTypes.Line, 0, 10);
            Assert.False(grid.MoveBlock(TetrisGrid.MoveTypes.Left));
            Assert.False(grid.MoveBlock(TetrisGrid.MoveTypes.Right));
            Assert.False(grid.MoveBlock(TetrisGrid.MoveTypes.Rotate));
            Assert.Equal("0,10 1,10 2,10 3,10 ", FloatingCells(grid));
            Assert.Equal(new Point(0, 10), grid.currentBlockPos);
        }

        [Fact]
        public void Grid_ADropLeavesTheBlockFloatingAndARestorePutsItBackExactly()
        {
            TetrisGrid grid = NewMatch(s => s.playerType[0] = 1).playerGrids[0].grid;
            Lay(grid, "#.......");
            Spawn(grid, BlockTypes.T, 2, 3);
            // The cells, the floating flags and the position are copied before moving. A rotate, a
            // left move and a drop leave the T still floating low.
            BlockTypes[,] cells = (BlockTypes[,])grid.grid.Clone();
            bool[,] floating = (bool[,])grid.floatingGrid.Clone();
            Point position = grid.currentBlockPos;

            grid.MoveBlock(TetrisGrid.MoveTypes.Rotate);
            string turned = FloatingCells(grid);
            grid.MoveBlock(TetrisGrid.MoveTypes.Left);
            grid.MoveBlock(TetrisGrid.MoveTypes.Drop);
            Assert.Equal("1,18 2,17 2,18 2,19 ", FloatingCells(grid));

            // Restoring the three copies and rotating again must give the same cells as the first
            // turn, so a rotation depends on nothing beyond these three.
            grid.grid = cells;
            grid.floatingGrid = floating;
            grid.currentBlockPos = position;
            grid.MoveBlock(TetrisGrid.MoveTypes.Rotate);
            Assert.Equal(turned, FloatingCells(grid));
        }

        [Fact]
        public void NextBlock_SharedSequenceEachBlockTypeAndTheZVirus()
        {
            NewMatch(HumanSeatsOneAndTwo);
            NextBlock first = Seat(0).grid.nextBlock;
            NextBlock second = Seat(1).grid.nextBlock;
            // Both seats must draw the same 20 pieces in the same order.
            for (int i = 0; i < 20; i++)
                Assert.Equal(first.SetNewRandomBlock(), second.SetNewRandomBlock());

            // the pieces of classic, new and advanced blocks; a Line may come with any setting
            bool[][] sets = { new[] { true, false, false }, new[] { true, true, false }, new[] { true, true, true },
                new[] { false, true, false }, new[] { false, true, true }, new[] { false, false, true } };
            foreach (bool equalChance in new[] { true, false })
                for (int step = 0; step < 6; step++)
                {
                    Instance.gameSettings.SetBlockTypes(step);
                    Instance.gameSettings.equalChanceForAllBlockTypes = equalChance;
                    // the preview was drawn with the last setting
                    first.SetNewRandomBlock();
                    HashSet<int> drawn = new HashSet<int>();
                    for (int i = 0; i < 1000; i++)
                    {
                        int piece = (int)first.SetNewRandomBlock();
                        // Types 1–7 are classic, 9–16 new and 18–24 advanced, while 0, 8 and 17
                        // must never come. A Line is accepted under any setting.
                        int set = piece < 8 ? 0 : piece < 17 ? 1 : 2;
                        Assert.True(piece == (int)BlockTypes.Line || (piece != 0 && piece != 8 && piece != 17 && piece < 25 && sets[step][set]),
                            "block type step " + step + " drew " + piece);
                        drawn.Add(piece);
                    }
                    // every piece of the chosen sets comes: 7 classic, 8 new, 7 advanced, and a Line
                    int pieces = (sets[step][0] ? 7 : 1) + (sets[step][1] ? 8 : 0) + (sets[step][2] ? 7 : 0);
                    Assert.True(pieces == drawn.Count, "block type step " + step + " drew " + string.Join(",", drawn));
                }

            // While a ZVirus is active on seat 0, its draws must be only RightZ or LeftZ. The
            // first call clears the preview drawn before the attack.
            Seat(0).activeAttacks.Add(new ActiveAttack(BlockTypes.ZVirus));
            first.SetNewRandomBlock();
            for (int i = 0; i < 10; i++)
                Assert.Contains(first.SetNewRandomBlock(), new[] { BlockTypes.RightZ, BlockTypes.LeftZ });

            // a new round of advanced blocks only, after seat 1's Z preview and seat 2's classic or
            // new one, starts every seat on the same piece of its own Block type
            Instance.gameSettings.SetBlockTypes(5);
            // A new round under the advanced-only setting, started with true.
            Playing.Initialize(true);
            BlockTypes[] firstPieces = new BlockTypes[2];
            for (int seat = 0; seat < 2; seat++)
            {
                TetrisGrid grid = Seat(seat).grid;
                for (int x = 0; x < grid.GridWidth; x++)
                    for (int y = 0; y < grid.GridHeight; y++)
                        if (grid.floatingGrid[x, y])
                            firstPieces[seat] = grid.grid[x, y];
            }
            Assert.Equal(firstPieces[0], firstPieces[1]);
            // The first piece must be the same on both seats and must be a Line or a type above
            // LastBasicBlock.
            Assert.True(firstPieces[0] == BlockTypes.Line || firstPieces[0] > BlockTypes.LastBasicBlock, "the round started on " + firstPieces[0]);
        }

        [Fact]
        public void Attacks_OnlyAClearedLineHandsOnItsAttackBlock()
        {
            TetrisGrid grid = NewMatch(s => s.playerType[0] = 1).playerGrids[0].grid;
            // The bottom row has a gap at x 4, and two attack blocks are queued. UpdateGrid
            // returns Empty while no line clears. Once the gap is filled it returns FlipGrid, the
            // first one queued.
            Lay(grid, "####.###");
            grid.AddAttackBlock(Time(0), BlockTypes.FlipGrid);
            grid.AddAttackBlock(Time(0), BlockTypes.SpeedUp);
            Assert.Equal(BlockTypes.Empty, grid.UpdateGrid(Time(0)));
            grid.grid[4, 19] = BlockTypes.Square;
            Assert.Equal(BlockTypes.FlipGrid, grid.UpdateGrid(Time(0)));

            Lay(grid, "#.......");
            grid.AddAttackBlock(Time(0), BlockTypes.Ladder);
            // Once the Ladder attack times out after attacksLastMS, the bottom-left cell must hold
            // a type between 1 and 7.
            grid.TimeOutAttack(Time(Instance.gameSettings.attacksLastMS));
            Assert.InRange((int)grid.grid[0, 19], 1, 7);
        }

        [Fact]
        public void Attacks_ALastingAttackLandsOnceAndAHealWithNoneClearsRows()
        {
            NewMatch(s => s.playerType[0] = 1);
            Player player = Seat(0);
            Lay(player.grid, "#.......");
            Spawn(player.grid, BlockTypes.Dot, 4, 2);
            // The same lasting attack is added twice but must be held only once. While it lasts, A
            // moves the Dot right, from x 4 to 5.
            player.AddActiveAttack(PlayerIndex.Two, BlockTypes.ReverseKeysVirus, Time(0));
            player.AddActiveAttack(PlayerIndex.Two, BlockTypes.ReverseKeysVirus, Time(0));
            Assert.Single(player.activeAttacks);
            Press(player, Keys.A);
            Assert.Equal(5, player.grid.currentBlockPos.X);

            player.activeAttacks.Clear();
            // A heal with no attacks takes the speed from 5 to 2 and empties the bottom-left cell,
            // and it still uses the med kit.
            player.gameSpeed = 5;
            Press(player, Keys.C);
            Assert.Equal(2, player.gameSpeed);
            Assert.Equal(BlockTypes.Empty, player.grid.grid[0, 19]);
            Assert.Equal(0, player.numMedKits);
        }

        [Fact]
        public void Attacks_TeamsShareMedKitsAndAimAtTheOtherTeam()
        {
            NewMatch(s =>
            {
                s.gameType = GameSettings.GameTypes.gameType2v2;
                HumanSeatsOneAndTwo(s);
            });
            // In 2v2, seat 0 with no kits of its own can draw on its partner's. The heal then
            // takes the kit from seat 1.
            Seat(0).numMedKits = 0;
            Assert.Equal(1, Seat(0).GetAvailableMedKits());
            Press(Seat(0), Keys.C);
            Assert.Equal(0, Seat(1).numMedKits);

            // Seats 0 and 1 form one team, so seat 0's aim starts at 3. Five presses of Z must
            // never land on 1 or 2.
            Assert.Equal(3, Seat(0).victimNumber);
            for (int i = 0; i < 5; i++)
            {
                Press(Seat(0), Keys.Z);
                Assert.DoesNotContain(Seat(0).victimNumber, new[] { 1, 2 });
            }

            // Seat 1's M moves its aim off victim 1 and onto 3.
            NewMatch(s => s.playerType[1] = 2);
            Seat(1).victimNumber = 1;
            Press(Seat(1), Keys.M);
            Assert.Equal(3, Seat(1).victimNumber);
        }

        [Fact]
        public void Attacks_SwitchGridsSwapsTheSettledCellsAndKeepsEachFallingBlock()
        {
            NewMatch(HumanSeatsOneAndTwo);
            TetrisGrid first = Seat(0).grid;
            TetrisGrid second = Seat(1).grid;
            Lay(first, "###.....");
            Lay(second, "..#.....", ".....###");
            Spawn(first, BlockTypes.Line, 4, 5);
            Spawn(second, BlockTypes.Square, 0, 18);

            // SwapGrids is private. Each grid must take the other's settled cells, so the first
            // grid gets (2, 18) and (7, 19) and loses (0, 19). Each grid keeps its own falling
            // block: the Line stays at (4, 5), and the Square stays at (0, 18) with (1, 19) still
            // floating.
            typeof(Player).GetMethod("SwapGrids", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Seat(0), new object[] { Seat(1) });
            Assert.Equal(BlockTypes.Square, first.grid[2, 18]);
            Assert.Equal(BlockTypes.Square, first.grid[7, 19]);
            Assert.Equal(BlockTypes.Empty, first.grid[0, 19]);
            Assert.Equal(BlockTypes.Line, first.grid[4, 5]);
            Assert.Equal(BlockTypes.Square, second.grid[0, 18]);
            Assert.True(second.floatingGrid[1, 19]);
            Assert.Equal(BlockTypes.Square, second.grid[2, 19]);
            Assert.Equal(BlockTypes.Empty, second.grid[7, 19]);
        }

        [Fact]
        public void RoundEnd_ACoopDeathEndsAllAndA2v2PartnersDeathEndsTheTeam()
        {
            // In co-op, seat 0's death must end seat 1's grid as well.
            NewMatch(s =>
            {
                s.gameType = GameSettings.GameTypes.gameTypeCoop;
                HumanSeatsOneAndTwo(s);
            });
            Bury(Seat(0));
            Assert.True(Seat(1).grid.gameOver);

            NewMatch(s =>
            {
                s.gameType = GameSettings.GameTypes.gameType2v2;
                HumanSeatsOneAndTwo(s);
                s.playerType[2] = 3;
            });
            // In 2v2, seat 0's death must stop its partner, seat 1, but not seat 2 on the other
            // team. The presses give each seat an update.
            Bury(Seat(0));
            Press(Seat(1));
            Press(Seat(2));
            Assert.False(Seat(1).isPlaying);
            Assert.True(Seat(2).isPlaying);
        }

        [Fact]
        public void Settings_AMalformedFileGivesTheDefaults()
        {
            // The 17 set beforehand must be replaced by the default width of 8 when the file
            // cannot be parsed.
            Instance.gameSettings.gridWidth = 17;
            File.WriteAllText(Path.Combine(SettingsFolder, "BatLBlocks", "GameSettings.xml"), "<GameSettings><gridWidth>");
            typeof(CombaTris).GetMethod("LoadGameSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Instance, null);
            Assert.Equal(8, Instance.gameSettings.gridWidth);
        }
    }
}
