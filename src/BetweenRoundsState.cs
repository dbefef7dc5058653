/*
 * Shows the score screen between the rounds of a multi-round match and decides whether to start
 * the next round or return to the main menu. ResetRounds sets the number of rounds and rewinds a
 * zero-based counter. In Update, each confirm press either advances the counter and re-initializes
 * the Playing state, or, after the last round, re-initializes the main menu and switches to it.
 * Draw reads each grid's round values and running totals straight from the Playing state's
 * playerGrids. It adds team or co-op summary rows depending on the game type in the game settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    public class BetweenRoundsState : GameState
    {
        RelativeSpriteBatch spriteBatch;
        SpriteFont spriteFont;
        SpriteHelper backgroundBox;
        SpriteHelper a_button;
        SpriteHelper back_Button;
        /// <summary>
        /// Number of rounds in the match, set only by ResetRounds and zero until then.
        /// </summary>
        int numRounds = 0;
        /// <summary>
        /// Zero-based index of the round just played; Draw shows it plus one, so 0 reads as "Round
        /// 1".
        /// </summary>
        int currentRound = 0;

        public BetweenRoundsState(CombaTris game)
            : base(game)
        { 
            spriteBatch = new RelativeSpriteBatch(GraphicsDevice);

            // The textures below come from the ContentManager registered as a game service, while
            // the font is loaded through game.Content.
            Microsoft.Xna.Framework.Content.ContentManager gamecontent = game.Services.GetService(typeof(ContentManager)) as ContentManager;

            spriteFont = game.Content.Load<SpriteFont>("Courier New");
            backgroundBox = new SpriteHelper(gamecontent.Load<Texture2D>("BackgroundBigBox"), null);
            a_button = new SpriteHelper(gamecontent.Load<Texture2D>("Button Images\\xboxControllerButtonA"), null);
            back_Button = new SpriteHelper(gamecontent.Load<Texture2D>("Button Images\\xboxControllerBack"), null);
        }
        /// <summary>
        /// Call this before the first round of a match so the counter starts at zero; for example,
        /// ResetRounds(3) allows two advances (to rounds 1 and 2) before a confirm press leads back
        /// to the main menu.
        /// </summary>
        public void ResetRounds(int numberOfRounds)
        {
            numRounds = numberOfRounds;
            currentRound = 0;
        }
        public override void Update(GameTime gameTime)
        {
            // Escape or Back is checked first, so if it and a confirm button are both newly
            // pressed in the same frame, the player goes to the main menu rather than into another
            // round.
            if (InputHelper.IsNewKeyPress(Keys.Escape) || InputHelper.IsNewButtonPressAnyController(Buttons.Back))
            {
                ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                Manager.CurrentState = TetrisGameState.MainMenu;
            }
            else if (InputHelper.IsNewKeyPress(Keys.Enter) || InputHelper.IsNewButtonPressAnyController(Buttons.A))
            {
                // Advance only while rounds remain: with numRounds 3, currentRound 0 and 1 pass
                // the test, but at 2 the test 2 > 2 fails and the else branch ends the match; with
                // numRounds 0 or 1 the first confirm press returns to the menu.
                if ((numRounds - 1) > currentRound)
                {
                    // The counter is raised before play resumes, so when this screen is shown
                    // again it already names the round just finished.
                    currentRound++;
                    ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).Initialize(true);
                    Manager.CurrentState = TetrisGameState.Playing;
                }
                else
                {
                    ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                    Manager.CurrentState = TetrisGameState.MainMenu;
                }
            }
        
        }
        public override void Draw(GameTime gameTime)
        {
            // Immediate sort mode draws each call in the order issued, so the background and box
            // stay underneath the text drawn after them.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // Reuses the Playing state's background image, stretched to the full relative screen,
            // and draws it only when one is set.
            if (((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage != null)
                ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);

            // Margin of the panel on every side; the box spans the full width and height minus
            // twice this value, so it is centred with a 50-pixel border.
            int borderAmount = 50;
            backgroundBox.Render(new Rectangle(borderAmount, borderAmount, RelativeSpriteBatch.fullWidth - (borderAmount*2), RelativeSpriteBatch.fullHeight - (borderAmount*2)), Color.White);

            // The column headers use x positions 275, 450, 600 and 775, and every value row below
            // repeats them, so moving a column means changing all of them.
            Game.DrawOutlinedText(spriteBatch, spriteFont, "Round " + (currentRound + 1) + " of " + numRounds, new Vector2(100, 100), Color.White, Color.Black, 1);
            
            Game.DrawOutlinedText(spriteBatch, spriteFont, "This round", new Vector2(275, 150), Color.White, Color.Black, 1);
            Game.DrawOutlinedText(spriteBatch, spriteFont, "Cumulative total", new Vector2(600, 150), Color.White, Color.Black, 1);

            Game.DrawOutlinedText(spriteBatch, spriteFont, "Score", new Vector2(275, 175), Color.Orange, Color.Black, 1);
            Game.DrawOutlinedText(spriteBatch, spriteFont, "Lines", new Vector2(450, 175), Color.DarkOrange, Color.Black, 1);
            // The two cumulative columns use these colours for both their headers and their
            // values.
            Color totalScoreColor = Color.Salmon;
            Color totalLinesColor = Color.DarkSalmon;

            Game.DrawOutlinedText(spriteBatch, spriteFont, "Score", new Vector2(600, 175), totalScoreColor, Color.Black, 1);
            Game.DrawOutlinedText(spriteBatch, spriteFont, "Lines", new Vector2(775, 175), totalLinesColor, Color.Black, 1);
            // These accumulators are filled by the first loop for the co-op row, then overwritten
            // and reset by the team rows in the second loop.
            int score = 0;
            int cum_score = 0;
            int lines = 0;
            int cum_lines = 0;
            // Running y position for rows; every row adds its spacing before drawing, so the value
            // only grows down the screen.
            int heightAdjustment = 175;
            // Adds up the round and total figures of every grid; the co-op row is drawn when i
            // reaches 3, using the sums gathered over indexes 0 to 3.
            for (int i = 0; i < CombaTris.maxNumPlayers; i++)
            {
                score += ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.score;
                cum_score += ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalScore;
                lines += ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.lines;
                cum_lines += ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalLines;
                if (Game.gameSettings.gameType == GameSettings.GameTypes.gameTypeCoop && i==3)
                {
                    // The co-op row sits 20 below the headers (y 195) and leaves another 20 after
                    // it, so the player rows count down from 215 instead of 175.
                    heightAdjustment += 20;
                    Game.DrawOutlinedText(spriteBatch, spriteFont, "Coop", new Vector2(100, heightAdjustment), Color.White, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);

                    Game.DrawOutlinedText(spriteBatch, spriteFont, score.ToString(), new Vector2(275, heightAdjustment), Color.Orange, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);
                    Game.DrawOutlinedText(spriteBatch, spriteFont, lines.ToString(), new Vector2(450, heightAdjustment), Color.DarkOrange, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);

                    Game.DrawOutlinedText(spriteBatch, spriteFont, cum_score.ToString(), new Vector2(600, heightAdjustment), totalScoreColor, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);
                    Game.DrawOutlinedText(spriteBatch, spriteFont, cum_lines.ToString(), new Vector2(775, heightAdjustment), totalLinesColor, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);

                    heightAdjustment += 20;
                }
            }
            for (int i = 0; i < CombaTris.maxNumPlayers; i++)
            {  
                // Each player row lies 50 below the one before; with no co-op or team rows they
                // fall at 225, 275, 325 and so on.
                heightAdjustment += 50;

                // In the team modes, grids 0 and 1 form the Left team and grids 2 and 3 the Right
                // team, and a team row is drawn just before the first player of each pair.
                if (Game.gameSettings.gameType == GameSettings.GameTypes.gameType2v2 || Game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
                {
                    if (i == 0 || i == 2)
                    {
                        // Right team: grid 2 plus grid 3; the extra 25 separates its row from the
                        // Left team's player rows above it.
                        if (i == 2)
                        {
                            score = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.score + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[3].grid.score;
                            cum_score = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalScore + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[3].totalScore;
                            lines = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.lines + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[3].grid.lines;
                            cum_lines = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalLines + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[3].totalLines;
                            heightAdjustment += 25;
                        }
                        else
                        {
                            // Left team: grid 0 plus grid 1, for both the round values and the
                            // running totals.
                            score = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.score + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[1].grid.score;
                            cum_score = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalScore + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[1].totalScore;
                            lines = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.lines + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[1].grid.lines;
                            cum_lines = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalLines + ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[1].totalLines;
                        }
                        // Here i is only ever 0 or 2, so 2 gives "Right" and 0 gives "Left".
                        Game.DrawOutlinedText(spriteBatch, spriteFont, i > 1 ? "Right" : "Left", new Vector2(100, heightAdjustment), Color.White, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);

                        Game.DrawOutlinedText(spriteBatch, spriteFont, score.ToString(), new Vector2(275, heightAdjustment), Color.Orange, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);
                        Game.DrawOutlinedText(spriteBatch, spriteFont, lines.ToString(), new Vector2(450, heightAdjustment), Color.DarkOrange, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);

                        Game.DrawOutlinedText(spriteBatch, spriteFont, cum_score.ToString(), new Vector2(600, heightAdjustment), totalScoreColor, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);
                        Game.DrawOutlinedText(spriteBatch, spriteFont, cum_lines.ToString(), new Vector2(775, heightAdjustment), totalLinesColor, 0, new Vector2(0, 0), 2.5f, SpriteEffects.None, 0, Color.Black, 1);
                        score = 0;
                        lines = 0;
                        cum_score = 0;
                        cum_lines = 0;
                        // Player rows after a team row start 70 further down; traced from 175:
                        // Left at 225, Player 1 at 295, Player 2 at 345, Right at 420, Player 3 at
                        // 490, Player 4 at 540.
                        heightAdjustment += 70;
                    }
                }
                // Every grid gets its own row in every game type, at scale 1.5, smaller than the
                // 2.5 used for team and co-op rows.
                Game.DrawOutlinedText(spriteBatch, spriteFont, "Player " + (i+1), new Vector2(100, heightAdjustment), Color.White, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0, Color.Black, 1);

                Game.DrawOutlinedText(spriteBatch, spriteFont, ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.score.ToString(), new Vector2(275, heightAdjustment), Color.Orange, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0, Color.Black, 1);
                Game.DrawOutlinedText(spriteBatch, spriteFont, ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].grid.lines.ToString(), new Vector2(450, heightAdjustment), Color.DarkOrange, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0, Color.Black, 1);

                Game.DrawOutlinedText(spriteBatch, spriteFont, ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalScore.ToString(), new Vector2(600, heightAdjustment), totalScoreColor, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0, Color.Black, 1);
                Game.DrawOutlinedText(spriteBatch, spriteFont, ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[i].totalLines.ToString(), new Vector2(775, heightAdjustment), totalLinesColor, 0, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0, Color.Black, 1);
            }
            // The A button icon is always drawn; its caption depends on whether another round
            // remains, using the same test as Update written as currentRound + 1 < numRounds.
            a_button.Render(new Rectangle(100, 650, 40, 40));
            if ((currentRound + 1) < numRounds)
            {
                Game.DrawOutlinedText(spriteBatch, spriteFont, "= Start next round. ", new Vector2(150, 660), Color.DarkGoldenrod, Color.Black, 1);
                back_Button.Render(new Rectangle(450, 650, 40, 40));
                Game.DrawOutlinedText(spriteBatch, spriteFont, "= End game. (Back to main menu) ", new Vector2(500, 660), Color.DarkGoldenrod, Color.Black, 1);
            }
            else
                Game.DrawOutlinedText(spriteBatch, spriteFont, "= Return to the main menu.", new Vector2(150, 660), Color.DarkGoldenrod, Color.Black, 1);

            spriteBatch.End();
        }
    }
}
