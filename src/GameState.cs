/*
 * Abstract base for the screens that the game switches between. The constructor pulls the state
 * manager, content manager and graphics device manager out of the game's service container once,
 * and the properties hand them to subclasses, which must supply their own Update and Draw.
 */
namespace BatLBlocks
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    #endregion

    /// <summary>
    /// A base class for all game states.
    /// </summary>
    public abstract class GameState
    {
        private GameStateManager manager;

        public GameState(CombaTris game)
        {
            this.game = game;

            // Each lookup uses an as cast, so a service that is not yet registered leaves its
            // field null. The services must be added before any state is built, or GraphicsDevice
            // will throw when it dereferences graphics.
            manager = game.Services.GetService(typeof(GameStateManager)) as GameStateManager;
            contentManager = game.Services.GetService(typeof(ContentManager)) as ContentManager;
            graphics = game.Services.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager;
        }

        protected ContentManager contentManager;
        private GraphicsDeviceManager graphics;
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(GameTime gameTime);

        public CombaTris Game
        {
            get { return game; }
        }

        public GameStateManager Manager
        {
            get { return manager; }
        }

        public ContentManager Content
        {
            get 
            {
                return contentManager;
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphics.GraphicsDevice; }
        }

        public GraphicsDeviceManager GraphicsManager
        {
            get { return graphics; }
        }


        CombaTris game;
    }
}
