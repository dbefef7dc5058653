using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BatLBlocks.Helpers;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;


namespace BatLBlocks
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
    public class CombaTris : Game
    {
        /// <summary>
        /// Upper bound on how many players a match can hold.
        /// </summary>
        public const int maxNumPlayers = 4;
        /// <summary>
        /// Null until a device is chosen through the Guide selector. Static and shared by save and
        /// load, so the player is asked only when no connected device is known.
        /// </summary>
        public static StorageDevice StorageDevice = null;

        public GraphicsDeviceManager graphics;
        public RelativeSpriteBatch spriteBatch;
        public GameStateManager stateManager;


        public static int width;
        public static int height;

        public GameSettings gameSettings;
        public ExplosionParticleSystem explosion;
        public ExplosionSmokeParticleSystem smoke;
        public SmokePlumeParticleSystem smokePlume;

        /// <summary>
        /// One shared generator for the whole game. New Random instances created in quick
        /// succession would get the same time-based seed and repeat each other's values.
        /// </summary>
        static Random random = new Random();
        public static Random Random
        {
            get { return random; }
        }
		

        /// <summary>
        /// Set while a load selector is pending and cleared when its callback runs, so
        /// LoadGameSettings does not ask for a second selector in the meantime.
        /// </summary>
        private static bool RequestedAlready = false;

        public List<TetrisGrid.BlockTypes> sharedNextBlocks = new List<TetrisGrid.BlockTypes>();

        public CombaTris()
        {
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";

            // create and add the state manager, which handles updating and drawing for game states
            stateManager = new GameStateManager(this);
            Components.Add(stateManager);

            explosion = new ExplosionParticleSystem(this, 12);
            Components.Add(explosion);
            smoke = new ExplosionSmokeParticleSystem(this, 24);
            Components.Add(smoke);
            smokePlume = new SmokePlumeParticleSystem(this, 9);
            Components.Add(smokePlume);

            // The back buffer is fixed at 1024x768 windowed, the size of the canvas that
            // RelativeSpriteBatch draws on.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            graphics.IsFullScreen = false;
            graphics.ApplyChanges();

            // Registered by type so components and states can look these up through Services.
            Services.AddService(typeof(ContentManager), Content);
            Services.AddService(typeof(GameStateManager), stateManager);
            // Guide calls, such as the storage device selector used for settings, need this
            // component to be running.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // charge up the singleton, this will cache sounds and ready effects so first time playing a sound is crispy fast
            SoundManager.Initialize(this, "Bblocks.xgs", "BBblocks.xwb", "BBblocks.xsb");

            base.Initialize();

            // The selector finishes asynchronously, so settings may not be loaded yet when this
            // returns. Defaults are put in place so the states built below always see non-null
            // settings.
            LoadGameSettings();
            if (gameSettings == null)
            {
                gameSettings = new GameSettings();
            }

            // add the game state managers
            stateManager.GameStates.Add(TetrisGameState.Playing, new PlayingGameState(this));
            stateManager.GameStates.Add(TetrisGameState.MainMenu, new MainMenuGameState(this, ""));
            stateManager.GameStates.Add(TetrisGameState.OptionsMenu, new GameOptionsGameState(this));
            stateManager.GameStates.Add(TetrisGameState.GameOptionsMenu, new GameOptionsGameState(this));
            stateManager.GameStates.Add(TetrisGameState.Paused, new PausedGameState(this));
            stateManager.GameStates.Add(TetrisGameState.BetweenRounds, new BetweenRoundsState(this));
            stateManager.GameStates.Add(TetrisGameState.ShowTitleScreen, new TitleScreen(this));
            stateManager.GameStates.Add(TetrisGameState.ShowHelpMenu, new HelpMenuGameState(this));
            // set the default state

            stateManager.CurrentState = TetrisGameState.ShowTitleScreen;

            // Read after base.Initialize, when the graphics device exists. Draw passes these sizes
            // to SpriteHelper.
            Viewport viewport = this.graphics.GraphicsDevice.Viewport;
            width = viewport.Width;
            height = viewport.Height;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new RelativeSpriteBatch(GraphicsDevice);

            this.graphics.PreferredBackBufferWidth = 1024;
            this.graphics.PreferredBackBufferHeight = 768;
            this.graphics.IsFullScreen = false;
            this.graphics.ApplyChanges();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Input is refreshed before base.Update, so states updated there see this frame's
            // presses.
            InputHelper.Update();
            // get the latest from our audio system
            SoundManager.Update();

            BatLBlocks.Helpers.Input.Update();

            // Allows the default game to run its update logic.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            this.graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
            SpriteHelper.DrawSprites(width, height, spriteBatch);
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// NextDouble is in [0, 1), so the result lies in [min, max). For example, min 2, max 5 and
        /// NextDouble 0.5 give 3.5.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// With a connected device the settings are written at once. Otherwise a selector is opened
        /// and the write happens in its callback. While the Guide is already visible, no selector
        /// is opened and nothing is written.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                   
                    SaveGameSettingsCallback(null);

                }
                else
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.BeginShowStorageDeviceSelector(new AsyncCallback(SaveGameSettingsCallback), null);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called directly with null when the device is already known, or as the selector's
        /// callback. A null result skips EndShowStorageDeviceSelector and uses the stored device.
        /// </summary>
        void SaveGameSettingsCallback(IAsyncResult result)
        {
            
            try
            {
                if (result != null && result.IsCompleted)
                {
                    StorageDevice = Guide.EndShowStorageDeviceSelector(result);
                }
                // The selector may yield no device, so the device is checked again before writing.
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                    using (StorageContainer container = StorageDevice.OpenContainer("BatLBlocks"))
                    {
                        string filename = Path.Combine(container.Path, "GameSettings.xml");

                        // File.Create replaces any existing file, so the XML holds only the latest
                        // settings.
                        using (FileStream stream = File.Create(filename))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
                            serializer.Serialize(stream, gameSettings);
                        }
                    }
                }
                
            }
            catch
            {
            }
        }


        /// <summary>
        /// Only one selector request is made until its callback clears RequestedAlready.
        /// </summary>
        void LoadGameSettings()
        {
            
            try
            {
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                   
                    LoadGameSettingsCallback(null);
                }
                else if (!RequestedAlready)
                {
                    RequestedAlready = true;
                    if (!Guide.IsVisible)
                    {
                        Guide.BeginShowStorageDeviceSelector(new AsyncCallback(LoadGameSettingsCallback), null);

                    }
                }
            }
            catch
            {
                // On failure, defaults are used. Menus are rebuilt only once states are
                // registered, because GameStates is still empty during the first call from
                // Initialize.
                if (gameSettings == null)
                {
                    gameSettings = new GameSettings();
                }
                if (stateManager.GameStates.Count > 0)
                {
                    (stateManager.GameStates[TetrisGameState.MainMenu] as MainMenuGameState).CreateMenu();
                    (stateManager.GameStates[TetrisGameState.GameOptionsMenu] as GameOptionsGameState).CreateMenu();
                }
            }
        }


        void LoadGameSettingsCallback(IAsyncResult result)
        {
            try
            {
                // Cleared first, so a later LoadGameSettings may ask for a device again.
                RequestedAlready = false;
                if (result != null && result.IsCompleted)
                {
                    StorageDevice = Guide.EndShowStorageDeviceSelector(result);
                }

                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                    using (StorageContainer container = StorageDevice.OpenContainer("BatLBlocks"))
                    {
                        string filename = Path.Combine(container.Path, "GameSettings.xml");

                        // With no file, gameSettings keeps its current value, which is null on the
                        // first run, so defaults are used below.
                        if (File.Exists(filename))
                        {
                            using (FileStream stream = File.Open(filename, FileMode.Open))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
                                gameSettings = (GameSettings)serializer.Deserialize(stream);
                            }
                        }
                    }
                }
            }
            catch
            {
                // An unreadable or malformed file is discarded and replaced by defaults below.
                gameSettings = null;
            }
            if (gameSettings == null)
            {
                gameSettings = new GameSettings();
            }
            // This can run before Initialize registers the states or later from the selector.
            // Menus are rebuilt only when the states exist, after the settings have been set.
            if (stateManager.GameStates.Count > 0)
            {
                (stateManager.GameStates[TetrisGameState.MainMenu] as MainMenuGameState).CreateMenu();
                (stateManager.GameStates[TetrisGameState.GameOptionsMenu] as GameOptionsGameState).CreateMenu();
            }
        }

        /// <summary>
        /// Draws text with an outline to the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to use when drawing the string.</param>
        /// <param name="font">The font to use when drawing the string.</param>
        /// <param name="text">The string to draw.</param>
        /// <param name="position">Where to draw it.</param>
        /// <param name="textColor">The color to use when drawing the inside text.</param>
        /// <param name="rotation">The rotation to use when drawing the text.</param>
        /// <param name="origin">The origin to draw the string from.</param>
        /// <param name="scale">The scale to use when drawing the string.</param>
        /// <param name="effects">The sprite effects to use when drawing the string.</param>
        /// <param name="layerDepth">The layer depth to use when drawing the string.</param>
        /// <param name="outlineColor">The color to use when drawing the outline color.</param>
        /// <param name="thickness">How thick the outline should be drawn.</param>
        public void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth, Color outlineColor, int thickness)
        {
            // The text is drawn once at every whole-pixel offset within thickness, which is
            // (2t+1)^2 outline draws. For example, thickness 2 gives 25 outline draws plus the
            // inner text. A negative thickness draws no outline.
            float initialPositionX = position.X;
            float initialPositionY = position.Y;

            // first draw the outline of the text with a bunch of 1 pixel offsets
            // assumes the thickness is relatively small, really not suited for super fat borders.
            for (float yposition = initialPositionY - thickness; yposition <= initialPositionY + thickness; yposition++)
            {
                for (float xposition = initialPositionX - thickness; xposition <= initialPositionX + thickness; xposition++)
                {
                    spriteBatch.DrawString(font, text, new Vector2(xposition, yposition), outlineColor, rotation, origin, scale, effects, layerDepth);
                }
            }           

            // no draw the inner text
            spriteBatch.DrawString(font, text, position, textColor, rotation, origin, scale, effects, layerDepth);
        }

        /// <summary>
        /// Draws text with an outline to the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to use when drawing the string.</param>
        /// <param name="font">The font to use when drawing the string.</param>
        /// <param name="text">The string to draw.</param>
        /// <param name="position">Where to draw it.</param>
        /// <param name="textColor">The color to use when drawing the inside text.</param>
        /// <param name="outlineColor">The color to use when drawing the outline color.</param>
        /// <param name="thickness">How thick the outline should be drawn.</param>
        public void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color outlineColor, int thickness)
        {
            // Defaults are no rotation, origin at top-left, scale 1 and layer depth 1.
            DrawOutlinedText(spriteBatch, font, text, position, textColor, 0.0f, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 1.0f, outlineColor, thickness);
        }
    }
}
