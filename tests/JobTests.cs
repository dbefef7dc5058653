/*
 * Plays the game through its menus, help slides, rounds, settings and sound as xUnit facts, using
 * the statically imported TheGame helpers (Instance, Manager, Frame, NewMatch, Seat, Press and the
 * like). Instance is one static game that every test shares. For that reason each fact first sets
 * up the state it needs, such as fresh GameSettings, a rebuilt menu or a new match, instead of
 * relying on what an earlier fact left behind. Private fields and methods are reached through
 * reflection where a check needs state that has no public member.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BatLBlocks.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static BatLBlocks.Tests.TheGame;

namespace BatLBlocks.Tests
{
    /// <summary>
    /// One test for each job the game offers, in its order.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_OpensOnTheTitleScreenAndEnterLeadsToTheMainMenu()
        {
            // These checks come before the state is set below, so they test where the game opened
            // by itself and not this test's own setting.
            Assert.Equal(TetrisGameState.ShowTitleScreen, FirstState);
            Assert.Equal(1024, Instance.GraphicsDevice.Viewport.Width);
            Assert.Equal(768, Instance.GraphicsDevice.Viewport.Height);
            Manager.CurrentState = TetrisGameState.ShowTitleScreen;
            // A single plain frame runs before the check, and after it the title state's private
            // positionsList must hold points.
            Frame(16);
            Assert.NotEmpty((List<Point>)Private(Manager.GameStates[TetrisGameState.ShowTitleScreen], "positionsList"));
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.MainMenu, Manager.CurrentState);

            // drawing a frame leaves no new graphics resources behind
            IList resources = (IList)Private(typeof(GraphicsDevice), Instance.GraphicsDevice, "_resources");
            // The first frame after the menu opens may create resources, so the count is taken
            // only after it. Three more frames must then leave the count the same.
            Instance.RunOneFrame();
            int count = resources.Count;
            for (int i = 0; i < 3; i++)
                Instance.RunOneFrame();
            Assert.Equal(count, resources.Count);
        }

        [Fact]
        public void MainMenu_ShowsTheTrialNoticeFirstAndPlayWaitsForASeat()
        {
            // Fresh settings and a rebuilt menu make the seat values and the disabled items start
            // from their defaults.
            Instance.gameSettings = new GameSettings();
            AtMainMenu(false).CreateMenu();
            Menu menu = MenuOf(TetrisGameState.MainMenu);
            int selected = menu.currentItem;

            // While the trial notice is up, Down must not move the selection. Enter dismisses the
            // notice, and the next Down moves one item.
            Frame(16, Keys.Down);
            Assert.Equal(selected, menu.currentItem);
            Assert.True(Guide.IsTrialMode);
            Frame(16, Keys.Enter);
            Frame(16, Keys.Down);
            Assert.Equal(selected + 1, menu.currentItem);

            // Item 0 stays disabled while no seat has a player. Item 2 is the first seat's row,
            // and Right on it gives that seat a player type, which enables item 0.
            Assert.True(menu.Items[0].IsDisabled);
            menu.SelectItem(2);
            Frame(16, Keys.Right);
            // no gamepad is connected, so the seat steps past them to the first computer player
            Assert.Equal(5, Instance.gameSettings.playerType[0]);
            Assert.False(menu.Items[0].IsDisabled);

            object background = Playing.backgroundImage;
            // Six frames of 900 ms, 5400 ms in all, on the main menu must replace the Playing
            // state's background image with another object.
            for (int i = 0; i < 6; i++)
                Frame(900);
            Assert.NotSame(background, Playing.backgroundImage);
        }

        [Fact]
        public void OtherGameSettings_OpensFromTheMainMenuChangesASettingAndGoesBack()
        {
            Instance.gameSettings = new GameSettings();
            ((GameOptionsGameState)Manager.GameStates[TetrisGameState.GameOptionsMenu]).CreateMenu();
            AtMainMenu(true);
            Menu menu = MenuOf(TetrisGameState.MainMenu);
            menu.SelectItem(menu.Items.IndexOf(Item(TetrisGameState.MainMenu, "Other Game Settings")));
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.GameOptionsMenu, Manager.CurrentState);

            // Down reaches the second item and Right raises it. 9 is the default width of 8 plus
            // one, and 8 is also what a malformed settings file falls back to.
            Frame(16, Keys.Down);
            Frame(16, Keys.Right);
            Assert.Equal(9, Instance.gameSettings.gridWidth);
            Frame(16, Keys.Escape);
            Assert.Equal(TetrisGameState.MainMenu, Manager.CurrentState);
        }

        [Fact]
        public void Help_OpensTheSlidesAtTheirTopicAndGoesBackWhereItWasOpened()
        {
            AtMainMenu(true);
            Menu menu = MenuOf(TetrisGameState.MainMenu);
            menu.SelectItem(menu.Items.IndexOf(Item(TetrisGameState.MainMenu, "Help")));
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.ShowHelpMenu, Manager.CurrentState);
            SlideShow slides = (SlideShow)Manager.GameStates[TetrisGameState.ShowHelp];
            // Topic 0 opens the slides at slide 0, and Right moves to slide 1. Enter on the slides
            // goes to returnState, which was the main menu because Help was opened from there.
            MenuOf(TetrisGameState.ShowHelpMenu).SelectItem(0);
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.ShowHelp, Manager.CurrentState);
            Assert.Equal(0, slides.currentSlideNum);
            Frame(16, Keys.Right);
            Assert.Equal(1, slides.currentSlideNum);
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.MainMenu, Manager.CurrentState);

            // When Help is opened from the pause menu, Paused becomes the return state. Topic 4
            // starts on slide 4, and Escape, like Enter, goes back to returnState.
            Manager.CurrentState = TetrisGameState.Paused;
            Item(TetrisGameState.Paused, "Help").PerformActivate();
            MenuOf(TetrisGameState.ShowHelpMenu).SelectItem(4);
            Frame(16, Keys.Enter);
            Assert.Equal(4, slides.currentSlideNum);
            Frame(16, Keys.Escape);
            Assert.Equal(TetrisGameState.Paused, Manager.CurrentState);
        }

        [Fact]
        public void PlayARound_TheSeatMovesRotatesAndDropsUntilItsStackEndsTheRound()
        {
            // Only seat 0 gets a player type, so the assert below expects seat 1 to sit out.
            NewMatch(s => s.playerType[0] = 1);
            Player player = Seat(0);
            TetrisGrid grid = player.grid;
            Assert.True(player.isPlaying);
            Assert.False(Seat(1).isPlaying);
            // An emptied grid with a Line at (2, 5) makes every later cell list exact. A moves the
            // cells to x 1..4 on row 5. D and then W give 2..5 on row 6. S turns the Line upright
            // in column 3, rows 5 to 8.
            Lay(grid);
            Spawn(grid, TetrisGrid.BlockTypes.Line, 2, 5);

            Press(player, Keys.A);
            Assert.Equal("1,5 2,5 3,5 4,5 ", FloatingCells(grid));
            Press(player, Keys.D);
            Press(player, Keys.W);
            Assert.Equal("2,6 3,6 4,6 5,6 ", FloatingCells(grid));
            Press(player, Keys.S);
            Assert.Equal("3,5 3,6 3,7 3,8 ", FloatingCells(grid));

            // The previewed type is recorded before X sends the Line down to row 19 and a bare
            // Press settles it. The new block must then appear on row 0 as that previewed type.
            object preview = Private(grid.nextBlock, "nextBlockType");
            Press(player, Keys.X);
            Press(player);
            Assert.Equal(TetrisGrid.BlockTypes.Line, grid.grid[3, 19]);
            Assert.False(grid.floatingGrid[3, 19]);
            Assert.Contains(",0 ", FloatingCells(grid));
            string[] cell = FloatingCells(grid).Split(' ')[0].Split(',');
            Assert.Equal(preview, grid.grid[int.Parse(cell[0]), int.Parse(cell[1])]);

            // After the stack reaches the top, the seat stops and the explosion and smoke effects
            // are running. Frames then continue until the game leaves Playing, which must be for
            // BetweenRounds.
            Bury(player);
            Assert.True(grid.gameOver);
            Assert.False(player.isPlaying);
            Assert.True(Instance.explosion.ActiveParticles());
            Assert.True(Instance.smoke.ActiveParticles());
            FramesWhile(TetrisGameState.Playing, 100, 100);
            Assert.Equal(TetrisGameState.BetweenRounds, Manager.CurrentState);
        }

        [Fact]
        public void ComputerPlayers_EachPlayTheRoundToItsEnd()
        {
            // Three computer types on a small 6 by 10 grid keep the round short enough for the
            // frame limit.
            NewMatch(s =>
            {
                s.playerType[0] = 5;
                s.playerType[1] = 6;
                s.playerType[2] = 7;
                s.gridWidth = 6;
                s.gridHeight = 10;
            });
            FramesWhile(TetrisGameState.Playing, 50, 20000);
            Assert.Equal(TetrisGameState.BetweenRounds, Manager.CurrentState);
            for (int i = 0; i < 3; i++)
            {
                Assert.True(Seat(i).grid.gameOver);
                // Each computer's topmost filled row must differ from GridHeight, which shows that
                // its grid held blocks when it lost.
                Assert.NotEqual(Seat(i).grid.GridHeight, Seat(i).grid.GetTopMostFilledRow());
            }

            // Player One's change-victim key leaves the Simple computer's piece where it is
            NewMatch(s =>
            {
                s.playerType[0] = 1;
                s.playerType[1] = 5;
            });
            string cells = FloatingCells(Seat(1).grid);
            Press(Seat(1), Keys.Z);
            Assert.Equal(cells, FloatingCells(Seat(1).grid));
        }

        [Fact]
        public void Attacks_TheTestLineHitsTheVictimAndAMedKitHeals()
        {
            NewMatch(HumanSeatsOneAndTwo);
            Player attacker = Seat(0);
            Player victim = Seat(1);
            // With seats 1 and 2 human, seat 0 starts out aiming at victim 2, since victims are
            // numbered from 1.
            Assert.Equal(2, attacker.victimNumber);

            // F1 gives the attacker a test line. The 2500 ms update lets the line clear, which
            // counts one line and passes a MultiBlocksVirus to the victim.
            Press(attacker, Keys.F1);
            attacker.Update(Time(2500));
            Assert.Equal(1, attacker.grid.lines);
            Assert.Contains(new ActiveAttack(TetrisGrid.BlockTypes.MultiBlocksVirus), victim.activeAttacks);

            // The victim's B removes the attack and leaves the victim with no med kits.
            Press(victim, Keys.B);
            Assert.Empty(victim.activeAttacks);
            Assert.Equal(0, victim.numMedKits);

            // Z moves the attacker's aim from victim 2 to victim 3.
            Press(attacker, Keys.Z);
            Assert.Equal(3, attacker.victimNumber);

            // Player Three's heal key heals Player Three and leaves Player Two's victim
            NewMatch(s =>
            {
                HumanSeatsOneAndTwo(s);
                s.playerType[2] = 3;
            });
            // Player Three's heal key is read through two private fields and a public field named
            // heal, so the test does not hard-code it.
            object keys = Private(Private(Seat(2), "playerController"), "playerKeys");
            Keys heal = (Keys)keys.GetType().GetField("heal").GetValue(keys);
            // That key pressed for seat 1 must leave seat 1's victim unchanged. Pressed for seat
            // 2, it uses seat 2's med kit.
            Press(Seat(1), heal);
            Assert.Equal(3, Seat(1).victimNumber);
            Press(Seat(2), heal);
            Assert.Equal(0, Seat(2).numMedKits);
        }

        [Fact]
        public void TwoGridsPerPlayer_TheSecondKeySetPlaysTheSecondGrid()
        {
            NewMatch(s =>
            {
                // In the two-grid game one person plays seats 0 and 1, and seat 1 is then playing
                // as well.
                s.gameType = GameSettings.GameTypes.gameTypeTwoGrids;
                s.playerType[0] = 1;
            });
            Player first = Seat(0);
            Player second = Seat(1);
            Assert.True(second.isPlaying);
            Lay(first.grid);
            Lay(second.grid);
            Spawn(first.grid, TetrisGrid.BlockTypes.Square, 3, 5);
            Spawn(second.grid, TetrisGrid.BlockTypes.Square, 3, 5);

            // G moves only the second grid's Square, from x 3 to 2. A moves only the first grid's
            // Square, so each grid ignores the other key set.
            Press(first, Keys.G);
            Press(second, Keys.G);
            Assert.Equal(3, first.grid.currentBlockPos.X);
            Assert.Equal(2, second.grid.currentBlockPos.X);
            Press(first, Keys.A);
            Press(second, Keys.A);
            Assert.Equal(2, first.grid.currentBlockPos.X);
            Assert.Equal(2, second.grid.currentBlockPos.X);
        }

        [Fact]
        public void RoundTimer_CountsDownOnEveryGridAndEndsTheRound()
        {
            NewMatch(s =>
            {
                s.playerType[0] = 1;
                // The timer is switched on with a value of 20, and each seat's overlay shows the
                // time left.
                s.roundTimerUsed = 1;
                s.roundTimer = 20;
            });
            Frame(16);
            // time paused does not count
            Frame(16, Keys.Escape);
            // The 30000 ms spent paused must not count. After the 10100 ms frame, about 10.1 s of
            // play has passed, so all four overlays read 10.
            Frame(30000);
            Frame(16, Keys.Escape);
            // a little past the times, which are summed in floating point
            Frame(10100);
            for (int i = 0; i < 4; i++)
                Assert.Equal("10", Seat(i).overlayText);
            Assert.False(Seat(0).grid.gameOver);
            // Another 10000 ms carries play past 20 s, which must end seat 0's grid and then the
            // round.
            Frame(10000);
            Assert.True(Seat(0).grid.gameOver);
            FramesWhile(TetrisGameState.Playing, 100, 100);
            Assert.Equal(TetrisGameState.BetweenRounds, Manager.CurrentState);
        }

        [Fact]
        public void Pause_EscapeOpensThePauseMenuAndEscapeResumes()
        {
            NewMatch(s => s.playerType[0] = 1);
            // Done twice, to show that pausing and resuming can repeat.
            for (int i = 0; i < 2; i++)
            {
                Frame(16, Keys.Escape);
                Assert.Equal(TetrisGameState.Paused, Manager.CurrentState);
                // the pause menu opens on Continue
                Frame(16, Keys.Enter);
                Assert.Equal(TetrisGameState.Playing, Manager.CurrentState);
            }
            // Escape inside the pause menu also resumes play.
            Frame(16, Keys.Escape);
            Frame(16, Keys.Escape);
            Assert.Equal(TetrisGameState.Playing, Manager.CurrentState);
            Frame(16, Keys.Escape);
            Item(TetrisGameState.Paused, "Quit To Main Menu").PerformActivate();
            Assert.Equal(TetrisGameState.MainMenu, Manager.CurrentState);
        }

        [Fact]
        public void BetweenRounds_EnterStartsTheNextRoundAndAfterTheLastGoesToTheMenu()
        {
            NewMatch(s =>
            {
                s.playerType[0] = 1;
                s.numRounds = 2;
                // Two rounds, with speed-ups every 5000 ms, which makes it possible to check the
                // speed at the start of the second round.
                s.msBetweenSpeedUps = 5000;
            });
            // The full bottom row clears during the 2500 ms update. It counts as one line and 10
            // points, and both must carry into totalScore and totalLines.
            Lay(Seat(0).grid, "#.......", "########");
            Seat(0).Update(Time(2500));
            Bury(Seat(0));
            FramesWhile(TetrisGameState.Playing, 100, 100);
            Assert.Equal(TetrisGameState.BetweenRounds, Manager.CurrentState);
            Assert.Equal(10, Seat(0).totalScore);

            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.Playing, Manager.CurrentState);
            // The grid's score starts again at 0 each round, but totalLines keeps the line from
            // round one.
            Assert.Equal(0, Seat(0).grid.score);
            Assert.Equal(1, Seat(0).totalLines);
            // the new round starts at the first speed
            Frame(16);
            Assert.Equal(0, Seat(0).gameSpeed);
            Bury(Seat(0));
            FramesWhile(TetrisGameState.Playing, 100, 100);
            // After the second round, which is the last one here, Enter goes to the main menu
            // instead of starting another round.
            Frame(16, Keys.Enter);
            Assert.Equal(TetrisGameState.MainMenu, Manager.CurrentState);
        }

        [Fact]
        public void Settings_SavedSettingsComeBackOnTheNextLoad()
        {
            Instance.gameSettings = new GameSettings();
            Instance.gameSettings.gridWidth = 13;
            Instance.gameSettings.playerType[2] = 7;
            // Values that differ from the defaults are saved, then replaced with fresh settings.
            // The private LoadGameSettings has to bring them back.
            Instance.SaveSettings();
            Instance.gameSettings = new GameSettings();
            typeof(CombaTris).GetMethod("LoadGameSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Instance, null);
            Assert.Equal(13, Instance.gameSettings.gridWidth);
            Assert.Equal(7, Instance.gameSettings.playerType[2]);
        }

        [Fact]
        public void Sound_MusicPlaysAndTheVolumeItemsSetTheirCategories()
        {
            ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
            // The private static music cue must be GameLoop and must be playing once the main menu
            // initializes.
            Cue music = (Cue)Private(typeof(SoundManager), null, "music");
            Assert.Equal("GameLoop", music.Name);
            Assert.True(music.IsPlaying);
            SoundManager.PlayCue("Click");

            Instance.gameSettings = new GameSettings();
            ((GameOptionsGameState)Manager.GameStates[TetrisGameState.GameOptionsMenu]).CreateMenu();
            // The volume items start at 1.0 and each Left lowers them by 0.1. One Left on music
            // gives 0.9, and two on sound effects give 0.8 in the Default category.
            Item(TetrisGameState.GameOptionsMenu, "Music Volume").PerformOptionLeft();
            Item(TetrisGameState.GameOptionsMenu, "Sound FX Volume").PerformOptionLeft();
            Item(TetrisGameState.GameOptionsMenu, "Sound FX Volume").PerformOptionLeft();
            AudioEngine engine = (AudioEngine)Private(typeof(SoundManager), null, "audioEngine");
            Assert.Equal(0.9f, Volume(engine, "Music"), 3);
            Assert.Equal(0.8f, Volume(engine, "Default"), 3);
        }

        static float Volume(AudioEngine engine, string category)
        {
            // Reads the first element of AudioCategory's private _volume array, because the test
            // needs the category's volume as a number.
            return ((float[])Private(typeof(AudioCategory), engine.GetCategory(category), "_volume"))[0];
        }
    }
}
