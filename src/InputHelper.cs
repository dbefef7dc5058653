/*
 * Keeps current and previous snapshots of the four gamepads and the keyboard, so callers can
 * detect the frame an input changes rather than just whether it is down. Update must run exactly
 * once per frame before any query: it shifts each current state into the last slot and then polls.
 * A second call in the same frame makes last equal current and hides every new press.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace BatLBlocks
{
    public static class InputHelper
    {
        public static GamePadState[] GamePadState = new GamePadState[4];
        public static GamePadState[] LastGamePadState = new GamePadState[4];
        public static KeyboardState KeyboardState, LastKeyboardState;

        public static bool IsNewButtonPress(PlayerIndex index, Buttons button)
        {
            // True only on the first frame a button is down; index must be a PlayerIndex, whose
            // four values fit the four-slot arrays.
            return GamePadState[(int)index].IsButtonDown(button) && LastGamePadState[(int)index].IsButtonUp(button);
        }

        public static bool IsNewButtonPressAnyController(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                if (GamePadState[i].IsButtonDown(button) && LastGamePadState[i].IsButtonUp(button))
                    return true;
            }

            return false;
        }

        public static bool IsNewKeyPress(Keys key)
        {
            return KeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }

        public static bool DidThumbstickPassThreshold(PlayerIndex index, Thumbstick thumbstick, ThumbstickAxis axis, float threshold)
        {
            Vector2 lastStickPos = Vector2.Zero;
            Vector2 stickPos = Vector2.Zero;

            if (thumbstick == Thumbstick.Left)
            {
                lastStickPos = LastGamePadState[(int)index].ThumbSticks.Left;
                stickPos = GamePadState[(int)index].ThumbSticks.Left;
            }
            else
            {
                lastStickPos = LastGamePadState[(int)index].ThumbSticks.Right;
                stickPos = GamePadState[(int)index].ThumbSticks.Right;
            }

            float lastThumbstickPos = 0.0f;
            float thumbstickPos = 0.0f;
            if (axis == ThumbstickAxis.X)
            {
                lastThumbstickPos = lastStickPos.X;
                thumbstickPos = stickPos.X;
            }
            else
            {
                lastThumbstickPos = lastStickPos.Y;
                thumbstickPos = stickPos.Y;
            }

            // A negative threshold tests a downward crossing, otherwise an upward one; both
            // comparisons are strict, so landing exactly on the threshold does not count. Example:
            // threshold 0.5, last X 0.3, now 0.7 gives true; threshold -0.5, last Y -0.2, now -0.6
            // gives true.
            if (threshold < 0)
                return ((lastThumbstickPos > threshold) && (thumbstickPos < threshold));

            return ((lastThumbstickPos < threshold) && (thumbstickPos > threshold));
        }

        public static void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                LastGamePadState[i] = GamePadState[i];
                GamePadState[i] = GamePad.GetState((PlayerIndex)i);
            }

            LastKeyboardState = KeyboardState;
            KeyboardState = Keyboard.GetState();
        }
    }
}
