/*
 * Runs the main menu screen: a list of menu items whose left, right and activate handlers edit the
 * shared game.gameSettings object, rewrite the item's label to match, and hand control to other
 * states through Manager. While no settings exist, only a placeholder Play item and Quit are
 * built. CreateFullMenu clears the list and builds the full settings menu. Update picks a new
 * background on the playing state every five seconds and, in trial mode, holds a trial screen
 * until a confirm press before any menu input is handled. Draw shows that shared background, then
 * either the trial image or the title, frame and control hints, and only then the base menu. The
 * game-state, thumbstick and axis enums are declared here too.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    public class MainMenuGameState : MenuBaseGameState
    {
        /// <summary>
        /// One item per player slot, indexed the same as game.gameSettings.playerType;
        /// UpdateDualControllerMenu and the player handlers address indices up to 3, so four slots
        /// are assumed.
        /// </summary>
        MenuItem[] playerItem = new MenuItem[CombaTris.maxNumPlayers];
        MenuItem gameTypeItem;
        int gameType;
        /// <summary>
        /// Label for each stored playerType value: 0 is no player, 1 to 4 are the gamepads at
        /// PlayerIndex value minus one, and 5 to 7 are computer players. PlayerRight clamps to the
        /// last index, 7.
        /// </summary>
        string[] aiNames = { "None", "Gamepad 1", "Gamepad 2", "Gamepad 3", "Gamepad 4", "Computer (Simple)", "Computer (Medium)", "Computer (Smart)" };
        MenuItem blockTypeItem;
        int blockType;
        /// <summary>
        /// Set once a confirm press dismisses the trial screen; while it is false in trial mode,
        /// Update skips base menu input and Draw shows only the trial image.
        /// </summary>
        bool trialScreenDone;
        SpriteHelper titleImage;
        SpriteHelper backgroundBox;
        SpriteHelper trialImage;
        MenuItem attackBlockItem;
        MenuItem numRoundsItem;
        MenuItem playMenuItem;
        SpriteHelper a_button;
        SpriteFont spriteFont;

        /// <summary>
        /// -1 marks the first Update, which picks a background straight away; after that it counts
        /// milliseconds since the last pick.
        /// </summary>
        int elapsedGameMs = -1;

        /// <summary>
        /// CreateMenu runs before Initialize and before a_button and spriteFont are loaded, so
        /// nothing in menu building may depend on these textures; Draw needs all of them.
        /// </summary>
        public MainMenuGameState(CombaTris game, string title) : base(game, title)  {
            CreateMenu();
            Initialize();

            a_button = new SpriteHelper(content.Load<Texture2D>(@"Button Images\xboxControllerButtonA"), null);

            spriteFont = game.Content.Load<SpriteFont>("Courier New");
        }

        public void CreateMenu()
        {
            // Without settings the full menu cannot be labelled, so a placeholder item labelled as
            // loading is shown that still starts play through the same Play handler.
            if (game.gameSettings == null)
            {
                MenuItem playItem = new MenuItem("Loading menu");
                playItem.Activate += new System.EventHandler(this.Play);
                Menu.Items.Add(playItem);

                MenuItem quitItem = new MenuItem("Quit");
                quitItem.Activate += new System.EventHandler(this.QuitActivated);
                Menu.Items.Add(quitItem);
            }
            else
            {
                CreateFullMenu();
            }
        }
        
        private void CreateFullMenu()
        {

            // Clearing first drops the placeholder items so a rebuild does not leave duplicate
            // entries.
            Menu.Items.Clear();

            playMenuItem = new MenuItem("Play");
            playMenuItem.Activate += new System.EventHandler(this.Play);
            // Empty handlers are attached so left and right presses on Play and Quit do nothing.
            playMenuItem.OptionLeft += new System.EventHandler(this.NoAction);
            playMenuItem.OptionRight += new System.EventHandler(this.NoAction);
            Menu.Items.Add(playMenuItem);


            // The label indexes gameTypeNames by the enum's integer value, so the enum order must
            // match that array.
            gameTypeItem = new MenuItem("Game Type: [" + game.gameSettings.gameTypeNames[(int)game.gameSettings.gameType] + "]");
            gameTypeItem.OptionLeft += new System.EventHandler(this.GameTypeLeft);
            gameTypeItem.OptionRight += new System.EventHandler(this.GameTypeRight);
            Menu.Items.Add(gameTypeItem);


            for (int i = 0; i < CombaTris.maxNumPlayers; ++i)
            {
                playerItem[i] = new MenuItem("Player " + (i + 1) + ": [");
                // The label given to the constructor is replaced at once with one showing the
                // slot's current player type.
                playerItem[i].Name = "Player " + (i + 1) + " : [" + aiNames[game.gameSettings.playerType[i]] + "]";
                playerItem[i].OptionLeft += new System.EventHandler(this.PlayerLeft);
                playerItem[i].OptionRight += new System.EventHandler(this.PlayerRight);
                Menu.Items.Add(playerItem[i]);
            }

            numRoundsItem = new MenuItem("Number of Rounds: [" + game.gameSettings.numRounds + "]");
            numRoundsItem.OptionLeft += new System.EventHandler(this.NumRoundsOptionLeft);
            numRoundsItem.OptionRight += new System.EventHandler(this.NumRoundsOptionRight);
            Menu.Items.Add(numRoundsItem);

            blockTypeItem = new MenuItem("Block type: [" + CurrentBlockTypeString() + "]");
            blockTypeItem.OptionLeft += new System.EventHandler(this.BlockTypeLeft);
            blockTypeItem.OptionRight += new System.EventHandler(this.BlockTypeRight);
            Menu.Items.Add(blockTypeItem);

            attackBlockItem = new MenuItem("Use Attacks: [" + game.gameSettings.useAttacks + "]");
            attackBlockItem.OptionLeft += new System.EventHandler(this.AttackBlockLeft);
            attackBlockItem.OptionRight += new System.EventHandler(this.AttackBlockRight);
            Menu.Items.Add(attackBlockItem);


            // A disabled blank item serves as a visual spacer between settings and the navigation
            // items.
            MenuItem emptyItem = new MenuItem("");
            emptyItem.IsDisabled = true;
            Menu.Items.Add(emptyItem);

            MenuItem gameOptionsItem = new MenuItem("Other Game Settings...");
            gameOptionsItem.Activate += new System.EventHandler(GameOptionsActivated);
            Menu.Items.Add(gameOptionsItem);

            MenuItem helpItem = new MenuItem("Help/Credits...");
            helpItem.Activate += new System.EventHandler(this.HelpActivated);
            Menu.Items.Add(helpItem);


            MenuItem quitItem = new MenuItem("Quit");
            quitItem.Activate += new System.EventHandler(this.QuitActivated);
            quitItem.OptionLeft += new System.EventHandler(this.NoAction);
            quitItem.OptionRight += new System.EventHandler(this.NoAction);
            Menu.Items.Add(quitItem);

            // These run last because UpdateDualControllerMenu rewrites player items 1 and 3 and
            // UpdatePlayStateWhenNoPlayersSet needs playMenuItem, both created above.
            UpdateDualControllerMenu();
            UpdatePlayStateWhenNoPlayersSet();
        }

        public void Play(object sender, System.EventArgs args)
        {
            // The playing state is reset with Initialize(false) before it becomes current, so its
            // first Update sees fresh state.
            PlayingGameState pgs = (PlayingGameState)Manager.GameStates[TetrisGameState.Playing];
            pgs.Initialize(false);
            Manager.CurrentState = TetrisGameState.Playing; 
        }

        public void GameOptionsActivated(object sender, System.EventArgs args)
        {
            Manager.CurrentState = TetrisGameState.GameOptionsMenu;
        }

        public void OptionsActivated(object sender, System.EventArgs args)
        {
            Manager.CurrentState = TetrisGameState.OptionsMenu;
        }

        public void QuitActivated(object sender, System.EventArgs args)
        {
            // Settings edited in this menu are saved before the game exits.
            game.SaveSettings();
            Game.Exit();
        }

        public void NoAction(object sender, System.EventArgs args)
        {
        }

        private void GameTypeRight(object sender, EventArgs e)
        {
            // Stops at the last name rather than wrapping; GameTypeLeft likewise stops at 0.
            game.gameSettings.gameType = (GameSettings.GameTypes)MathHelper.Min((int)game.gameSettings.gameType + 1, game.gameSettings.gameTypeNames.Length - 1);

            gameTypeItem.Name = "Game Type: [" + game.gameSettings.gameTypeNames[(int)game.gameSettings.gameType] + "]";

            UpdateDualControllerMenu();
        }

        private void GameTypeLeft(object sender, EventArgs e)
        {
            game.gameSettings.gameType = (GameSettings.GameTypes)MathHelper.Max((int)game.gameSettings.gameType - 1, 0); 

            gameTypeItem.Name = "Game Type: [" + game.gameSettings.gameTypeNames[(int)game.gameSettings.gameType] + "]";

            UpdateDualControllerMenu();
        }

        /// <summary>
        /// In two-grids mode slots 2 and 4 are disabled and relabelled as the right thumbsticks of
        /// players 1 and 3. Their playerType values are left unchanged, so switching back restores
        /// their previous labels.
        /// </summary>
        private void UpdateDualControllerMenu()
        { 
            if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
            {
                playerItem[1].IsDisabled = true;
                playerItem[3].IsDisabled = true;
                playerItem[1].Name = "Player 1 right thumbstick";
                playerItem[3].Name = "Player 3 right thumbstick";
                
            }
            else
            {
                playerItem[1].IsDisabled = false;
                playerItem[3].IsDisabled = false;
                playerItem[1].Name = "Player " + (2) + " : [" + aiNames[game.gameSettings.playerType[1]] + "]";
                playerItem[3].Name = "Player " + (4) + " : [" + aiNames[game.gameSettings.playerType[3]] + "]";
            }
        }

        private void PlayerLeft(object sender, EventArgs e)
        {

            // Falls back to slot 0 if the sender is none of the player items.
            int p_index = 0;
            if (sender == playerItem[0])
                p_index = 0;
            else if (sender == playerItem[1])
                p_index = 1;
            else if (sender == playerItem[2])
                p_index = 2;
            else if (sender == playerItem[3])
                p_index = 3;

            // Steps down once, then keeps stepping past gamepad values 1 to 4 whose pad is not
            // connected, stopping at a connected pad or at 0. Example: from 5 with only pad 2
            // connected, 4 and 3 are skipped and the value stops at 2.
            game.gameSettings.playerType[p_index]--;
            while (game.gameSettings.playerType[p_index] > 0 && game.gameSettings.playerType[p_index] < 5)
            {
                if (GamePad.GetState((PlayerIndex)game.gameSettings.playerType[p_index] - 1).IsConnected)
                    break;
                game.gameSettings.playerType[p_index]--;
            }

            // Starting from 0 the decrement gives -1, the loop does not run, and this clamp brings
            // it back to 0.
            game.gameSettings.playerType[p_index] = MathHelper.Max(game.gameSettings.playerType[p_index], 0);

            bool found = false;

            // If a signed-in gamer is on the chosen pad, the gamertag replaces the generic name.
            // Values 5 to 7 never match because PlayerIndex plus one is at most 4.
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) 
            {
                if ((int)Gamer.SignedInGamers[i].PlayerIndex + 1 == game.gameSettings.playerType[p_index])
                {
                    playerItem[p_index].Name = "Player " + (p_index + 1) + " : [" + Gamer.SignedInGamers[i].Gamertag + "]";
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                playerItem[p_index].Name = "Player " + (p_index + 1) + " : [" + aiNames[game.gameSettings.playerType[p_index]] + "]";
            }

            UpdatePlayStateWhenNoPlayersSet();
        }

        private void PlayerRight(object sender, EventArgs e)
        {
            int p_index = 0;
            if (sender == playerItem[0])
                p_index = 0;
            else if (sender == playerItem[1])
                p_index = 1;
            else if (sender == playerItem[2])
                p_index = 2;
            else if (sender == playerItem[3])
                p_index = 3;



            // Same skipping as PlayerLeft but upward. Example: from 0 with no pads connected, 1 to
            // 4 are all skipped and the value lands on 5, the simple computer player.
            game.gameSettings.playerType[p_index]++;
            while (game.gameSettings.playerType[p_index] > 0 && game.gameSettings.playerType[p_index]<5)
            {
                if (GamePad.GetState((PlayerIndex)game.gameSettings.playerType[p_index] - 1).IsConnected)
                    break;
                else
                    game.gameSettings.playerType[p_index]++;
            }

            // Pressing right on the last entry, 7, gives 8, which this clamp returns to 7.
            game.gameSettings.playerType[p_index] = MathHelper.Min(game.gameSettings.playerType[p_index], aiNames.GetLength(0) - 1);

            bool found = false;
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i)
            {
                if ((int)Gamer.SignedInGamers[i].PlayerIndex + 1 == game.gameSettings.playerType[p_index])
                {
                    playerItem[p_index].Name = "Player " + (p_index + 1) + " : [" + Gamer.SignedInGamers[i].Gamertag + "]";
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                playerItem[p_index].Name = "Player " + (p_index + 1) + " : [" + aiNames[game.gameSettings.playerType[p_index]] + "]";
            }

            UpdatePlayStateWhenNoPlayersSet();
        }


        /// <summary>
        /// Play is disabled when every slot is 0; if the cursor sits on Play, index 0, it is moved
        /// to the next item so it never rests on a disabled entry.
        /// </summary>
        private void UpdatePlayStateWhenNoPlayersSet()
        {
            bool anyPlayersSet = false;
            for (int p_index = 0; p_index<game.gameSettings.playerType.Length; ++p_index)
            {
                if (game.gameSettings.playerType[p_index] != 0)
                {
                    anyPlayersSet = true;
                }
            }

            playMenuItem.IsDisabled = !anyPlayersSet;

            if (Menu.currentItem == 0 && !anyPlayersSet)
            {
                Menu.currentItem++;
            }
        }

        private void NumRoundsOptionLeft(object sender, EventArgs e)
        {
            // Round count is kept between 1 and 100 by this and NumRoundsOptionRight.
            game.gameSettings.numRounds = Math.Max(game.gameSettings.numRounds - 1, 1);

            numRoundsItem.Name = "Number of Rounds: [" + game.gameSettings.numRounds + "]";
        }

        private void NumRoundsOptionRight(object sender, EventArgs e)
        {
            game.gameSettings.numRounds = Math.Min(game.gameSettings.numRounds + 1, 100);

            numRoundsItem.Name = "Number of Rounds: [" + game.gameSettings.numRounds + "]";

        }

        /// <summary>
        /// Joins the three block-set flags with " &amp; " in a fixed order, e.g. classic and
        /// advanced gives "Classic &amp; Advanced"; with all flags false the result is empty.
        /// </summary>
        private string CurrentBlockTypeString()
        {
            string curBlock = "";
            if (game.gameSettings.useClassicBlocks)
            {
                curBlock += "Classic";
            }


            if (game.gameSettings.useNewBlocks)
            {
                if (curBlock.Length > 0) curBlock += " & ";
                curBlock += "New";
            }

            if (game.gameSettings.useAdvancedBlocks)
            {
                if (curBlock.Length > 0) curBlock += " & ";
                curBlock += "Advanced";
            }

            return curBlock;
        }

        private void BlockTypeRight(object sender, EventArgs e)
        {
            // blockTypes is stepped within 0 to 5 and handed to SetBlockTypes; the label is then
            // rebuilt from the use flags, so it shows whatever SetBlockTypes left in them.
            game.gameSettings.blockTypes = MathHelper.Min(game.gameSettings.blockTypes + 1, 5);

            game.gameSettings.SetBlockTypes(game.gameSettings.blockTypes);

            blockTypeItem.Name = "Block Type: [" + CurrentBlockTypeString() + "]";

        }

        private void BlockTypeLeft(object sender, EventArgs e)
        {
            game.gameSettings.blockTypes = MathHelper.Max(game.gameSettings.blockTypes - 1, 0);

            game.gameSettings.SetBlockTypes(game.gameSettings.blockTypes);

            blockTypeItem.Name = "Block Type: [" + CurrentBlockTypeString() + "]";
        }


        private void AttackBlockRight(object sender, EventArgs e)
        {
            // With only two values, left and right both just toggle.
            game.gameSettings.useAttacks = !game.gameSettings.useAttacks;
            attackBlockItem.Name = "Use Attacks: [" + game.gameSettings.useAttacks + "]";
        }

        private void AttackBlockLeft(object sender, EventArgs e)
        {
            game.gameSettings.useAttacks = !game.gameSettings.useAttacks;
            attackBlockItem.Name = "Use Attacks: [" + game.gameSettings.useAttacks + "]";
        }

        private void HelpActivated(object sender, EventArgs e)
        {
            // Setting returnState sends the help screen back to this menu when it is closed.
            HelpMenuGameState helpState = (HelpMenuGameState)Manager.GameStates[TetrisGameState.ShowHelpMenu];
            helpState.returnState = TetrisGameState.MainMenu;
            Manager.CurrentState = TetrisGameState.ShowHelpMenu;
        }

        public override void Update(GameTime gameTime)
        {
            // Back or Escape exits from this state on any frame, including while the trial screen
            // is up.
            if (InputHelper.IsNewButtonPressAnyController(Buttons.Back) || InputHelper.IsNewKeyPress(Keys.Escape))
            {
                Game.Exit();
            }

            // The first frame picks a background before the timer starts.
            if (elapsedGameMs == -1)
            {
                PlayingGameState playing = (PlayingGameState)Manager.GameStates[TetrisGameState.Playing];
                playing.SelectRandomBackground();
            }

            // After the -1 start the counter rises by each frame's milliseconds; once past 5000 it
            // resets to 0 and a new background is picked.
            elapsedGameMs += gameTime.ElapsedGameTime.Milliseconds;
            if (elapsedGameMs > 5000)
            {
                elapsedGameMs = 0;
                PlayingGameState playing = (PlayingGameState)Manager.GameStates[TetrisGameState.Playing];
                playing.SelectRandomBackground();
            }

            // While the trial screen is up, base.Update never runs, so menu navigation is blocked;
            // the dismissing press returns early and is not also handled as a menu activation.
            if (Guide.IsTrialMode && !trialScreenDone)
            {
                if (InputHelper.IsNewButtonPressAnyController(Buttons.Back) ||
                    InputHelper.IsNewButtonPressAnyController(Buttons.Start) ||
                    InputHelper.IsNewButtonPressAnyController(Buttons.A) ||
                    InputHelper.IsNewKeyPress(Keys.Enter))
                {
                    trialScreenDone = true;
                    return;
                }
            }
            else
                base.Update(gameTime);
        }

        public void Initialize()
        {
            // Music is stopped before the loop is started so it begins again rather than layering.
            SoundManager.StopMusic();
            SoundManager.PlayMusic("GameLoop");
            
            titleImage = new SpriteHelper(content.Load<Texture2D>("Title"), null);
            backgroundBox = new SpriteHelper(content.Load<Texture2D>("BackgroundBigBox"), null);
            trialImage = new SpriteHelper(content.Load<Texture2D>("Trial"), null);
        }

        public override void Draw(GameTime gameTime)
        {
            // Back-to-front sorting lets the full-screen background and the foreground images be
            // drawn in any order within this batch.
            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend,
                SpriteSortMode.BackToFront,
                SaveStateMode.None);

            // The background belongs to the playing state and is skipped while it is still null.
            if (((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage != null)
                ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);

            if (Guide.IsTrialMode && !trialScreenDone)
            {
                trialImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);
            }
            else
            { 

                backgroundBox.Render(new Rectangle(240, 210, 550, 480), Color.White);
                titleImage.Render(180, 50, Color.White);
                a_button.Render(new Rectangle(100, 700, 40, 40));
                Game.DrawOutlinedText(spriteBatch, spriteFont, "= Select.      Up/Down = Navigate Menu.     Left/Right = Change setting. ", new Vector2(150,710), Color.Black, Color.White, 1);
            }
            spriteBatch.End();
            // The base menu is not drawn over the trial image; it draws only after this batch has
            // ended.
            if (Guide.IsTrialMode && !trialScreenDone)
			{
				return;
			}            

            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// All game states
    /// </summary>
    public enum TetrisGameState
    {
        /// <summary>
        /// Used as keys into Manager.GameStates and as values for Manager.CurrentState.
        /// </summary>
        MainMenu,
        OptionsMenu,
        BetweenRounds,
        Playing,
        Paused,
        Finished,
        GameOptionsMenu,
        ShowTitleScreen,
        ShowHelp,
        ShowHelpMenu
    }
    public enum Thumbstick
    {
        Left,
        Right
    }
    public enum ThumbstickAxis
    {
        X,
        Y
    }
}
