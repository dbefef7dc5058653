using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BatLBlocks
{
    /// <summary>
    /// Base game state class that other game states inherit from. The only reason for this class
    /// is to enforce construction with only a game parameter.
    /// </summary>
    public abstract class PlayerState : GameState
    {
        /// <summary>
        /// Requires construction with a game, like other game states.
        /// </summary>
        public PlayerState(CombaTris game)
            : base(game)
        {
        }
    }
}
