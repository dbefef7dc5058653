using System;
using System.IO;
using System.Reflection;
using BatLBlocks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// MonoGame allows one game per process, so every test drives the same one, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BatLBlocks.Tests
{
    /// <summary>
    /// The one CombaTris of the test run, started with RunOneFrame and its settings kept in a
    /// folder of its own. Frames are fed by hand: keys through InputHelper's states, time through
    /// a clock of its own.
    /// </summary>
    static class TheGame
    {
        public static readonly CombaTris Instance;
        public static readonly TetrisGameState FirstState;
        public static readonly string SettingsFolder;
        static TimeSpan clock = TimeSpan.FromSeconds(1);

        static TheGame()
        {
            SettingsFolder = Path.Combine(Path.GetTempPath(), "BatLBlocksTests" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SettingsFolder);
            Instance = new CombaTris();
            Instance.RunOneFrame();
            FirstState = Instance.stateManager.CurrentState;
        }

        public static GameStateManager Manager
        {
            get { return Instance.stateManager; }
        }

        public static PlayingGameState Playing
        {
            get { return (PlayingGameState)Manager.GameStates[TetrisGameState.Playing]; }
        }

        public static Player Seat(int index)
        {
            return Playing.playerGrids[index];
        }

        /// <summary>
        /// A game time ms after the last one.
        /// </summary>
        public static GameTime Time(int ms)
        {
            clock += TimeSpan.FromMilliseconds(ms);
            return new GameTime(clock, TimeSpan.FromMilliseconds(ms));
        }

        /// <summary>
        /// The keys are newly down in this frame.
        /// </summary>
        public static void SetKeys(params Keys[] keys)
        {
            InputHelper.LastKeyboardState = new KeyboardState();
            InputHelper.KeyboardState = new KeyboardState(keys);
        }

        /// <summary>
        /// One frame of every component, as Instance.Update runs them, with the keys newly down.
        /// </summary>
        public static void Frame(int ms, params Keys[] keys)
        {
            SetKeys(keys);
            GameTime time = Time(ms);
            foreach (IGameComponent component in Instance.Components)
                ((IUpdateable)component).Update(time);
            SetKeys();
        }

        /// <summary>
        /// Frames until the state changes from current, at most frames of them.
        /// </summary>
        public static void FramesWhile(TetrisGameState current, int ms, int frames)
        {
            for (int i = 0; i < frames && Manager.CurrentState == current; i++)
                Frame(ms);
        }

        /// <summary>
        /// A seat's input frame with no time passing, so no fall step comes with it.
        /// </summary>
        public static void Press(Player player, params Keys[] keys)
        {
            SetKeys(keys);
            player.Update(Time(0));
            SetKeys();
        }

        /// <summary>
        /// Starts a match as Play does, with fresh settings that setup changes; attacks are off
        /// unless setup turns them on.
        /// </summary>
        public static PlayingGameState NewMatch(Action<GameSettings> setup)
        {
            Instance.gameSettings = new GameSettings();
            Instance.gameSettings.useAttacks = false;
            setup(Instance.gameSettings);
            Instance.explosion.EmptyParticleList();
            Instance.smoke.EmptyParticleList();
            Playing.Initialize(false);
            Manager.CurrentState = TetrisGameState.Playing;
            // the round's first frame, which brings the first fall step
            foreach (Player player in Playing.playerGrids)
                player.Update(Time(16));
            return Playing;
        }

        /// <summary>
        /// The main menu, its trial notice dismissed (true) or showing (false).
        /// </summary>
        public static MainMenuGameState AtMainMenu(bool trialNoticeDone)
        {
            MainMenuGameState mainMenu = (MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu];
            typeof(MainMenuGameState).GetField("trialScreenDone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mainMenu, trialNoticeDone);
            Manager.CurrentState = TetrisGameState.MainMenu;
            return mainMenu;
        }

        public static void HumanSeatsOneAndTwo(GameSettings settings)
        {
            settings.playerType[0] = 1;
            settings.playerType[1] = 2;
        }

        public static Menu MenuOf(TetrisGameState state)
        {
            return (Menu)typeof(MenuBaseGameState).GetField("Menu", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Manager.GameStates[state]);
        }

        public static MenuItem Item(TetrisGameState state, string nameStart)
        {
            return MenuOf(state).Items.Find(item => item.Name.StartsWith(nameStart));
        }

        public static object Private(Type type, object owner, string field)
        {
            return type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        public static object Private(object owner, string field)
        {
            return Private(owner.GetType(), owner, field);
        }

        /// <summary>
        /// Puts a falling block of the given type with the top-left of its shape at x, y.
        /// </summary>
        public static void Spawn(TetrisGrid grid, TetrisGrid.BlockTypes type, int x, int y)
        {
            int[,] shape = TetrisGrid.BlockTypeShapesNormal[(int)type];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    if (shape[i, j] != 0)
                    {
                        grid.grid[x + i, y + j] = type;
                        grid.floatingGrid[x + i, y + j] = true;
                    }
            grid.currentBlockPos = new Point(x, y);
        }

        public static string FloatingCells(TetrisGrid grid)
        {
            string cells = "";
            for (int x = 0; x < grid.GridWidth; x++)
                for (int y = 0; y < grid.GridHeight; y++)
                    if (grid.floatingGrid[x, y])
                        cells += x + "," + y + " ";
            return cells;
        }

        /// <summary>
        /// Fills the seat's grid to the top, rows one gap short of full, and runs its next fall
        /// step: the next block cannot come in.
        /// </summary>
        public static void Bury(Player player)
        {
            string[] rows = new string[player.grid.GridHeight];
            for (int i = 0; i < rows.Length; i++)
                rows[i] = new string('#', player.grid.GridWidth - 1) + ".";
            Lay(player.grid, rows);
            player.Update(Time(2500));
        }

        /// <summary>
        /// Fills a grid's settled cells from rows drawn top to bottom ('#' a block, '.' empty),
        /// laid on the bottom rows, with no falling block.
        /// </summary>
        public static void Lay(TetrisGrid grid, params string[] rows)
        {
            for (int x = 0; x < grid.GridWidth; x++)
                for (int y = 0; y < grid.GridHeight; y++)
                {
                    grid.floatingGrid[x, y] = false;
                    int row = y - (grid.GridHeight - rows.Length);
                    grid.grid[x, y] = row >= 0 && rows[row][x] == '#' ? TetrisGrid.BlockTypes.Square : TetrisGrid.BlockTypes.Empty;
                }
        }
    }
}
