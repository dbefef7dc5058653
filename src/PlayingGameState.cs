/*
 * Runs one round of play for four seats. The constructor builds the four Players once. At each
 * round start, Initialize picks random music and a backdrop, resets the between-rounds counter on
 * a fresh match, clears the shared next-block queue and resets every player. Each Update either
 * pauses on Start or Escape, or advances the state's own play time, runs the optional round timer
 * with its countdown overlay, and marks every grid over when time runs out. It then updates each
 * player and moves to the between-rounds state once nobody is playing and the explosion and smoke
 * effects are done.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using BatLBlocks.Helpers;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BatLBlocks
{
    public class PlayingGameState : GameState
    {

        RelativeSpriteBatch spriteBatch;
        public SpriteHelper backgroundImage;
        /// <summary>
        /// The constructor adds seats One to Four in that order; the countdown loops index it up to
        /// CombaTris.maxNumPlayers, which must not exceed its count.
        /// </summary>
        public List<Player> playerGrids = new List<Player>();
        /// <summary>
        /// Play time in seconds when the round timer began. Zero or less means the timer has not
        /// started this round.
        /// </summary>
        private double roundStarted;
        /// <summary>
        /// Game time spent in this state, so time paused is left out.
        /// </summary>
        private TimeSpan playTime;
        /// <summary>
        /// Absolute play time for the warning cue. It is set to zero once the cue has played, so
        /// the cue plays only once.
        /// </summary>
        private double tenSecondWarningAt;
        /// <summary>
        /// Number shown next in the countdown; the warning cue resets it to the smaller of 10 and
        /// the round length, and each shown number lowers it by one.
        /// </summary>
        private int nextWarningNum = 10;
        /// <summary>
        /// Absolute play time of the next countdown number. It moves one second ahead after each
        /// number is shown.
        /// </summary>
        private double nextWarningAt;
        private CombaTris game;

        /// <summary>
        /// Players are made once here and reused across rounds; Initialize resets them rather than
        /// replacing them.
        /// </summary>
        public PlayingGameState(CombaTris parentGame) : base(parentGame) 
        {
            this.game = parentGame;
            this.spriteBatch = new RelativeSpriteBatch(this.GraphicsDevice);
            this.playerGrids.Add(new Player(this.game, PlayerIndex.One));
            this.playerGrids.Add(new Player(this.game, PlayerIndex.Two));
            this.playerGrids.Add(new Player(this.game, PlayerIndex.Three));
            this.playerGrids.Add(new Player(this.game, PlayerIndex.Four));
        }


        public void Initialize(bool justNewRound)
        {
            // Zeroing marks the timer as not started, so the first Update that meets the timer
            // condition records a new start time and new warning times.
            this.roundStarted = 0.0;
            this.PlayRandomMusic();
            this.SelectRandomBackground();
            // Only a fresh match resets the between-rounds counter to the configured number of
            // rounds; a follow-on round keeps the count.
            if (!justNewRound)
            {
                (Manager.GameStates[TetrisGameState.BetweenRounds] as BetweenRoundsState).ResetRounds(this.game.gameSettings.numRounds);
            }
            this.game.sharedNextBlocks.Clear();
            foreach (Player p in this.playerGrids)
            {
                p.Reset(justNewRound);
            }
            
            
        }
        /// <summary>
        /// Stops the current track first, then picks one of eleven names from GetRandomInt(11); the
        /// Menu track plays for any result outside 0 to 10.
        /// </summary>
        public void PlayRandomMusic()
        {
            SoundManager.StopMusic();
            switch (RandomHelper.GetRandomInt(11))
            {
                case (0):
                    SoundManager.PlayMusic("tear_it_down");
                    break;
                    case (1):
                    SoundManager.PlayMusic("Music2");
                    break;
                    case (2):
                    SoundManager.PlayMusic("Music3");
                    break;
                    case (3):
                    SoundManager.PlayMusic("Rock");
                    break;
                    case (4):
                    SoundManager.PlayMusic("CountryWestern");
                    break;
                    case (5):
                    SoundManager.PlayMusic("Latin");
                    break;
                    case (6):
                    SoundManager.PlayMusic("cuba music");
                    break;
                    case (7):
                    SoundManager.PlayMusic("CountryHipHop");
                    break;
                    case (8):
                    SoundManager.PlayMusic("HardRockDrum");
                    break;
                    case (9):
                    SoundManager.PlayMusic("Ready_for_now");
                    break;
                    case (10):
                    SoundManager.PlayMusic("The_Drifter_Passes_Bye");
                    break;
                    default :
                    SoundManager.PlayMusic("Menu");
                    break;
            }
        }

        /// <summary>
        /// Repeated loads of the same asset name come from the ContentManager's cache, so returning
        /// to a backdrop does not read it from disk again.
        /// </summary>
        public void SelectRandomBackground()
        {
            // Each result from 0 to 14 loads its texture through contentManager on every call. Any
            // other result leaves no backdrop, and Draw skips it.
            switch (RandomHelper.GetRandomInt(15))
            {
                case (0):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Bluffs"), null);
                    break;
                    case (1):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Boat"), null);
                    break;
                    case (2):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Camas"), null);
                    break;
                    case (3):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Catepiller"), null);
                    break;
                    case (4):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Cliffs"), null);
                    break;
                    case (5):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Flowers"), null);
                    break;
                    case (6):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Building"), null);
                    break;
                    case (7):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\River"), null);
                    break;
                    case (8):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Bark"), null);
                    break;
                    case (9):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\JellyFish"), null);
                    break;
                    case (10):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Sunflower"), null);
                    break;
                    case (11):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Rose"), null);
                    break;
                    case (12):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Snow"), null);
                    break;
                    case (13):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Sunset"), null);
                    break;
                    case (14):
                    backgroundImage = new SpriteHelper(contentManager.Load<Texture2D>("JBackgrounds\\Vancouver"), null);
                    break;
                default :
                    backgroundImage = null;
                    break;
            }
        }

        /// <summary>
        /// Update calls this at most once a frame, and only for timer settings 2 and 3.
        /// </summary>
        private int GetNumberOfActivePlayers(){
            int numActive = 0;
            foreach ( Player player in this.playerGrids)
            {
                if (player.isPlaying)
                {
                    numActive++;
                }
            }
            return numActive;
        }

        public override void Update(GameTime gameTime)
        {
            // On pause the frame adds nothing to play time, and the smoke plume's particles are
            // cleared before the state switch.
            if (InputHelper.IsNewButtonPressAnyController(Buttons.Start) || InputHelper.IsNewKeyPress(Keys.Escape))
            {
                this.game.smokePlume.EmptyParticleList();
                Manager.CurrentState = TetrisGameState.Paused;
            }
            else
            {
                // The round timer, the grids and their attack blocks run on play time.
                playTime += gameTime.ElapsedGameTime;
                // The new GameTime carries play time as its total and keeps the frame's real
                // elapsed time.
                gameTime = new GameTime(playTime, gameTime.ElapsedGameTime);
                if ( game.gameSettings.roundTimerUsed > 0 )//if there's a timer
                {
                    // The player count is taken fresh each frame, so with setting 2 this block
                    // stops running once no player is left, and the countdown and time limit stop
                    // with it.
                    if (game.gameSettings.roundTimerUsed == 1 ||//if it's forced
                        (game.gameSettings.roundTimerUsed == 2 && GetNumberOfActivePlayers() == 1) ||//or enabled, with 1 player left
                        (game.gameSettings.roundTimerUsed == 3 && GetNumberOfActivePlayers() <= 2)
                        )//or enabled with 2 players left
                        {
                            //start the round timer if it hasn't been already
                            if (this.roundStarted <= 0)
                            {
                                this.roundStarted = gameTime.TotalGameTime.TotalSeconds;
                                // Example: a 60 s round starting at play time 100 s puts the cue
                                // at 150 s; a 5 s round gives max(-5, 0.1), so the cue is at 100.1
                                // s. The 0.1 floor keeps the offset positive, so the check below
                                // always adds the start time.
                                tenSecondWarningAt = Math.Max(game.gameSettings.roundTimer - 10, 0.1);
                                if (tenSecondWarningAt > 0)
                                {
                                    tenSecondWarningAt = tenSecondWarningAt + roundStarted;
                                }
                                nextWarningAt = tenSecondWarningAt;
                            }

                            //once the warning time is reached, start the 10 second countdown
                            if (tenSecondWarningAt > 0) //do once, 10 seconds remaining
                            {
                                if( (gameTime.TotalGameTime.TotalSeconds) >= tenSecondWarningAt)
                                {
                                    this.nextWarningAt = this.tenSecondWarningAt;
                                    SoundManager.PlayCue("10SecondWarning");
                                    this.tenSecondWarningAt = 0;//only happens once
                                    // With a 60 s round the countdown shows 10 at 150 s and 1 at
                                    // 159 s, and the round ends at 160 s; a 5 s round shows 5 down
                                    // to 1.
                                    this.nextWarningNum = Math.Min(10, game.gameSettings.roundTimer);//start at 10, or at the round's length
                                    }
                            }                 
                            // This runs after the cue block, so on the cue frame the first number
                            // comes from the freshly reset nextWarningNum. Before the cue nothing
                            // is shown; afterwards the time advances one second per number, with
                            // at most one number per frame.
                            if (this.nextWarningAt > 0 )
                            {
                                if( (gameTime.TotalGameTime.TotalSeconds) >= this.nextWarningAt )
                                {
                                    for (int p = 0; p < CombaTris.maxNumPlayers; p++)
                                    {
                                        playerGrids[p].overlayText = nextWarningNum.ToString();
                                        playerGrids[p].overlayTextScale = 1;
                                    }
                                    this.nextWarningNum--;
                                    this.nextWarningAt++;
                                }
                            }
                            if (this.nextWarningAt > 0)
                            {
                                for (int i = 0; i < CombaTris.maxNumPlayers; i++)
                                {
                                    // Scale is 400 divided by the milliseconds left until the next
                                    // number: at 500 ms left it is 0.8, at 100 ms it is 4, so each
                                    // number grows as the next one nears.
                                    playerGrids[i].overlayTextScale = 4 * (100f/((float)nextWarningAt * 1000f - (float)gameTime.TotalGameTime.TotalMilliseconds));
                                }
                            }

                            //once the total round time has passed, end the round
                            if ((gameTime.TotalGameTime.TotalSeconds - roundStarted) >= (game.gameSettings.roundTimer))
                            {
                                //mark all player grids as game over
                                foreach (Player p in playerGrids)
                                {
                                    // Once elapsed play time reaches the round length, every grid
                                    // is flagged over on each frame this block still runs, before
                                    // the player updates below.
                                    p.grid.gameOver = true;
                                }
                            }
                        }


                }
                // Switch gamestates if all players are out of the game
                bool anyonePlaying = false;
                // isPlaying is read after each player's update, so a player who drops out this
                // frame already counts as out.
                foreach (Player p in this.playerGrids) {
                    p.Update(gameTime);
                    if (p.isPlaying) {
                        anyonePlaying = true;
                    }
                }
                // Leaving waits until explosion and smoke particles have finished, so final
                // effects play out; the smoke plume is cleared instead of waited on.
                if (!anyonePlaying && !this.game.explosion.ActiveParticles() && !this.game.smoke.ActiveParticles()) {
                    this.game.smokePlume.EmptyParticleList();
                    Manager.CurrentState = TetrisGameState.BetweenRounds;
                }
            }
        }

        private void CheckPlayerLives(){
        }


        /// <summary>
        /// The backdrop is stretched to the full relative screen size and drawn first, so every
        /// player's grid paints over it; gameTime is not used.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (backgroundImage != null)
            {
                this.backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
            }
            foreach(Player p in this.playerGrids)
            {
               p.Draw(this.spriteBatch);
            }
        }
    }
}
