/*
 * Shared menu screen. The constructor ties a Menu to the game and loads a sprite batch and font.
 * Update turns keyboard and gamepad presses into actions on the selected item or moves the
 * selection, playing the menu sound for each. Draw paints an optional background and a centred
 * title, then lets the Menu draw itself.
 */
namespace BatLBlocks
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using BatLBlocks.Helpers;
    #endregion

    /// <summary>
    /// A class for keeping track of the state of menus
    /// </summary>
    public class MenuBaseGameState : GameState
    {

        protected Menu Menu = new Menu();

        protected ContentManager content;
        protected SpriteHelper backgroundImage;
        private string title;
        public RelativeSpriteBatch spriteBatch;
        public SpriteFont font;
        protected CombaTris game;
        /// <summary>
        /// A new game BaseMenuState needs a Game object as a parent.
        /// </summary>
        /// <param name="parentGame">The game object to use.</param>
        /// <param name="title">The title drawn above the menu.</param>
        public MenuBaseGameState(CombaTris parentGame, string title)
            : base(parentGame)
        {
            game = parentGame;
            Menu.game = game;
            // GraphicsDevice and Content come from the base constructor's service lookups, which
            // have already run by this point.
            spriteBatch = new RelativeSpriteBatch(this.GraphicsDevice);
            font = this.Content.Load<SpriteFont>("Courier New");
            // This holds the same ContentManager service that the base class exposes through
            // Content.
            content = (ContentManager)game.Services.GetService(typeof(ContentManager));
            this.title = title;
        }

        public override void Update(GameTime gameTime)
        {
            // Confirm activates the selected item, and if PerformActivate returns false it falls
            // back to PerformOptionLeft, so items that only cycle options still react. The null
            // check covers a menu with no selection, but the sound still plays.
            if (InputHelper.IsNewButtonPressAnyController(Buttons.A) || InputHelper.IsNewButtonPressAnyController(Buttons.Start) || InputHelper.IsNewKeyPress(Keys.Space) || InputHelper.IsNewKeyPress(Keys.Enter))
            {
                if (Menu.SelectedItem != null && !Menu.SelectedItem.PerformActivate())
                {
                    Menu.SelectedItem.PerformOptionLeft();
                }
                SoundManager.PlayCue("Menu");
            }
            // Left comes from stick X below -0.3 on the first two controllers, or from the left
            // d-pad on any controller, or from the Left or A keys. The keyboard A key means left
            // here, while the gamepad A button means confirm. If the item has no left option, it
            // is activated instead.
            if (InputHelper.DidThumbstickPassThreshold(PlayerIndex.One, Thumbstick.Left, ThumbstickAxis.X, -.3f)
                || InputHelper.DidThumbstickPassThreshold(PlayerIndex.Two, Thumbstick.Left, ThumbstickAxis.X, -.3f)
                || InputHelper.IsNewButtonPressAnyController(Buttons.DPadLeft) || InputHelper.IsNewKeyPress(Keys.Left)
                || InputHelper.IsNewKeyPress(Keys.A))
            {
                if (Menu.SelectedItem != null && !Menu.SelectedItem.PerformOptionLeft())
                {
                    Menu.SelectedItem.PerformActivate();
                }
                SoundManager.PlayCue("Menu");
            }
            // This mirrors the left case with a threshold of +0.3. These checks are separate ifs,
            // so several directions pressed in one frame each take effect in turn.
            if (InputHelper.DidThumbstickPassThreshold(PlayerIndex.One, Thumbstick.Left, ThumbstickAxis.X, .3f)
                || InputHelper.DidThumbstickPassThreshold(PlayerIndex.Two, Thumbstick.Left, ThumbstickAxis.X, .3f)
                || InputHelper.IsNewButtonPressAnyController(Buttons.DPadRight) || InputHelper.IsNewKeyPress(Keys.Right)
                || InputHelper.IsNewKeyPress(Keys.D))
            {
                if (Menu.SelectedItem != null && !Menu.SelectedItem.PerformOptionRight())
                {
                    Menu.SelectedItem.PerformActivate();
                }
                SoundManager.PlayCue("Menu");
            }
            // Stick Y is positive when pushed up, so +0.3 moves the selection to the previous
            // item.
            if (InputHelper.DidThumbstickPassThreshold(PlayerIndex.One, Thumbstick.Left, ThumbstickAxis.Y, .3f)
                || InputHelper.DidThumbstickPassThreshold(PlayerIndex.Two, Thumbstick.Left, ThumbstickAxis.Y, .3f)
                || InputHelper.IsNewButtonPressAnyController(Buttons.DPadUp) || InputHelper.IsNewKeyPress(Keys.Up)
                || InputHelper.IsNewKeyPress(Keys.W))
            {
                Menu.SelectPrevious();
                SoundManager.PlayCue("Menu");
            }
            if (InputHelper.DidThumbstickPassThreshold(PlayerIndex.One, Thumbstick.Left, ThumbstickAxis.Y, -.3f)
                || InputHelper.DidThumbstickPassThreshold(PlayerIndex.Two, Thumbstick.Left, ThumbstickAxis.Y, -.3f)
                || InputHelper.IsNewButtonPressAnyController(Buttons.DPadDown) || InputHelper.IsNewKeyPress(Keys.Down)
                || InputHelper.IsNewKeyPress(Keys.S))
            {
                Menu.SelectNext();
                SoundManager.PlayCue("Menu");

            }
        }

        public override void Draw(GameTime gameTime)
        {

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            if (backgroundImage != null)
            {
                backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
            }
            // The title is centred on x and on y=100. For example, a 1280-wide viewport and a
            // title measuring 200 by 30 give (540, 85).
            Vector2 titlePosition = new Vector2(GraphicsDevice.Viewport.Width / 2, 100);
            titlePosition -= font.MeasureString(title) * .5f;
            spriteBatch.DrawString(font, title, titlePosition, Color.Black);
            spriteBatch.End();
            // Menu.Draw runs after End with the same batch and font, outside this Begin/End pair.
            Menu.Draw(spriteBatch, font);
        }
    }
}
