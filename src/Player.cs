/*
 * Runs one player's side of a falling-block match: its grid, its controller, its running totals,
 * its med kits, its chosen victim and the timed attacks it is suffering. Reset prepares a round,
 * and the constructor calls it once. Update advances the grid on an interval that shrinks as the
 * speed rises, turns the controller's move into grid calls, and passes any block returned by a
 * grid step to HandleAttack, which applies effects to this player or to the victim. Players reach
 * each other through the playing state's playerGrids array, indexed by 0-based player index, to
 * share med kits, mirror victims, sum team scores and end rounds together, while victims are
 * stored as 1-based player numbers with 0 meaning none.
 */
using BatLBlocks.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;

namespace BatLBlocks
{
    /// <summary>
    /// One seat in the match; its grid, totals and med-kit count are read and changed by the other
    /// seats through the playing state's playerGrids array.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// The grid this player drops blocks into; HandleAttack and SwapGrids on other players also
        /// write into it.
        /// </summary>
        public TetrisGrid grid;
        /// <summary>
        /// 0-based index of the teammate in playerGrids, set by Reset so that seats 0/1 and 2/3
        /// pair up.
        /// </summary>
        public int partner2v2;
        /// <summary>
        /// The grid's rectangle grown by 10 pixels on each side, drawn as the frame behind the
        /// grid.
        /// </summary>
        private Rectangle backgroundBoxRect;
        private SpriteHelper backgroundBox;

        private SpriteHelper xboxControllerButtonX;
        private SpriteHelper xboxControllerButtonY;
        private Texture2D backgroundTexture;

        public PlayerIndex playerIndex;
        /// <summary>
        /// False for an empty seat or once the grid is over; Update returns early while it is
        /// false.
        /// </summary>
        public bool isPlaying = false;

        /// <summary>
        /// Text drawn over the middle of the grid while the game is running; Draw skips it when the
        /// text is empty.
        /// </summary>
        public string overlayText = "";
        public float overlayTextScale = 4;

        private SpriteFont spriteFont;

        /// <summary>
        /// 1-based number of the player who receives this player's attacks, or 0 for none.
        /// </summary>
        public int victimNumber;
        /// <summary>
        /// Score and line totals summed over rounds; Update adds the grid's figures at game over,
        /// and only Reset(false) zeroes them.
        /// </summary>
        public int totalScore;
        public int totalLines;

        GameStateManager Manager;
        CombaTris game;

        /// <summary>
        /// Source of moves and rumble. A seat with player type 0 keeps whatever controller it had
        /// before, which Update does not use because isPlaying is false.
        /// </summary>
        PlayerController playerController;

        //holds the blocktype for the test block
        int testBlock = 0;


        /// <summary>
        /// This player's own med kits; in the team modes GetAvailableMedKits and RemoveMedKit also
        /// draw on the partner's count.
        /// </summary>
        public int numMedKits = 1;

        /// <summary>
        /// Fall speed level; a step happens every 2500 / (gameSpeed + 1) ms. SlowDown and healing
        /// lower it by 3 with a floor of 0, and SpeedUp raises a victim's speed by 3.
        /// </summary>
        public int gameSpeed = 1;
        /// <summary>
        /// Milliseconds of active, playing time in this round, summed from each Update's elapsed
        /// time.
        /// </summary>
        int elapsedGameMs = 0;
        /// <summary>
        /// Value of elapsedGameMs at the last automatic speed-up, so the next one comes
        /// msBetweenSpeedUps later.
        /// </summary>
        int lastSpeedIncrease = 0;


        /// <summary>
        /// Timed effects currently on this player. AddActiveAttack adds one only if List.Contains
        /// finds no equal entry, and HealActiveAttacks undoes and clears them.
        /// </summary>
        public List<ActiveAttack> activeAttacks = new List<ActiveAttack>();

        /// <summary>
        /// Loads fonts and sprites, then builds the grid before calling Reset, because Reset reads
        /// grid.nextBlock and restarts the grid.
        /// </summary>
        public Player(CombaTris ownerGame, PlayerIndex playerNumber)
        {
            game = ownerGame;
            Manager = game.stateManager;

            playerIndex = playerNumber;
            victimNumber = SetDefaultVictim();

            // The background texture and button sprites come from the ContentManager registered as
            // a game service, while the font comes from game.Content.
            ContentManager OwnerContent = game.Services.GetService(typeof(ContentManager)) as ContentManager;

            spriteFont = game.Content.Load<SpriteFont>("Courier New");
            backgroundTexture = OwnerContent.Load<Texture2D>("BackgroundBigBox");

            backgroundBox = new SpriteHelper(OwnerContent.Load<Texture2D>("BackgroundBigBox"));
            xboxControllerButtonX = new SpriteHelper(OwnerContent.Load<Texture2D>(@"Button Images\xboxControllerButtonX"));
            xboxControllerButtonY = new SpriteHelper(OwnerContent.Load<Texture2D>(@"Button Images\xboxControllerButtonY"));

            grid = new TetrisGrid(game, this);
            // Copies the grid's rectangle and then inflates the copy, e.g. a grid at (100, 50,
            // 200, 400) gives a frame at (90, 40, 220, 420).
            backgroundBoxRect = grid.gridRect;
            backgroundBoxRect.Inflate(10, 10);

            Reset(false);
        }

        /// <summary>
        /// Starts a round. With justNewRound false it also clears the totals and refills med kits.
        /// It then picks the controller from the seat's player type and restarts the grid.
        /// </summary>
        public void Reset(bool justNewRound)
        {
            testBlock = 0;
            // A full reset zeroes the totals and sets med kits to the starting count; a new round
            // keeps the totals.
            if (!justNewRound)
            {
                totalLines = 0;
                totalScore = 0;
                numMedKits = game.gameSettings.startingMedKits;
            }

            // Med kits are refilled every round unless the settings keep them, so a new round with
            // keepMedKitsBetweenRounds set carries the remaining count over.
            if (!game.gameSettings.keepMedKitsBetweenRounds)
            {
                numMedKits = game.gameSettings.startingMedKits;
            }

            // Clears the attack list without undoing its effects; the block texture is set back to
            // "Block" further down. A reversed controller is handled by creating a new controller
            // in the switch below.
            activeAttacks.Clear();
            isPlaying = true;
            // Speed starts at 0, a 2500 ms fall interval, and the round's clock and speed-ups
            // start from zero.
            gameSpeed = 0;
            elapsedGameMs = 0;
            lastSpeedIncrease = 0;
            overlayText = "";
            grid.nextBlock.currentSharedBlockCount = 0;


            // Picked again each round because it depends on which seats are occupied in the
            // current settings.
            victimNumber = SetDefaultVictim();

            // Odd index pairs with the one before it and even with the one after: 0↔1 and 2↔3.
            if ((int)playerIndex % 2 == 1)
                partner2v2 = (int)playerIndex - 1;
            else
                partner2v2 = (int)playerIndex + 1;


            // Player type 0 means an empty seat, 5 to 7 mean computer players, and any other value
            // is a human on pad number type − 1; for example type 2 uses pad 1.
            int playerType = game.gameSettings.playerType[(int)playerIndex];
            int padNum = game.gameSettings.playerType[(int)playerIndex]-1;

            // In the two-grids mode the odd seat shares a grid with its partner, so it takes the
            // partner's type and pad, and the default case below marks its human controller as
            // dual.
            if(game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids && (int)playerIndex % 2 == 1)
            {
                playerType = game.gameSettings.playerType[partner2v2];
                padNum = game.gameSettings.playerType[partner2v2] - 1;
            }


            switch (playerType)
            {
                // An empty seat is not playing, so Update returns before it uses the controller.
                case 0:
                    isPlaying = false;
                    break;
                case 5:
                    playerController = new SimpleComputerController(game, this, grid);
                    break;

                case 6:
                    playerController = new EltatorComputerController(game, this, grid);
                    (playerController as EltatorComputerController).simpleAI = true;
                    break;

                case 7:
                    playerController = new EltatorComputerController(game, this, grid);
                    (playerController as EltatorComputerController).simpleAI = false;
                    break;
                // Types 1 to 4 and any other value not listed get a human controller on padNum.
                default:
                    playerController = new HumanController(game, this, grid, padNum);
                    if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids && (int)playerIndex % 2 == 1)
                    {
                        (playerController as HumanController).dualController = true;
                    }
                    break;
            }
            grid.SetBlockTexture("Block");

            // Restarts the grid only after the controller and texture are set up for the round.
            grid.Restart();
        }

        /// <summary>
        /// Runs rumble, then, while the game window is active and this player is playing, the timed
        /// grid step, random attack pickups, speed-ups, the controller's move, partner checks and
        /// the game-over effects.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Rumble is updated before the early returns so that it keeps running when the window
            // is inactive or this player is out.
            if (playerController != null)
                playerController.UpdateRumble(gameTime);

            if (!game.IsActive)
                return;

            if (!isPlaying)
                return;

            // Remembers the time before this frame so that crossing an interval boundary can be
            // detected below.
            int preElapsed = elapsedGameMs;
            elapsedGameMs += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            grid.Update(gameTime);

            // Integer division: speed 0 gives 2500 ms, speed 1 gives 1250 ms and speed 4 gives 500
            // ms.
            int msBetweenUpdates = 2500 / (gameSpeed + 1);
            // A grid step runs when this frame crosses a multiple of the interval, e.g. 2490 →
            // 2506 ms at 2500 ms goes from bucket 0 to 1. It also runs when moving down was
            // blocked, and on the first frame of a round, when preElapsed is 0.
            if (elapsedGameMs / msBetweenUpdates != preElapsed / msBetweenUpdates
                || grid.movingDownWasBlocked || preElapsed == 0)
            {
                // UpdateGrid returns a block type that HandleAttack turns into effects; attacks
                // then time out in the same step.
                HandleAttack(grid.UpdateGrid(gameTime), gameTime);
                grid.TimeOutAttack(gameTime);


                // When attacks are on, each grid step has a 1-in-30 chance of placing a random
                // attack block in the grid.
                if (game.gameSettings.useAttacks && RandomHelper.GetRandomInt(30) == 0)
                {
                    TetrisGrid.BlockTypes block;
                    // Picks one of the attack block types, one for each icon in grid.attackBlocks,
                    // offset by LastAdvancedBlock into the attack range of BlockTypes; the same
                    // offset indexes grid.attackBlocks when drawing.
                    block = (TetrisGrid.BlockTypes)RandomHelper.GetRandomInt(grid.attackBlocks.Length);
                    block = block + (int)TetrisGrid.BlockTypes.LastAdvancedBlock;
                    grid.AddAttackBlock(gameTime, block);
                }

                // A separate 1-in-40 chance per grid step places a med-kit block.
                if (game.gameSettings.useAttacks && RandomHelper.GetRandomInt(40) == 0)
                {
                    grid.AddAttackBlock(gameTime, TetrisGrid.BlockTypes.MedKit);
                }

                            }

            // A setting of 0 turns speed-ups off. Otherwise each time the elapsed time passes the
            // last speed-up by more than msBetweenSpeedUps, the speed rises by one and the base
            // moves to now, so at most one step happens per frame.
            if (game.gameSettings.msBetweenSpeedUps > 0
                && elapsedGameMs > lastSpeedIncrease + game.gameSettings.msBetweenSpeedUps)
            {
                gameSpeed++;
                lastSpeedIncrease = elapsedGameMs;
            }

            // The controller gives at most one move per frame, and the chain below maps it to grid
            // calls.
            TetrisGrid.MoveTypes move = playerController.Update(gameTime);

            if (move == TetrisGrid.MoveTypes.Drop)
            {
                grid.DropBlock(true);
            }
            else if (move == TetrisGrid.MoveTypes.Left)
            {
                grid.MoveBlock(TetrisGrid.MoveTypes.Left);
            }
            else if (move == TetrisGrid.MoveTypes.Right)
            {
                grid.MoveBlock(TetrisGrid.MoveTypes.Right);
            }
            else if (move == TetrisGrid.MoveTypes.Down)
            {
                grid.MoveBlock(TetrisGrid.MoveTypes.Down);
            }
            else if (move == TetrisGrid.MoveTypes.ChangeVictim)
            {
                NextVictim();
            }
            else if (move == TetrisGrid.MoveTypes.Rotate)
            {
                // List.Contains uses ActiveAttack's equality, so this asks whether an entry equal
                // to a fresh MinusForRotate attack exists. If so, each rotation costs one point,
                // with a floor of 0.
                if (activeAttacks.Contains(new ActiveAttack(TetrisGrid.BlockTypes.MinusForRotate)))
                {
                    grid.score = MathHelper.Max(grid.score - 1, 0);
                }
                grid.RotateBlock();
            }
            else if (move == TetrisGrid.MoveTypes.Heal)
            {
                // Uses a kit only if this player or, in the team modes, the partner has one. In
                // the two-grids mode the partner is healed as well, since both play on one grid.
                if (GetAvailableMedKits() > 0)
                {

                    RemoveMedKit();
                    HealActiveAttacks();
                    if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
                    {
                        (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].HealActiveAttacks();
                    }
                }
            }
            else if (move == TetrisGrid.MoveTypes.Test)
            {
                // Each Test move alternates the filled line added. testBlock becomes 1 (odd)
                // first, giving MultiBlocksVirus, and then 2 (even), giving Ladder.
                grid.ClearAttackBlock();
                testBlock++;
                if (testBlock % 2 == 0)
                    grid.AddFilledLineWithAttack(TetrisGrid.BlockTypes.Ladder, gameTime);
                else
                    grid.AddFilledLineWithAttack(TetrisGrid.BlockTypes.MultiBlocksVirus, gameTime);
            }
            // With this option set, a team mode ends this grid once the partner stops playing.
            if (game.gameSettings.endGameWhen2v2PartnerDies
                && (game.gameSettings.gameType == GameSettings.GameTypes.gameType2v2
                    || game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids))
            {
                // The two-grids partner is checked whatever its type. In 2v2 an empty partner seat
                // (type 0) is skipped, because it is never playing and would otherwise end the
                // grid at once.
                if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
                {
                    if (!(Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].isPlaying)
                    {
                        grid.gameOver = true;
                    }
                }
                else if (game.gameSettings.playerType[partner2v2] != 0)
                {
                    if (!(Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].isPlaying)
                    {
                        grid.gameOver = true;
                    }
                }
            }
            // Runs once per loss, because isPlaying becomes false at the end of this Update and
            // later Updates return early.
            if (isPlaying && grid.gameOver)
            {
                playerController.Rumble(2000, 1, 1);

                SoundManager.PlayCue("glass_break3");

                Vector2 smokeOrExplode = Vector2.Zero;

                // Three bursts fall in the top, middle and bottom thirds of the grid. For a grid
                // at Y = 50 with height 400, the thirds are 50–183, 183–316 and 316–447, using
                // integer division.
                smokeOrExplode.X = CombaTris.RandomBetween(grid.gridRect.X+2, grid.gridRect.X + (grid.gridRect.Width-2));
                smokeOrExplode.Y = CombaTris.RandomBetween(grid.gridRect.Y, grid.gridRect.Y + grid.gridRect.Height/3);
                Console.WriteLine("Player: " + playerIndex + " Grid: " + grid.gridRect);
                Console.WriteLine(smokeOrExplode.X + ", " + smokeOrExplode.Y);
                game.explosion.AddParticles(smokeOrExplode);
                game.smoke.AddParticles(smokeOrExplode);

                smokeOrExplode.X = CombaTris.RandomBetween(grid.gridRect.X + 2, grid.gridRect.X + (grid.gridRect.Width - 2));
                smokeOrExplode.Y = CombaTris.RandomBetween(grid.gridRect.Y + grid.gridRect.Height / 3, grid.gridRect.Y + grid.gridRect.Height / 3 * 2);
                game.explosion.AddParticles(smokeOrExplode);
                game.smoke.AddParticles(smokeOrExplode);

                Console.WriteLine(smokeOrExplode.X + ", " + smokeOrExplode.Y);

                smokeOrExplode.X = CombaTris.RandomBetween(grid.gridRect.X + 2, grid.gridRect.X + (grid.gridRect.Width - 2));
                smokeOrExplode.Y = CombaTris.RandomBetween(grid.gridRect.Y + grid.gridRect.Height / 3 * 2, grid.gridRect.Y + grid.gridRect.Height / 3 * 3 - 2);

                game.explosion.AddParticles(smokeOrExplode);
                game.smoke.AddParticles(smokeOrExplode);
                Console.WriteLine(smokeOrExplode.X + ", " + smokeOrExplode.Y);



                // The round's score and lines are added to the totals only on game over.
                totalScore += grid.score;
                totalLines += grid.lines;

                // In co-op with this option, every grid is marked over. Each player still playing
                // then runs its own game-over block on its next Update.
                if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeCoop && game.gameSettings.endGameWhenAnyoneInCoopDies)
                {
                    for (int i = 0; i < CombaTris.maxNumPlayers; i++)
                        (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[i].grid.gameOver = true;
                }
                
            }
            // A grid whose gameOver was set by a partner check, a co-op loss or the grid itself
            // stops this player from the next frame on.
            isPlaying = !grid.gameOver;
        }

        /// <summary>
        /// In the team modes, kits are pooled: this player's count plus the partner's. In the other
        /// modes only the player's own count is returned.
        /// </summary>
        public int GetAvailableMedKits()
        {
            if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids
                || game.gameSettings.gameType == GameSettings.GameTypes.gameType2v2)
            {
                return (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].numMedKits + numMedKits;
            }
            return numMedKits;
        }
        /// <summary>
        /// Spends this player's own kit first. In the team modes it then falls back to the
        /// partner's kit, and it only logs when none is left.
        /// </summary>
        private void RemoveMedKit()
        {
            if (numMedKits > 0)
            {
                numMedKits--;
            }
            else if ((game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids
                || game.gameSettings.gameType == GameSettings.GameTypes.gameType2v2))
            {
                if ((Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].numMedKits > 0)
                {
                    (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].numMedKits--;
                }
                else
                {
                    Console.WriteLine("Invalid remove");
                }
            }
            else
            {
                Console.WriteLine("Invalid remove");
            }
        }

        /// <summary>
        /// Returns a 1-based victim number or 0. Free-for-all, and co-op when a "none" victim is
        /// not allowed, target the next occupied seat. The team modes target the same seat on the
        /// other team, and co-op with "none" allowed gives 0.
        /// </summary>
        private int SetDefaultVictim()
        {
            int defaultVictim = 0;
            switch (game.gameSettings.gameType)
            {
                case GameSettings.GameTypes.gameTypeFreeForAll:
                case GameSettings.GameTypes.gameTypeCoop:
                    if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeFreeForAll
                        || !game.gameSettings.AllowNoneVictim)
                    {
                        // Starts at the seat after this one in 1-based numbering. Player Two
                        // (index 1) starts at 3, tries 4, then wraps to 1, stopping at the first
                        // seat whose type is not 0.
                        defaultVictim = (int)playerIndex + 2;
                        for (int i = 0; i < CombaTris.maxNumPlayers; i++)
                        {
                            // Wraps past seat 4 back to seat 1.
                            if (defaultVictim >= 5)
                                defaultVictim = 1;
                            if (game.gameSettings.playerType[defaultVictim - 1] != 0)
                                break;
                            defaultVictim++;
                        }
                        // If the search comes back to this player's own seat, no other seat is
                        // occupied and the victim becomes none.
                        if (defaultVictim - 1 == (int)playerIndex)
                            defaultVictim = 0;
                    }
                    break;
                // Seats One and Two face Three and Four, with each seat matched to the seat in the
                // same position on the other team.
                case GameSettings.GameTypes.gameType2v2:
                case GameSettings.GameTypes.gameTypeTwoGrids:
                    switch (playerIndex)
                    {
                        case PlayerIndex.One:
                            defaultVictim = 3;
                            break;
                        case PlayerIndex.Two:
                            defaultVictim = 4;
                            break;
                        case PlayerIndex.Three:
                            defaultVictim = 1;
                            break;
                        case PlayerIndex.Four:
                            defaultVictim = 2;
                            break;

                    }
                    break;
            }

            return defaultVictim;
        }
        /// <summary>
        /// Advances the victim to the next number, skipping this player. Team modes keep it on the
        /// other team, and in the two-grids mode the result is copied to the partner, so both
        /// players on one grid share a victim.
        /// </summary>
        private void NextVictim()
        {
            // Cycles 1..4, then 0, skipping this player's own number; e.g. player Two at victim 1
            // moves to 3.
            victimNumber++;
            if (victimNumber == (int)playerIndex + 1)
                victimNumber++;
            if (victimNumber > 4)
                victimNumber = 0;


            // When "none" is not allowed, 0 becomes player 1.
            if (!game.gameSettings.AllowNoneVictim && victimNumber == 0)
                victimNumber = 1;
            switch (game.gameSettings.gameType)
            {

                // Seats One and Two jump from 1 or 2 up to 3. Seats Three and Four turn anything
                // above 2 into 0, so the cycle wraps back to the first team.
                case GameSettings.GameTypes.gameType2v2:
                case GameSettings.GameTypes.gameTypeTwoGrids:
                    if (playerIndex == PlayerIndex.One || playerIndex == PlayerIndex.Two)
                    {
                        if (victimNumber > 0 && victimNumber < 3)
                        {
                            victimNumber = 3;
                        }
                    }
                    if (playerIndex == PlayerIndex.Three || playerIndex == PlayerIndex.Four)
                    {
                        if (victimNumber > 2)
                        {
                            victimNumber = 0;
                        }
                    }
                    break;
            }



            // Checked again after the team rules, since these may have produced 0 or this player's
            // own number. E.g. player Three at victim 2 → 3 (self) → 4 → 0 by the team rule → 1
            // when "none" is not allowed.
            if (!game.gameSettings.AllowNoneVictim && victimNumber == 0)
                victimNumber = 1;
            if (victimNumber == (int)playerIndex + 1)
                victimNumber++;

            if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
            {
                (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[partner2v2].victimNumber = victimNumber;
            }
        }
        
        /// <summary>
        /// Records a timed effect from an attacker with the configured duration and applies its
        /// immediate effect. An attack equal to one already in the list is ignored, so repeats
        /// neither stack nor restart the timer.
        /// </summary>
        public void AddActiveAttack(PlayerIndex attacker, TetrisGrid.BlockTypes attackBlock, GameTime gameTime)
        {
            ActiveAttack newAttack = new ActiveAttack(attackBlock);
            newAttack.attacker = attacker;
            newAttack.attackStart = gameTime;
            newAttack.attackDuration = game.gameSettings.activeAttacksLastMS;

            if (!activeAttacks.Contains(newAttack))
            {
                activeAttacks.Add(newAttack);
                // Reversed keys and texture changes take effect here. MinusForRotate is checked in
                // Update's Rotate branch.
                switch (attackBlock)
                {
                    case TetrisGrid.BlockTypes.ReverseKeysVirus:
                        playerController.ReverseKeys();
                        break;
                    case TetrisGrid.BlockTypes.MultiBlocksVirus:
                        grid.SetBlockTexture("MultiBlocks");
                        break;
                    case TetrisGrid.BlockTypes.CircleVirus:
                        grid.SetBlockTexture("Circle");
                        break;
                    case TetrisGrid.BlockTypes.NoNextBlockVirus:
                        //No immediate affect, just entry.
                        break;
                    case TetrisGrid.BlockTypes.MinusForRotate:
                        //No immediate affect, just entry.
                        break;

                }


            }
        }
        
        /// <summary>
        /// With active attacks, heals by undoing each one and clearing the list. With none, it
        /// lowers speed by 3 (floor 0) and clears healClearsNumLines bottom rows.
        /// </summary>
        private void HealActiveAttacks()
        {
            if (activeAttacks.Count > 0)
            {
                // Calls ReverseKeys again, the same call AddActiveAttack made, and puts the block
                // texture back to "Block".
                foreach (ActiveAttack aa in activeAttacks)
                {
                    switch (aa.attackType)
                    {
                        case TetrisGrid.BlockTypes.ReverseKeysVirus:
                            playerController.ReverseKeys();
                            break;
                        case TetrisGrid.BlockTypes.MultiBlocksVirus:
                            grid.SetBlockTexture("Block");
                            break;
                        case TetrisGrid.BlockTypes.CircleVirus:
                            grid.SetBlockTexture("Block");
                            break;
                        default:
                            //Heal doesn't do anything to others for now.
                            break;
                    }
                }
                activeAttacks.Clear();
            }
            else
            {
                // E.g. speed 2 drops to 0, not −1.
                gameSpeed = MathHelper.Max(gameSpeed - 3, 0);

                grid.ClearBottomRows(game.gameSettings.healClearsNumLines);
            }
        }
        
        /// <summary>
        /// Applies the block returned by a grid step. Timed attack types go to the victim's active
        /// list, ClearVirus, MedKit and SlowDown act on this player, and the instant attacks change
        /// the victim's grid or speed.
        /// </summary>
        private void HandleAttack(TetrisGrid.BlockTypes attackBlock, GameTime gameTime)
        {
            Player Victim = null;
            // Converts the 1-based victim number to a playerGrids index; 0 means none and gives no
            // victim.
            if (victimNumber > 0 && victimNumber <= 5)
                Victim = (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[victimNumber - 1];
            if (Victim != null)
            {
                // Timed attacks are the enum values strictly between LastAdvancedBlock and
                // ClearVirus, so this test depends on the order of the BlockTypes members.
                if (Victim.isPlaying && attackBlock > TetrisGrid.BlockTypes.LastAdvancedBlock
                    && attackBlock < TetrisGrid.BlockTypes.ClearVirus)
                {
                    Victim.AddActiveAttack(playerIndex, attackBlock, gameTime);
                }
            }

            // These three act on the attacker itself, whether or not there is a victim.
            switch (attackBlock)
            {
                case TetrisGrid.BlockTypes.ClearVirus:
                    SoundManager.PlayCue("Erasor");
                    grid.ClearGrid();
                    break;
                case TetrisGrid.BlockTypes.MedKit:
                    numMedKits++;
                    break;
                case TetrisGrid.BlockTypes.SlowDown:
                    SoundManager.PlayCue("power_down_7");
                    gameSpeed = MathHelper.Max(gameSpeed - 3, 0);
                    break;
            }

            // Instant attacks apply only to a victim who is still playing.
            if (Victim != null)
            {
                if (Victim.isPlaying)
                {
                    switch (attackBlock)
                    {
                        case TetrisGrid.BlockTypes.FlipGrid:
                            SoundManager.PlayCue("bwoop");
                            Victim.grid.FlipGrid();
                            break;
                        case TetrisGrid.BlockTypes.FillHalf:
                            SoundManager.PlayCue("laser");
                            Victim.grid.RandomFillHalfGrid();
                            break;
                        case TetrisGrid.BlockTypes.Ladder:
                            SoundManager.PlayCue("rise_up_2");
                            Victim.grid.LadderFillHalfGrid();
                            break;
                        case TetrisGrid.BlockTypes.DiagonalLine:
                            SoundManager.PlayCue("Ska Riff");
                            Victim.grid.DiagonalLineGrid();
                            break;
                        case TetrisGrid.BlockTypes.CheckerBoard:
                            SoundManager.PlayCue("power_down_3");
                            Victim.grid.CheckerBoard();
                            break;
                        case TetrisGrid.BlockTypes.SpeedUp:
                            SoundManager.PlayCue("Fart");
                            // SpeedUp has no cap here; the victim's next interval is 2500 / (speed
                            // + 1).
                            Victim.gameSpeed += 3;
                            break;
                        case TetrisGrid.BlockTypes.SwitchGrids:
                            SoundManager.PlayCue("explode");
                            // SwitchGrids swaps settled cells between this grid and the victim's
                            // grid.
                            SwapGrids(Victim);
                            break;
                        case TetrisGrid.BlockTypes.AddRowToTop:
                            SoundManager.PlayCue("minimise_22");
                            Victim.grid.AddLinesAlongTop(2);
                            break;

                    }
                }
            }
            
            
        }
        /// <summary>
        /// Copies this grid's settled cells, with the falling block's cells set to Empty, into a
        /// buffer. It then fills this grid from the other grid's settled cells and writes the
        /// buffer back. Each falling block stays in place on its own grid instead of being copied
        /// across, and a settled cell that would land on it is dropped.
        /// </summary>
        private void SwapGrids(Player switchWith)
        {
            // Holds this grid's cells, because the next pass overwrites them before the victim's
            // grid can receive them.
            TetrisGrid.BlockTypes[,] swapGrid = new TetrisGrid.BlockTypes[game.gameSettings.gridWidth, game.gameSettings.gridHeight];

            for (int w = 0; w < game.gameSettings.gridWidth; w++)
            {
                for (int h = 0; h < game.gameSettings.gridHeight; h++)
                {
                    if (grid.floatingGrid[w, h])
                        swapGrid[w, h] = TetrisGrid.BlockTypes.Empty;
                    else
                        swapGrid[w, h] = grid.grid[w, h];
                }
            }
            // Cells under this grid's falling block are left alone; everywhere else this grid
            // takes the victim's settled cell, or Empty where the victim's falling block is.
            for (int w = 0; w < game.gameSettings.gridWidth; w++)
            {
                for (int h = 0; h < game.gameSettings.gridHeight; h++)
                {
                    if (grid.floatingGrid[w, h])
                        continue;
                    if (switchWith.grid.floatingGrid[w, h])
                        grid.grid[w, h] = TetrisGrid.BlockTypes.Empty;
                    else
                        grid.grid[w, h] = switchWith.grid.grid[w, h];
                }
            }
            // Writes the buffered cells into the victim's grid except under the victim's own
            // falling block.
            for (int w = 0; w < game.gameSettings.gridWidth; w++)
            {
                for (int h = 0; h < game.gameSettings.gridHeight; h++)
                {
                    if (!switchWith.grid.floatingGrid[w, h])
                        switchWith.grid.grid[w, h] = swapGrid[w, h];
                }
            }
        }
        
        /// <summary>
        /// Adds two smoke-plume bursts centered horizontally on the grid. Their Y is the grid's
        /// height plus random offsets, which does not depend on gridRect.Y.
        /// </summary>
        public void UpdateSmokePlume()
        {
            {
                Vector2 smokeOrExplode = Vector2.Zero;
                smokeOrExplode.X = grid.gridRect.X + grid.gridRect.Width / 2;
                smokeOrExplode.Y = (grid.gridRect.Height + RandomHelper.GetRandomInt(30) + 40);

                game.smokePlume.AddParticles(smokeOrExplode);
                smokeOrExplode.Y = grid.gridRect.Height + RandomHelper.GetRandomInt(40) + 50;
                game.smokePlume.AddParticles(smokeOrExplode);
            }
        }
        
        /// <summary>
        /// Draws the header for the game mode, the active-attack icons, the frame and the victim
        /// box in one sprite batch, then the grid, and then any overlay text.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Deferred sort mode draws sprites in the order they are submitted once End is called.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeCoop)
            {
                DrawTopForCoop(spriteBatch);
            }
            else if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeFreeForAll)
            {
                DrawTopForFFA(spriteBatch);
            }
            else
            {
                DrawTopFor2v2(spriteBatch);
            }
            int i = 0;
            foreach (ActiveAttack aa in activeAttacks)
            {
                // Undoes the LastAdvancedBlock offset to index the attack icons. Icons sit in a row
                // of 40-pixel cells under the grid.
                int ai = (int)aa.attackType - (int)TetrisGrid.BlockTypes.LastAdvancedBlock;
                grid.attackBlocks[ai].Render(new Rectangle(grid.gridRect.X + 40*i, grid.gridRect.Bottom + 5, 40, 40), Color.White);
                i++;
            }
            // The frame uses backgroundBoxRect, set up in the constructor from the grid's
            // rectangle.
            backgroundBox.Render(backgroundBoxRect);

            // The victim box lies 45 pixels below the grid, just under the row of attack icons,
            // and matches the frame's width.
            Rectangle victimBox = new Rectangle(grid.gridRect.X - 10, grid.gridRect.Bottom + 45,
                grid.gridRect.Width + 20, 30);

            backgroundBox.Render(victimBox);
            string victimText;
            if (victimNumber == 0)
                victimText = "none";
            else
                victimText = "Player " + victimNumber;

            // The xboxControllerButtonY sprite is drawn next to the victim text, which starts 30
            // pixels to its right.
            xboxControllerButtonY.Render(new Rectangle(grid.gridRect.X,
                grid.gridRect.Bottom + 50, 20, 20));
            spriteBatch.DrawString(spriteFont, "Victim: " + victimText,
                new Vector2(grid.gridRect.X + 30, grid.gridRect.Bottom + 50), Color.AliceBlue);



            // The batch ends before grid.Draw, so the grid is drawn outside this batch.
            spriteBatch.End();
            if (!grid.gameOver)
            {
                grid.Draw(spriteBatch);
                // The overlay is drawn only while the game is running, in its own batch after the
                // grid, so it lies on top.
                if (overlayText.Length>0)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    // The origin is (0, 0), so the text's top-left corner, not its center, sits at
                    // the grid's center before scaling.
                    spriteBatch.DrawString(spriteFont, overlayText,
                        new Vector2(grid.gridRect.X + grid.gridRect.Width / 2,
                            grid.gridRect.Y + grid.gridRect.Height / 2), 
                            Color.Plum, 0, new Vector2(0, 0), overlayTextScale, SpriteEffects.None, 0);
                    spriteBatch.End();
                }
            }
            
        }

        /// <summary>
        /// Draws this player's score, lines and med-kit row in a box as wide as the frame, starting
        /// at the next-block area.
        /// </summary>
        private void DrawTopForFFA(SpriteBatch spriteBatch)
        {
            Rectangle scoreRect = new Rectangle(grid.nextBlock.nextBlockRect.X - 10, grid.nextBlock.nextBlockRect.Y,
                            grid.gridRect.Width + 20, grid.nextBlock.nextBlockRect.Height);
            backgroundBox.Render(scoreRect);
            // An empty seat gets only the empty box.
            if (game.gameSettings.playerType[(int)playerIndex] != 0)
            {
                spriteBatch.DrawString(spriteFont, "Score:" + grid.score,
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);

                spriteBatch.DrawString(spriteFont, "Lines:" + grid.lines,
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 25), Color.AliceBlue);

                xboxControllerButtonX.Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 85,
                        grid.nextBlock.nextBlockRect.Top + 50, 20, 20));
                // Counts pooled kits in the team modes. One icon is drawn per kit, 25 pixels
                // apart; from the fifth kit onward, a single "+" is drawn and the loop stops.
                int medKitsToDraw = grid.player.GetAvailableMedKits();
                for (int i = 0; i < medKitsToDraw; i++)
                {
                    if (i > 3)
                    {
                        spriteBatch.DrawString(spriteFont, "+", new Vector2(grid.nextBlock.nextBlockRect.X + 110 + ((i - 1) * 25), grid.nextBlock.nextBlockRect.Top + 45), Color.AliceBlue);
                        break;
                    }
                    grid.attackBlocks[12].Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 105 + (i * 25),
                        grid.nextBlock.nextBlockRect.Top + 50, 20, 20));
                }
            }
        }
        /// <summary>
        /// The four co-op seats split one shared header: One draws the long box and title, Two the
        /// med kits, Three the summed score and Four the summed lines.
        /// </summary>
        private void DrawTopForCoop(SpriteBatch spriteBatch)
        {
            if (playerIndex == PlayerIndex.One)
            {
                // The box width comes from player Four's next-block X plus this next-block width
                // plus 60, so it reaches across to the last seat's area.
                Rectangle scoreRect = new Rectangle(0, 0, 0, 0);
                scoreRect.X = grid.nextBlock.nextBlockRect.X - 20;
                scoreRect.Y = grid.nextBlock.nextBlockRect.Y;
                scoreRect.Width = (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[3].grid.nextBlock.nextBlockRect.X
                    + grid.nextBlock.nextBlockRect.Width + 60;
                scoreRect.Height = grid.nextBlock.nextBlockRect.Height;
                backgroundBox.Render(scoreRect);

                spriteBatch.DrawString(spriteFont, "Combine Co-op",
                    new Vector2(grid.nextBlock.nextBlockRect.X + 85, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);

            }
            else if (playerIndex == PlayerIndex.Two)
            {
                xboxControllerButtonX.Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 85,
                        grid.nextBlock.nextBlockRect.Top + 5, 20, 20));
                // In co-op GetAvailableMedKits returns only this player's kits.
                int medKitsToDraw = grid.player.GetAvailableMedKits();
                for (int i = 0; i < medKitsToDraw; i++)
                {
                    if (i > 3)
                    {
                        spriteBatch.DrawString(spriteFont, "+", new Vector2(grid.nextBlock.nextBlockRect.X + 110 + ((i - 1) * 25), grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);
                        break;
                    }
                    grid.attackBlocks[12].Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 105 + (i * 25),
                        grid.nextBlock.nextBlockRect.Top + 10, 20, 20));
                }
            }
            else if (playerIndex == PlayerIndex.Three)
            {
                // Team score is the sum of all four grids' round scores, including empty seats.
                int score = (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[0].grid.score
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[1].grid.score
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[2].grid.score
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[3].grid.score;

                spriteBatch.DrawString(spriteFont, "Score:" + score,
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);
            }
            else if (playerIndex == PlayerIndex.Four)
            {
                // Team lines are summed the same way over all four grids.
                int lines = (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[0].grid.lines
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[1].grid.lines
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[2].grid.lines
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[3].grid.lines;

                spriteBatch.DrawString(spriteFont, "Lines:" + lines,
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);
            }
        }

        /// <summary>
        /// The first seat of each team draws a box spanning both grids with the team's summed score
        /// and lines, and the second seat draws the pooled med kits.
        /// </summary>
        private void DrawTopFor2v2(SpriteBatch spriteBatch)
        {

            // Width covers two frames plus a 20-pixel gap; e.g. a 200-pixel grid gives (220 × 2) +
            // 20 = 460.
            if (playerIndex == PlayerIndex.One || playerIndex == PlayerIndex.Three)
            {
                Rectangle scoreRect = new Rectangle(grid.nextBlock.nextBlockRect.X - 10, grid.nextBlock.nextBlockRect.Y,
                                (grid.gridRect.Width + 20) * 2 + 20, grid.nextBlock.nextBlockRect.Height);
                backgroundBox.Render(scoreRect);

                if (playerIndex == PlayerIndex.One)
                {
                    spriteBatch.DrawString(spriteFont, "Left",
                        new Vector2(grid.nextBlock.nextBlockRect.X + 85, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);
                }
                else
                {
                    spriteBatch.DrawString(spriteFont, "Right",
                        new Vector2(grid.nextBlock.nextBlockRect.X + 85, grid.nextBlock.nextBlockRect.Top + 5), Color.AliceBlue);
                }

                // Index + 1 is the teammate (One → Two, Three → Four), so the figures shown are
                // team totals for this round.
                spriteBatch.DrawString(spriteFont, "Score:" + (grid.score
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[(int)playerIndex + 1].grid.score),
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 25), Color.AliceBlue);

                spriteBatch.DrawString(spriteFont, "Lines:" + (grid.lines
                    + (Manager.GameStates[TetrisGameState.Playing] as PlayingGameState).playerGrids[(int)playerIndex + 1].grid.lines),
                    new Vector2(grid.nextBlock.nextBlockRect.X + 90, grid.nextBlock.nextBlockRect.Top + 45), Color.AliceBlue);
            }
            else
            {
                // Seats Two and Four draw the kit row lower, at Top + 40, inside the first seat's
                // box.
                xboxControllerButtonX.Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 85,
                        grid.nextBlock.nextBlockRect.Top + 40, 20, 20));
                int medKitsToDraw = grid.player.GetAvailableMedKits();
                for (int i = 0; i < medKitsToDraw; i++)
                {
                    if (i > 3)
                    {
                        spriteBatch.DrawString(spriteFont, "+", new Vector2(grid.nextBlock.nextBlockRect.X + 110 + ((i - 1) * 25), grid.nextBlock.nextBlockRect.Top + 35), Color.AliceBlue);
                        break;
                    }
                    grid.attackBlocks[12].Render(new Rectangle(grid.nextBlock.nextBlockRect.X + 105 + (i * 25),
                        grid.nextBlock.nextBlockRect.Top + 40, 20, 20));
                }
            }
        }
    }
}
