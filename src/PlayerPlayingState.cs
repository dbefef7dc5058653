/*
 * Gameplay state whose only work is pausing: a new Start press on any pad or a new Enter press
 * sets Manager.CurrentState to Paused, while Draw and Initialize do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BatLBlocks
{
    class PlayerPlayingState : PlayerState
    {
        public PlayerPlayingState(CombaTris game)
            : base(game)
        {
        }

        public void Initialize()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (InputHelper.IsNewButtonPressAnyController(Buttons.Start) || InputHelper.IsNewKeyPress(Keys.Enter))
                Manager.CurrentState = TetrisGameState.Paused;
        }

        public override void Draw(GameTime gameTime)
        {
        }
    }
}
