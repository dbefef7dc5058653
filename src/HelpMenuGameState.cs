/*
 * Builds the help menu: five topic entries, a disabled blank spacer and Back, each wired to its
 * own handler. The constructor also creates a slide show with one slide per topic and registers it
 * with the state manager under ShowHelp. Each topic handler sets the slide index and switches to
 * that state. Back returns to the state stored in returnState, which is also passed on to the
 * slide show. Draw paints the background and a box before the base class draws the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    class HelpMenuGameState : MenuBaseGameState
    {
        private SlideShow slides;
        BatLBlocks.Helpers.SpriteHelper backgroundBox;

        TetrisGameState ReturnState;
        /// <summary>
        /// Setting this also copies the value into the slide show once it exists, so leaving either
        /// the menu or the slides returns to the same state.
        /// </summary>
        public TetrisGameState returnState
        {
            get { return ReturnState; }
            set { ReturnState = value; if (slides != null) slides.returnState = ReturnState; }
        }
        public HelpMenuGameState(CombaTris game)
            : base(game, "")
        {
            MenuItem item;
            item = new MenuItem("Controls...");
            item.Activate += new EventHandler(ControlsActivated);
            this.Menu.Items.Add(item);
            item = new MenuItem("Game play...");
            item.Activate += new EventHandler(GamePlayActivated);
            this.Menu.Items.Add(item);
            item = new MenuItem("Modes...");
            item.Activate += new EventHandler(ModesActivated);
            this.Menu.Items.Add(item);
            item = new MenuItem("Attack blocks...");
            item.Activate += new EventHandler(AttackBlocksActivated);
            this.Menu.Items.Add(item);
            item = new MenuItem("Thanks...");
            item.Activate += new EventHandler(ThanksActivated);
            this.Menu.Items.Add(item);
            // An empty, disabled item acts as a spacer; Menu selection skips disabled items, so
            // moving down from Thanks lands on Back.
            item = new MenuItem("");
            item.IsDisabled = true;
            this.Menu.Items.Add(item);
            item = new MenuItem("Back");
            item.Activate += new EventHandler(BackActivated);
            this.Menu.Items.Add(item);
            // Slides are added in the same order as the menu topics, so the indexes 0 to 4 used by
            // the handlers below match them.
            slides = new SlideShow(game);
            slides.AddSlide("Help\\Controls");
            slides.AddSlide("Help\\GamePlay");
            slides.AddSlide("Help\\Modes");
            slides.AddSlide("Help\\AttackBlocks");
            slides.AddSlide("Help\\Thanks");
            // Registering the slide show under ShowHelp is what lets the handlers display it just
            // by changing the current state.
            game.stateManager.GameStates.Add(TetrisGameState.ShowHelp, slides);

            backgroundBox = new BatLBlocks.Helpers.SpriteHelper(this.content.Load<Texture2D>("BackgroundBigBox"), null);
        }

        void ControlsActivated(object sender, EventArgs e)
        {
            // Index 0 is the Controls slide, the first one added.
            slides.currentSlideNum = 0;
            Manager.CurrentState = TetrisGameState.ShowHelp;
        }

        void GamePlayActivated(object sender, EventArgs e)
        {
            slides.currentSlideNum = 1;
            Manager.CurrentState = TetrisGameState.ShowHelp;
        }

        void ModesActivated(object sender, EventArgs e)
        {
            slides.currentSlideNum = 2;
            Manager.CurrentState = TetrisGameState.ShowHelp;
        }
        void AttackBlocksActivated(object sender, EventArgs e)
        {
            slides.currentSlideNum = 3;
            Manager.CurrentState = TetrisGameState.ShowHelp;
        }

        void ThanksActivated(object sender, System.EventArgs e)
        {
            slides.currentSlideNum = 4;
            Manager.CurrentState = TetrisGameState.ShowHelp;
        }
        
        void BackActivated(object sender, System.EventArgs e)
        {
            // Goes to the state stored in returnState; if it was never set, this is the default
            // value of TetrisGameState.
            Manager.CurrentState = this.returnState;
        }
        public override void Draw(GameTime gameTime)
        {
            // The background and box are drawn and their batch ended before base.Draw runs, so the
            // menu text ends up on top of them.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            if (((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage != null)
                ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);

            backgroundBox.Render(new Rectangle(300, 210, 450, 280), Color.White);
            this.spriteBatch.End();

            base.Draw(gameTime);
        }

    }
}
