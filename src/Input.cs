/*
 * Turns the keyboard and gamepad states held by InputHelper into the named controls the game reads
 * each frame. The Pressed members are level tests on the chosen pad's current state. The
 * JustPressed members are edge tests that ask InputHelper whether a button went down this frame.
 * Most directions accept either the D-pad or the left thumbstick. currentGamePad is shared state
 * that picks the pad for every gamepad member and for rumble. RumbleGamePad starts a timed rumble,
 * and UpdateRumble has to run every frame with that frame's time so the motors are switched off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BatLBlocks.Helpers
{
    /// <summary>
    /// The players' controls, read from the states that InputHelper keeps for this and the last
    /// frame. The GamePad members read the pad chosen by currentGamePad.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Its integer value indexes both InputHelper.GamePadState and rumbleMsLeft, with One as 0.
        /// Changing it sends every gamepad member and both rumble methods to a different pad.
        /// </summary>
        public static PlayerIndex currentGamePad = PlayerIndex.One;

        /// <summary>
        /// Milliseconds of rumble left on each pad.
        /// </summary>
        static int[] rumbleMsLeft = new int[4];

        /// <summary>
        /// InputHelper.Update, called just before this each frame, has already moved the current
        /// states into the last ones and read the new ones, so nothing is kept twice.
        /// </summary>
        public static void Update()
        {
        }

        public static KeyboardState Keyboard
        {
            get { return InputHelper.KeyboardState; }
        }

        public static bool KeyboardKeyJustPressed(Keys key)
        {
            // True only on the frame the key changes from up to down, going by InputHelper's
            // comparison of this frame's state with the last one.
            return InputHelper.IsNewKeyPress(key);
        }

        public static bool KeyboardF1JustPressed
        {
            get { return InputHelper.IsNewKeyPress(Keys.F1); }
        }

        static bool GamePadButtonPressed(Buttons button)
        {
            // A level test, so it is true on every frame the button is held. The pad comes from
            // currentGamePad at the moment of the call.
            return InputHelper.GamePadState[(int)currentGamePad].IsButtonDown(button);
        }

        static bool GamePadButtonJustPressed(Buttons button)
        {
            return InputHelper.IsNewButtonPress(currentGamePad, button);
        }

        public static bool GamePadLeftPressed
        {
            // Either source is enough, so the D-pad and the stick together still read as a single
            // true.
            get { return GamePadButtonPressed(Buttons.DPadLeft) || GamePadButtonPressed(Buttons.LeftThumbstickLeft); }
        }

        public static bool GamePadRightPressed
        {
            get { return GamePadButtonPressed(Buttons.DPadRight) || GamePadButtonPressed(Buttons.LeftThumbstickRight); }
        }

        public static bool GamePadDownPressed
        {
            get { return GamePadButtonPressed(Buttons.DPadDown) || GamePadButtonPressed(Buttons.LeftThumbstickDown); }
        }

        /// <summary>
        /// The right-stick directions have no D-pad alternative, so only the stick counts.
        /// </summary>
        public static bool GamePadRightStickLeftPressed
        {
            get { return GamePadButtonPressed(Buttons.RightThumbstickLeft); }
        }

        public static bool GamePadRightStickRightPressed
        {
            get { return GamePadButtonPressed(Buttons.RightThumbstickRight); }
        }

        public static bool GamePadRightStickDownPressed
        {
            get { return GamePadButtonPressed(Buttons.RightThumbstickDown); }
        }

        public static bool GamePadLeftJustPressed
        {
            // Each of the two edge tests is checked on its own. If the D-pad and the stick go down
            // on different frames, each one gives a true on its own frame.
            get { return GamePadButtonJustPressed(Buttons.DPadLeft) || GamePadButtonJustPressed(Buttons.LeftThumbstickLeft); }
        }

        public static bool GamePadRightJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.DPadRight) || GamePadButtonJustPressed(Buttons.LeftThumbstickRight); }
        }

        public static bool GamePadDownJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.DPadDown) || GamePadButtonJustPressed(Buttons.LeftThumbstickDown); }
        }

        public static bool GamePadUpJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.DPadUp) || GamePadButtonJustPressed(Buttons.LeftThumbstickUp); }
        }

        public static bool GamePadAJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.A); }
        }

        public static bool GamePadBJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.B); }
        }

        public static bool GamePadXJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.X); }
        }

        public static bool GamePadYJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.Y); }
        }

        public static bool GamePadLeftShoulderJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.LeftShoulder); }
        }

        public static bool GamePadRightShoulderJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightShoulder); }
        }

        public static bool GamePadLeftTriggerJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.LeftTrigger); }
        }

        public static bool GamePadRightTriggerJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightTrigger); }
        }

        public static bool GamePadRightStickLeftJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightThumbstickLeft); }
        }

        public static bool GamePadRightStickRightJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightThumbstickRight); }
        }

        public static bool GamePadRightStickDownJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightThumbstickDown); }
        }

        public static bool GamePadRightStickUpJustPressed
        {
            get { return GamePadButtonJustPressed(Buttons.RightThumbstickUp); }
        }

        /// <summary>
        /// Vibrates currentGamePad for msToRumble; UpdateRumble stops it.
        /// </summary>
        public static void RumbleGamePad(int msToRumble, float left, float right)
        {
            // The motors start right away. The count set next replaces any time left rather than
            // adding to it: with 300 ms left, a call with 100 leaves 100.
            GamePad.SetVibration(currentGamePad, left, right);
            rumbleMsLeft[(int)currentGamePad] = msToRumble;
        }

        public static void UpdateRumble(GameTime gameTime)
        {
            int pad = (int)currentGamePad;
            // A pad at zero or below is skipped, so the stop is sent once, on the frame the count
            // crosses zero, and not on every frame after.
            if (rumbleMsLeft[pad] > 0)
            {
                // The elapsed time is cut to whole milliseconds. At 16.67 ms per frame that is 16,
                // so 100 ms becomes 4 after six frames and -12 after seven, and the motors stop on
                // the seventh frame.
                rumbleMsLeft[pad] -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (rumbleMsLeft[pad] <= 0)
                    GamePad.SetVibration(currentGamePad, 0, 0);
            }
        }
    }
}
