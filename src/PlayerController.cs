/*
 * Binds each of four keyboard seats to its move keys and defines the controller that drives one
 * player's grid: each Update call returns one TetrisGrid.MoveTypes for the frame, while Rumble and
 * UpdateRumble do nothing unless overridden. SimpleComputerController meets that contract on a
 * timer. It sums frame times and, once the sum passes its next decision time, returns a random
 * Left, Right or Rotate and schedules the next decision about one and a half seconds later;
 * otherwise it returns None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using BatLBlocks.Helpers;


namespace BatLBlocks
{
    class PlayerKeys
    {
        public Keys left;
        public Keys right;
        public Keys down;
        public Keys drop;
        public Keys rotate;
        public Keys heal;
        public Keys changeVictim;
        public Keys dualLeft;
        public Keys dualRight;
        public Keys dualDown;
        public Keys dualDrop;
        public Keys dualRotate;
        public Keys dualHeal;
        public Keys dualChangeVictim;

        /// <summary>
        /// Each case sets only the fields it names, so calling this again for another seat on the
        /// same instance keeps any dual keys set by the earlier call.
        /// </summary>
        public void SetKeys(PlayerIndex playerNumber) 
        {
            // Players Two and Four also get their keys as the dual set, which their grid reads in
            // the two-grid game. Player Three also gets dualLeft; its other dual fields, and
            // Player One's, keep their default value.
            switch (playerNumber) {
                case PlayerIndex.One:
                    this.left = Keys.A;
                    this.right = Keys.D;
                    this.down = Keys.W;
                    this.drop = Keys.X;
                    this.rotate = Keys.S;
                    this.heal = Keys.C;
                    this.changeVictim = Keys.Z;
                break ;
                case PlayerIndex.Two:
                    this.dualLeft = this.left = Keys.G;
                    this.dualRight = this.right = Keys.J;
                    this.dualDown = this.down = Keys.Y;
                    this.dualDrop = this.drop = Keys.N;
                    this.dualRotate = this.rotate = Keys.H;
                    this.dualHeal = this.heal = Keys.B;
                    this.dualChangeVictim = this.changeVictim = Keys.M;
                break ;
                case PlayerIndex.Three:
                    this.dualLeft = this.left = Keys.Left;
                    this.right = Keys.Right;
                    this.down = Keys.Down;
                    this.drop = Keys.Space;
                    this.rotate = Keys.RightControl;
                    this.heal = Keys.K;
                    this.changeVictim = Keys.L;
                break ;
                case PlayerIndex.Four:
                    this.dualLeft = this.left = Keys.NumPad4;
                    this.dualRight = this.right = Keys.NumPad6;
                    this.dualDown = this.down = Keys.NumPad2;
                    this.dualDrop = this.drop = Keys.NumPad0;
                    this.dualRotate = this.rotate = Keys.NumPad5;
                    this.dualHeal = this.heal = Keys.NumPad7;
                    this.dualChangeVictim = this.changeVictim = Keys.NumPad9;
                break ;
            }

        }
    }


    /// <summary>
    /// A controller is bound to the game, one player and one grid when it is built, and subclasses
    /// act through these fields.
    /// </summary>
    abstract class PlayerController
    {
        protected TetrisGrid grid;
        protected Player player;
        protected CombaTris game;

        public PlayerController(CombaTris parentGame, Player owningPlayer, TetrisGrid gridToControl)
        {
            this.game = parentGame;
            this.player = owningPlayer;
            this.grid = gridToControl;
        }

        public abstract TetrisGrid.MoveTypes Update(GameTime gameTime);
        public abstract void ReverseKeys();

        /// <summary>
        /// Empty by default, so callers can send rumble to any controller.
        /// </summary>
        public virtual void Rumble(int msToRumble, float left, float right)
        {
        }

        public virtual void UpdateRumble(GameTime gameTime)
        {
        }
    }

    abstract class ComputerController : PlayerController {
        public ComputerController(CombaTris parentGame, Player owningPlayer, TetrisGrid gridToControl) :base(parentGame,owningPlayer,gridToControl){
        }
    }

    class SimpleComputerController : ComputerController
    {

        /// <summary>
        /// Running sum of whole milliseconds from Update calls; nextAIDecision starts at zero, so
        /// the first frame that adds at least 1 ms makes a move.
        /// </summary>
        private int elapsedGameMs;
        private int nextAIDecision;
        private int timeBetweenDecisions = 1500;

        public SimpleComputerController(CombaTris parentGame, Player owningPlayer, TetrisGrid gridToControl) : base(parentGame, owningPlayer, gridToControl)
        {

        }

        public override TetrisGrid.MoveTypes Update(GameTime gameTime) 
        {
            // F2, a test key like F1 and no seat's own, forces a drop. Returning here also skips
            // adding this frame's time to elapsedGameMs.
            if (Input.KeyboardKeyJustPressed(Keys.F2)) 
            {
                return TetrisGrid.MoveTypes.Drop;
            }
            // The cast drops the fraction each frame: a 16.67 ms frame adds 16, so this sum runs
            // behind game time.
            this.elapsedGameMs += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            TetrisGrid.MoveTypes move = TetrisGrid.MoveTypes.None;
            if(elapsedGameMs > nextAIDecision) 
            {
                // Results 0, 1 and 2 map to the three moves; any other result leaves None, yet the
                // next decision is still scheduled.
                switch (RandomHelper.GetRandomInt(3)) {
                    case(0):
                        move = TetrisGrid.MoveTypes.Left;
                        break;
                    
                    case(1):
                        move = TetrisGrid.MoveTypes.Right;
                        break;
                    
                    case(2):
                        move = TetrisGrid.MoveTypes.Rotate;
                        break;
                
                }
                // Example: a decision at 3000 ms with a random 40 sets the next one to 4540 ms.
                nextAIDecision = (elapsedGameMs + timeBetweenDecisions + RandomHelper.GetRandomInt(100));
            }

            return move;
        }


        /// <summary>
        /// Does nothing here, as this controller reads no seat bindings to swap.
        /// </summary>
        public override void ReverseKeys()
        {
        }
    }
}
