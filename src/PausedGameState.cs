/*
 * Pause screen: a menu shown over the playing state's background image, offering a return to play,
 * the help screen or the main menu. It reads the Playing state's backgroundImage and sets the help
 * state's returnState, so both states must already be registered with the manager. Escape, or Back
 * or B on the first two pads, also resumes play.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    public class PausedGameState : MenuBaseGameState
    {
        private SpriteHelper backgroundBox;
        
        public PausedGameState(CombaTris game) : base(game, "")
        {
            // Blank, disabled item at index 0. The menu opens on Continue at index 1, and Continue
            // and Quit move the selection back there.
            MenuItem menuItem = new MenuItem("");
            menuItem.IsDisabled = true;
            Menu.Items.Add(menuItem);

            menuItem = new MenuItem("Continue");
            menuItem.Activate += new EventHandler(ContinueActivated);
            Menu.Items.Add(menuItem);

            menuItem = new MenuItem("Help/Controls Menu");
            menuItem.Activate += new EventHandler(HelpActivated);
            Menu.Items.Add(menuItem);

            menuItem = new MenuItem("Quit To Main Menu");
            menuItem.Activate += new EventHandler(QuitActivated);
            Menu.Items.Add(menuItem);
            Menu.SelectItem(1);

            backgroundBox = new SpriteHelper(content.Load<Texture2D>("BackgroundBigBox"), null);
        }

        private void ContinueActivated(object sender, EventArgs e)
        {
            Menu.SelectItem(1);
            Manager.CurrentState = TetrisGameState.Playing;
        }

        private void QuitActivated(object sender, EventArgs e)
        {
            Menu.SelectItem(1);

            ((Manager.GameStates[TetrisGameState.MainMenu]) as MainMenuGameState).Initialize();
            Manager.CurrentState = TetrisGameState.MainMenu;
        }

        /// <summary>
        /// returnState is set before the switch so that leaving the help screen comes back to
        /// Paused.
        /// </summary>
        private void HelpActivated(object sender, EventArgs e)
        {
            (Manager.GameStates[TetrisGameState.ShowHelpMenu] as HelpMenuGameState).returnState = TetrisGameState.Paused;
            Manager.CurrentState = TetrisGameState.ShowHelpMenu;
        }

        public override void Update(GameTime gameTime)
        {
           
            // Only pads One and Two and the Escape key are checked; any new press resumes play
            // without resetting the menu selection.
            if ((InputHelper.IsNewButtonPress(PlayerIndex.One, Buttons.Back)) ||
                (InputHelper.IsNewButtonPress(PlayerIndex.Two, Buttons.Back)) ||
                (InputHelper.IsNewButtonPress(PlayerIndex.One, Buttons.B)) ||
                (InputHelper.IsNewButtonPress(PlayerIndex.Two, Buttons.B)) ||
                (InputHelper.IsNewKeyPress(Keys.Escape)))
            {
                Manager.CurrentState = TetrisGameState.Playing;
            }

            // The base update still runs on the frame the state changes.
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sorting draws in call order, so the background, the box and the title
            // stack in that sequence.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            if ((Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).backgroundImage != null)
            {
                (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight),Color.White);
            }
            int margin = 300;
            // The box spans fullWidth minus twice the margin; if fullWidth is 1024, it is 424
            // wide, from x 300 to 724, and 468 tall from y 100.
            backgroundBox.Render(new Rectangle(300, 100, RelativeSpriteBatch.fullWidth - margin * 2, 468), Color.White);
            spriteBatch.DrawString(font, "Paused", new Vector2(482, 200), Color.White);
            spriteBatch.End();

            // The base draw runs after this batch ends, so anything it draws lands on top of the
            // box.
            base.Draw(gameTime);
        }
    }
}
