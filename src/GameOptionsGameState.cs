/*
 * Builds and runs the options screen, a menu whose items each change one game setting or volume
 * and rewrite their own label to show the new value. Left and right on an item call its OptionLeft
 * or OptionRight handler, which steps and clamps the value in game.gameSettings or in this class's
 * volume fields. If gameSettings is still null when the menu is built, only a placeholder menu
 * appears, and CreateMenu must run again once settings exist to get the full one. Done, Back, B or
 * Escape return to the main menu, and Draw paints the Playing screen's background, a box and a
 * title beneath the menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    /// <summary>
    /// base.Update and base.Draw run after this class's own input handling and background drawing.
    /// </summary>
    public class GameOptionsGameState : MenuBaseGameState
    {
        /// <summary>
        /// Items are kept as fields so each handler can rewrite its own label and, for the round
        /// timer, toggle another item's disabled flag.
        /// </summary>
        MenuItem randomBlocksItem;
        MenuItem gridWidthItem;
        MenuItem gridHeightItem;
        MenuItem roundTimerUsedItem;
        MenuItem roundTimerItem;
        MenuItem gameSpeedItem;
        MenuItem soundFxItem;
        MenuItem musicItem;
        SpriteHelper backgroundBox;
        SpriteHelper optionsTitle;
        /// <summary>
        /// Volumes are percentages from 0 to 100 in steps of 10, held here rather than in
        /// gameSettings; the starting labels say 100% to match these initial values.
        /// </summary>
        int soundFxVolume = 100;
        int musicVolume = 100;

        public GameOptionsGameState(CombaTris game)
            : base(game, "")
        {
            CreateMenu();
            backgroundBox = new SpriteHelper(content.Load<Texture2D>("BackgroundBigBox"),
                null);
            optionsTitle = new SpriteHelper(content.Load<Texture2D>("OptionsTitle"),
                null);
        }

        /// <summary>
        /// Create the menu - note we check to see if the settings are null - then
        /// only a minimal menu is shown
        /// </summary>
        public void CreateMenu()
        {
            // With settings present the full menu replaces everything; otherwise both placeholder
            // items just leave for the main menu, since nothing can be edited yet.
            if (game.gameSettings != null)
            {
                CreateFullMenu();
                return;
            }

            MenuItem doneItem = new MenuItem("Loading menu");
            doneItem.Activate += DoneActivated;
            Menu.Items.Add(doneItem);
            doneItem = new MenuItem("Quit");
            doneItem.Activate += DoneActivated;
            Menu.Items.Add(doneItem);
        }

        /// <summary>
        /// Create a full menu with all the settings on it
        /// </summary>
        private void CreateFullMenu()
        {
            // Clearing first lets CreateMenu be called again after settings load without leaving
            // the placeholder items behind.
            Menu.Items.Clear();

            MenuItem spacingItem;

            randomBlocksItem = new MenuItem("Blocks are: Random");
            if (game.gameSettings.blocksAreSameForAllUsers)
            {
                randomBlocksItem.Name = "Blocks are: The same for all players";
            }
            else
            {
                randomBlocksItem.Name = "Blocks are: Random";
            }
            randomBlocksItem.OptionLeft += RandomBlocksLeft;
            randomBlocksItem.OptionRight += RandomBlocksRight;
            Menu.Items.Add(randomBlocksItem);

            gridWidthItem = new MenuItem("Grid width: " + game.gameSettings.gridWidth);
            gridWidthItem.OptionLeft += GridWidthLeft;
            gridWidthItem.OptionRight += GridWidthRight;
            Menu.Items.Add(gridWidthItem);

            gridHeightItem = new MenuItem("Grid height: " + game.gameSettings.gridHeight);
            gridHeightItem.OptionLeft += GridHeightLeft;
            gridHeightItem.OptionRight += GridHeightRight;
            Menu.Items.Add(gridHeightItem);

            // roundTimerUsed indexes roundTimerUses; the left and right handlers keep it between 0
            // and the last index, so this lookup stays in range.
            roundTimerUsedItem = new MenuItem("Timer used:" + game.gameSettings.roundTimerUses[game.gameSettings.roundTimerUsed]);
            roundTimerUsedItem.OptionLeft += RoundTimerUsedLeft;
            roundTimerUsedItem.OptionRight += RoundTimerUsedRight;
            Menu.Items.Add(roundTimerUsedItem);

            roundTimerItem = new MenuItem("Round timer: " + game.gameSettings.roundTimer + " seconds");
            roundTimerItem.OptionLeft += RoundTimerLeft;
            roundTimerItem.OptionRight += RoundTimerRight;
            // Choosing index 0 for the timer disables the seconds item, and both timer-choice
            // handlers repeat this check after each change.
            roundTimerItem.IsDisabled = game.gameSettings.roundTimerUsed == 0;
            Menu.Items.Add(roundTimerItem);

            gameSpeedItem = new MenuItem("Game speeds up: " + game.gameSettings.gameSpeedStrings[game.gameSettings.gameSpeed]);
            gameSpeedItem.OptionLeft += GameSpeedLeft;
            gameSpeedItem.OptionRight += GameSpeedRight;
            Menu.Items.Add(gameSpeedItem);

            // Empty, disabled items act as visual gaps between groups of options.
            spacingItem = new MenuItem("");
            spacingItem.IsDisabled = true;
            Menu.Items.Add(spacingItem);

            soundFxItem = new MenuItem("Sound FX Volume: 100%");
            soundFxItem.OptionLeft += SoundFxOptionLeft;
            soundFxItem.OptionRight += SoundFxOptionRight;
            Menu.Items.Add(soundFxItem);

            musicItem = new MenuItem("Music Volume: 100%");
            musicItem.OptionLeft += MusicOptionLeft;
            musicItem.OptionRight += MusicOptionRight;
            Menu.Items.Add(musicItem);

            MenuItem fullScreenItem = new MenuItem("Full screen");
            fullScreenItem.Activate += FullScreenActivate;
            Menu.Items.Add(fullScreenItem);

            spacingItem = new MenuItem("");
            spacingItem.IsDisabled = true;
            Menu.Items.Add(spacingItem);

            MenuItem doneItem = new MenuItem("Done");
            doneItem.Activate += DoneActivated;
            Menu.Items.Add(doneItem);
        }

        private void RandomBlocksLeft(object sender, EventArgs e)
        {
            // Both directions toggle the same flag, so the right handler simply calls this one.
            game.gameSettings.blocksAreSameForAllUsers = !game.gameSettings.blocksAreSameForAllUsers;
            if (game.gameSettings.blocksAreSameForAllUsers)
            {
                randomBlocksItem.Name = "Blocks are: The same for all players";
            }
            else
            {
                randomBlocksItem.Name = "Blocks are: Random";
            }
        }

        private void RandomBlocksRight(object sender, EventArgs e)
        {
            RandomBlocksLeft(sender, e);
        }

        private void GridWidthLeft(object sender, EventArgs e)
        {
            // Width is clamped to 5..20; at 5 another left press stays at 5, and at 19 a right
            // press gives 20.
            game.gameSettings.gridWidth = Math.Max(game.gameSettings.gridWidth - 1, 5);
            gridWidthItem.Name = "Grid width: " + game.gameSettings.gridWidth;
        }

        private void GridWidthRight(object sender, EventArgs e)
        {
            game.gameSettings.gridWidth = Math.Min(game.gameSettings.gridWidth + 1, 20);
            gridWidthItem.Name = "Grid width: " + game.gameSettings.gridWidth;
        }

        private void GridHeightLeft(object sender, EventArgs e)
        {
            // Height is clamped to 6..40, following the same pattern as the width.
            game.gameSettings.gridHeight = Math.Max(game.gameSettings.gridHeight - 1, 6);
            gridHeightItem.Name = "Grid height: " + game.gameSettings.gridHeight;
        }

        private void GridHeightRight(object sender, EventArgs e)
        {
            game.gameSettings.gridHeight = Math.Min(game.gameSettings.gridHeight + 1, 40);
            gridHeightItem.Name = "Grid height: " + game.gameSettings.gridHeight;
        }

        private void RoundTimerUsedLeft(object sender, EventArgs e)
        {
            // Stepping back to index 0 disables the seconds item in the same call.
            game.gameSettings.roundTimerUsed = Math.Max(game.gameSettings.roundTimerUsed - 1, 0);
            roundTimerUsedItem.Name = "Timer used:" +
                    game.gameSettings.roundTimerUses[game.gameSettings.roundTimerUsed];
            roundTimerItem.IsDisabled = game.gameSettings.roundTimerUsed == 0;
        }

        private void RoundTimerUsedRight(object sender, EventArgs e)
        {
            // Clamped to the last valid index of roundTimerUses, so pressing right past the final
            // choice keeps it there.
            game.gameSettings.roundTimerUsed =
                Math.Min(game.gameSettings.roundTimerUsed + 1,
                    game.gameSettings.roundTimerUses.Length - 1);
            roundTimerUsedItem.Name = "Timer used:" +
                    game.gameSettings.roundTimerUses[game.gameSettings.roundTimerUsed];
            roundTimerItem.IsDisabled = game.gameSettings.roundTimerUsed == 0;
        }

        private void RoundTimerLeft(object sender, EventArgs e)
        {
            // Steps of 10 seconds, kept within 0..1000; a value of 5 goes to 0 on left, and 995
            // goes to 1000 on right.
            game.gameSettings.roundTimer = Math.Max(game.gameSettings.roundTimer - 10, 0);
            roundTimerItem.Name = "Round timer: " + game.gameSettings.roundTimer + " seconds";
        }

        private void RoundTimerRight(object sender, EventArgs e)
        {
            game.gameSettings.roundTimer = Math.Min(game.gameSettings.roundTimer + 10, 1000);
            roundTimerItem.Name = "Round timer: " + game.gameSettings.roundTimer + " seconds";
        }

        private void GameSpeedLeft(object sender, EventArgs e)
        {
            game.gameSettings.gameSpeed = Math.Max(game.gameSettings.gameSpeed - 1, 0);
            gameSpeedItem.Name = "Game speeds up: " + game.gameSettings.gameSpeedStrings[game.gameSettings.gameSpeed];
        }

        private void GameSpeedRight(object sender, EventArgs e)
        {
            // gameSpeedStrings is read with one subscript, so GetLength(0) is its length and the
            // index stops at the last label.
            game.gameSettings.gameSpeed = 
                Math.Min(game.gameSettings.gameSpeed + 1, 
                    game.gameSettings.gameSpeedStrings.GetLength(0) - 1);
            gameSpeedItem.Name = "Game speeds up: " + game.gameSettings.gameSpeedStrings[game.gameSettings.gameSpeed];
        }

        private void SoundFxOptionLeft(object sender, EventArgs e)
        {
            // Dividing by 100.0f passes a 0..1 fraction, so 70 becomes 0.7f; integer division
            // would give 0 for anything below 100.
            soundFxVolume = Math.Max(soundFxVolume - 10, 0);
            soundFxItem.Name = string.Format("Sound FX Volume: {0}%", soundFxVolume);
            SoundManager.SetSoundFXVolume(soundFxVolume / 100.0f);
        }

        private void SoundFxOptionRight(object sender, EventArgs e)
        {
            soundFxVolume = Math.Min(soundFxVolume + 10, 100);
            soundFxItem.Name = string.Format("Sound FX Volume: {0}%", soundFxVolume);
            SoundManager.SetSoundFXVolume(soundFxVolume / 100.0f);
        }

        private void MusicOptionLeft(object sender, EventArgs e)
        {
            // Same 10-step, 0..100 scheme as the sound effects, applied to music.
            musicVolume = Math.Max(musicVolume - 10, 0);
            musicItem.Name = string.Format("Music Volume: {0}%", musicVolume);
            SoundManager.SetMusicVolume(musicVolume / 100.0f); 
        }

        private void MusicOptionRight(object sender, EventArgs e)
        {
            musicVolume = Math.Min(musicVolume + 10, 100);
            musicItem.Name = string.Format("Music Volume: {0}%", musicVolume);
            SoundManager.SetMusicVolume(musicVolume / 100.0f); 
        }

        /// <summary>
        /// The Fullscreen menu item is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FullScreenActivate(object sender, EventArgs e)
        {
            // Only flips full-screen mode through GraphicsManager; nothing in gameSettings records
            // it.
            GraphicsManager.ToggleFullScreen();
        }

        private void DoneActivated(object sender, EventArgs e)
        {
            // Resetting the selection to the first item means the screen reopens on its top entry;
            // setting CurrentState makes GameStateManager update and draw the main menu state from
            // then on.
            Menu.SelectItem(0);
            Manager.CurrentState = TetrisGameState.MainMenu;
        }

        public override void Update(GameTime gameTime)
        {
            // A new press of Back or B on any controller, or of Escape, works like choosing Done;
            // base.Update still runs afterwards in the same frame.
            if (InputHelper.IsNewButtonPressAnyController(Buttons.Back) ||
                InputHelper.IsNewButtonPressAnyController(Buttons.B) ||
                InputHelper.IsNewKeyPress(Keys.Escape))
            {
                DoneActivated(null, null);
            }

            base.Update(gameTime);
        }
        #region Drawing
        public override void Draw(GameTime gameTime)
        {
            // The Playing state's background image is reused when it has one, then the box and the
            // title are drawn over it in that order.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            //draw background pieces
            if ((Manager.GameStates[TetrisGameState.Playing] as PlayingGameState)
                    .backgroundImage != null)
            {
                (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState)
                    .backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
            }
            //draw a background box
            backgroundBox.Render(new Rectangle(100, 210, 850, 480), Color.White);
            //draw options title
            optionsTitle.Render(180,50,Color.White);

            // The batch is ended before base.Draw, so the menu drawn there appears over the
            // background, box and title.
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
