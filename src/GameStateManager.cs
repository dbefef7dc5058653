/*
 * Holds one GameState per TetrisGameState key and forwards each frame's Update and Draw only to
 * the state stored under CurrentState. Screens are changed by assigning CurrentState; when no
 * state is stored for that key, nothing is updated or drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BatLBlocks
{
    public class GameStateManager : DrawableGameComponent
    {
        /// <summary>
        /// Public so screens can read one another, as the options screen does to borrow the Playing
        /// state's background.
        /// </summary>
        public Dictionary<TetrisGameState, GameState> GameStates = 
            new Dictionary<TetrisGameState, GameState>();

        public TetrisGameState CurrentState;
        public GameStateManager(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }
        #region Updating
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            GameState gameState;
            // TryGetValue skips an unregistered state instead of throwing.
            if (GameStates.TryGetValue(CurrentState, out gameState))
            {
                gameState.Update(gameTime);
            }

            base.Update(gameTime);
        }
        #endregion
        #region Rendering
        /// <summary>
        /// Allows a game component to Draw it's self
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            GameState gameState;
            // Draw does not call base.Draw; only the current state renders.
            if (GameStates.TryGetValue(CurrentState, out gameState))
            {
                gameState.Draw(gameTime);
            }
        }
        #endregion
    }
}
