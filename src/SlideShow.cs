namespace BatLBlocks
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// A game state that shows a series of slides.
    /// </summary>
    public class SlideShow : GameState
    {

        public int currentSlideNum;

        private List<BatLBlocks.Helpers.SpriteHelper> slideList = new List<BatLBlocks.Helpers.SpriteHelper>();
        ContentManager content;

        public TetrisGameState returnState;

        public SlideShow(CombaTris game)
            : base(game)
        {
            content = (ContentManager)game.Services.GetService(typeof(ContentManager));
        }



        public void Initialize()
        {

            currentSlideNum = 0;
        }

        public void AddSlide(string slideName)
        {
            slideList.Add(new BatLBlocks.Helpers.SpriteHelper(content.Load<Texture2D>(slideName), null));
        }

        public override void Update(GameTime gameTime)
        {
            if (InputHelper.IsNewKeyPress(Keys.Escape) || InputHelper.IsNewButtonPressAnyController(Buttons.Back))
            {
                ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                Manager.CurrentState = returnState;
            }

            else if (InputHelper.IsNewKeyPress(Keys.Enter) || InputHelper.IsNewButtonPressAnyController(Buttons.B) || InputHelper.IsNewButtonPressAnyController(Buttons.Start))
            {
                ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                Manager.CurrentState = returnState;
            }

            else if (InputHelper.IsNewKeyPress(Keys.Left) || InputHelper.IsNewButtonPressAnyController(Buttons.DPadLeft) || InputHelper.IsNewButtonPressAnyController(Buttons.RightThumbstickLeft) || InputHelper.IsNewButtonPressAnyController(Buttons.LeftThumbstickLeft))
            {
                currentSlideNum--;
                if (currentSlideNum < 0)
                {
                    currentSlideNum = 0;
                }
            }

            else if (InputHelper.IsNewKeyPress(Keys.Right) || InputHelper.IsNewButtonPressAnyController(Buttons.DPadRight) || InputHelper.IsNewButtonPressAnyController(Buttons.A) || InputHelper.IsNewButtonPressAnyController(Buttons.RightThumbstickRight) || InputHelper.IsNewButtonPressAnyController(Buttons.LeftThumbstickRight))
            {
                currentSlideNum++;
                if (currentSlideNum >= slideList.Count)
                {
                    currentSlideNum = slideList.Count - 1;
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {

            if (((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage != null)
            {
                ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
            }
            var image = slideList[currentSlideNum];
            if (image != null)
                image.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
        }
    }

#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (CombaTris game = new CombaTris())
            {
                game.Run();
            }
        }
    }
#endif
}
