/*
 * Turns one player's keyboard and gamepad input into at most one TetrisGrid move per Update call.
 * Update reads the primary bindings in a fixed priority order and returns the first that fires. If
 * none fires and the game is not the two-grid type, it falls through to DualControllerUpdate,
 * which reads the dual* keys and the right stick, right trigger, right shoulder and B. Setting
 * dualController sends every call straight to that second set. Each set keeps its own held-time
 * counters, which drive auto-repeat for left, right and down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using BatLBlocks.Helpers;

namespace BatLBlocks
{
    class HumanController : PlayerController
    {
        /// <summary>
        /// When true, Update ignores the primary bindings and returns only what
        /// DualControllerUpdate reports.
        /// </summary>
        public bool dualController;
        PlayerKeys playerKeys;

        /// <summary>
        /// Cast to PlayerIndex and assigned to Input.currentGamePad at the start of Update,
        /// UpdateRumble and Rumble.
        /// </summary>
        int controllerNumber;

        int elapsedGameMs = 0;
        /// <summary>
        /// Milliseconds the primary left input has been held without a break; it resets to 0 on any
        /// frame the input is up, and with the thresholds in Update it produces auto-repeat.
        /// </summary>
        int pressedLeftMs = 0;
        int pressedRightMs = 0;
        int pressedDownMs = 0;

        int elapsedGameMsRightStick = 0;
        int pressedLeftMsRightStick = 0;
        int pressedRightMsRightStick = 0;
        int pressedDownMsRightStick = 0;

        public HumanController(CombaTris parentGame, Player owningPlayer, TetrisGrid gridToControl, int controllerNum) :
            base(parentGame, owningPlayer, gridToControl)
        {
            playerKeys = new PlayerKeys();
            playerKeys.SetKeys(owningPlayer.playerIndex);

            controllerNumber = controllerNum;
        }

        public override TetrisGrid.MoveTypes Update(GameTime gameTime)
        {
            Input.currentGamePad = (PlayerIndex)controllerNumber;

            if (dualController)
                return DualControllerUpdate(gameTime);

            // The held counters are updated before any early return, so they keep counting even on
            // frames where a higher-priority move such as a drop is returned.
            int msDiff = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            elapsedGameMs += msDiff;

            if (Input.Keyboard.IsKeyDown(playerKeys.left) || Input.GamePadLeftPressed)
                pressedLeftMs += msDiff;
            else
                pressedLeftMs = 0;

            if (Input.Keyboard.IsKeyDown(playerKeys.right) || Input.GamePadRightPressed)
                pressedRightMs += msDiff;
            else
                pressedRightMs = 0;

            if (Input.Keyboard.IsKeyDown(playerKeys.down) || Input.GamePadDownPressed)
                pressedDownMs += msDiff;
            else
                pressedDownMs = 0;

            // Drop is tested first, so a drop press in the same frame as a sideways press wins and
            // no sideways move is returned that frame.
            if (Input.KeyboardKeyJustPressed(playerKeys.drop) || Input.GamePadLeftTriggerJustPressed || Input.GamePadUpJustPressed)
            {
                SoundManager.PlayCue("Drop");
                return TetrisGrid.MoveTypes.Drop;
            }

            // Worked timing at 16 ms frames: the first frame returns Left through the just-pressed
            // test with pressedLeftMs at 16. The counter reaches 208 on the thirteenth frame,
            // fires and drops to 133, then fires each time it climbs back past 200, about every 75
            // ms. Subtracting instead of zeroing keeps the leftover time, so the repeat interval
            // stays steady.
            if (Input.KeyboardKeyJustPressed(playerKeys.left) || Input.GamePadLeftJustPressed || pressedLeftMs > 200)
            {
                // The >75 test keeps the counter from going negative on a just-pressed frame, when
                // it holds only one frame's time.
                if (pressedLeftMs > 75)
                    pressedLeftMs -= 75;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Left;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.right) || Input.GamePadRightJustPressed || pressedRightMs > 200)
            {
                if (pressedRightMs > 75)
                    pressedRightMs -= 75;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Right;
            }
            // Down fires above 150 ms and steps back 50 ms, so after its shorter initial delay it
            // repeats about every 50 ms.
            if (Input.KeyboardKeyJustPressed(playerKeys.down) || Input.GamePadDownJustPressed || pressedDownMs > 150)
            {
                if (pressedDownMs > 50)
                    pressedDownMs -= 50;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Down;
            }

            if (Input.KeyboardKeyJustPressed(playerKeys.changeVictim) || Input.GamePadYJustPressed)
            {
                return TetrisGrid.MoveTypes.ChangeVictim;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.rotate) || Input.GamePadLeftShoulderJustPressed || Input.GamePadAJustPressed)
            {
                return TetrisGrid.MoveTypes.Rotate;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.heal) || Input.GamePadXJustPressed)
            {
                return TetrisGrid.MoveTypes.Heal;
            }
            if (Input.KeyboardF1JustPressed)
            {
                return TetrisGrid.MoveTypes.Test;
            }

            // In the two-grid game type the second binding set is never read unless dualController
            // is set.
            if (game.gameSettings.gameType == GameSettings.GameTypes.gameTypeTwoGrids)
                return TetrisGrid.MoveTypes.None;

            return DualControllerUpdate(gameTime);
        }

        /// <summary>
        /// Follows the same scheme as Update, with separate counters and the same 200/75 and 150/50
        /// repeat timings, and returns None when nothing fires. Y, X and F1 are shared with the
        /// primary set.
        /// </summary>
        private TetrisGrid.MoveTypes DualControllerUpdate(GameTime gameTime)
        {
            int msDiff = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            elapsedGameMsRightStick += msDiff;

            if (Input.Keyboard.IsKeyDown(playerKeys.dualLeft) || Input.GamePadRightStickLeftPressed)
                pressedLeftMsRightStick += msDiff;
            else
                pressedLeftMsRightStick = 0;

            if (Input.Keyboard.IsKeyDown(playerKeys.dualRight) || Input.GamePadRightStickRightPressed)
                pressedRightMsRightStick += msDiff;
            else
                pressedRightMsRightStick = 0;

            if (Input.Keyboard.IsKeyDown(playerKeys.dualDown) || Input.GamePadRightStickDownPressed)
                pressedDownMsRightStick += msDiff;
            else
                pressedDownMsRightStick = 0;

            if (Input.KeyboardKeyJustPressed(playerKeys.dualDrop) || Input.GamePadRightStickUpJustPressed || Input.GamePadRightTriggerJustPressed)
            {
                SoundManager.PlayCue("Drop");
                return TetrisGrid.MoveTypes.Drop;
            }

            if (Input.KeyboardKeyJustPressed(playerKeys.dualLeft) || Input.GamePadRightStickLeftJustPressed || pressedLeftMsRightStick > 200)
            {
                if (pressedLeftMsRightStick > 75)
                    pressedLeftMsRightStick -= 75;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Left;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.dualRight) || Input.GamePadRightStickRightJustPressed || pressedRightMsRightStick > 200)
            {
                if (pressedRightMsRightStick > 75)
                    pressedRightMsRightStick -= 75;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Right;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.dualDown) || Input.GamePadRightStickDownJustPressed || pressedDownMsRightStick > 150)
            {
                if (pressedDownMsRightStick > 50)
                    pressedDownMsRightStick -= 50;

                SoundManager.PlayCue("Click");

                return TetrisGrid.MoveTypes.Down;
            }

            if (Input.KeyboardKeyJustPressed(playerKeys.dualChangeVictim) || Input.GamePadYJustPressed)
            {
                return TetrisGrid.MoveTypes.ChangeVictim;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.dualRotate) || Input.GamePadRightShoulderJustPressed || Input.GamePadBJustPressed)
            {
                return TetrisGrid.MoveTypes.Rotate;
            }
            if (Input.KeyboardKeyJustPressed(playerKeys.heal) || Input.GamePadXJustPressed)
            {
                return TetrisGrid.MoveTypes.Heal;
            }
            if (Input.KeyboardF1JustPressed)
            {
                return TetrisGrid.MoveTypes.Test;
            }

            return TetrisGrid.MoveTypes.None;
        }

        /// <summary>
        /// Swaps only the primary left and right keys; the dual bindings and all gamepad directions
        /// stay as they were, and a second call restores the original mapping.
        /// </summary>
        public override void ReverseKeys()
        {
            Keys swap = playerKeys.left;
            playerKeys.left = playerKeys.right;
            playerKeys.right = swap;
        }

        public override void UpdateRumble(GameTime gameTime)
        {
            Input.currentGamePad = (PlayerIndex)controllerNumber;
            Input.UpdateRumble(gameTime);
        }

        public override void Rumble(int msToRumble, float left, float right)
        {
            Input.currentGamePad = (PlayerIndex)controllerNumber;
            Input.RumbleGamePad(msToRumble, left, right);
        }
    }
}
