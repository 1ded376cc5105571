using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
namespace MyGame
{
/*
    This file — InputState.cs — includes the definition of the
    helper class InputState used by Game1.cs. The InputState
    collects info about keyboard and gamepad input.
*/
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
		// My helper to make a lot easier accessing various my gosh-awful-long named variables 
		Game1 game;

        // Current and previous keyboard state.
        public KeyboardState CurrentKeyboardState;
        /// <summary>
        /// The gamepad pair is only read from game.ActiveIndex, so before a player presses Start it
        /// holds whichever pad was polled last in the scan below.
        /// </summary>
        public GamePadState CurrentGamePadState;
        public KeyboardState LastKeyboardState;
        public GamePadState LastGamePadState;




        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState(Game1 game)
        {
			// My helper to more easily access stuff across classes
            this.game = game;
        }

        /// <summary>
        /// Menu Up
        /// </summary>
        public bool MenuUp
        {
            get
            {
                // Each menu action fires once per press: the key, D-pad or stick must be up on the
                // previous frame and down on this one, so holding does not repeat.
                return IsNewKeyPress(Keys.Up) ||
                       (CurrentGamePadState.DPad.Up == ButtonState.Pressed &&
                        LastGamePadState.DPad.Up == ButtonState.Released) ||
                       (CurrentGamePadState.ThumbSticks.Left.Y > 0.5f &&
                        LastGamePadState.ThumbSticks.Left.Y <= 0.5f);
            }
        }
        /// <summary>
        /// Menu Down
        /// </summary>
        public bool MenuDown
        {
            get
            {
                // The stick counts as Down only when Y crosses below -0.5 this frame, so resting
                // the stick past the threshold moves the menu just once.
                return IsNewKeyPress(Keys.Down) ||
                       (CurrentGamePadState.DPad.Down == ButtonState.Pressed &&
                        LastGamePadState.DPad.Down == ButtonState.Released) ||
                       (CurrentGamePadState.ThumbSticks.Left.Y < -0.5f &&
                        LastGamePadState.ThumbSticks.Left.Y >= -0.5f);
            }
        }
        /// <summary>
        /// Menu Start
        /// </summary>
        public bool MenuStart
        {
            get
            {
                // Enter also satisfies MenuSelect, so one Enter press can start and select in the
                // same frame if both are checked.
                return IsNewKeyPress(Keys.Enter) ||
                       (CurrentGamePadState.Buttons.Start == ButtonState.Pressed &&
                        LastGamePadState.Buttons.Start == ButtonState.Released);
            }
        }
        /// <summary>
        /// Menu Select (keyboard=[Enter], gamepad=[A] or [Start])
        /// </summary>
        public bool MenuSelect
        {
            get
            {
                // Start and Enter count as select as well as MenuStart, so a screen reading both
                // sees one press twice.
                return IsNewKeyPress(Keys.Enter) ||
                       (CurrentGamePadState.Buttons.A == ButtonState.Pressed &&
                        LastGamePadState.Buttons.A == ButtonState.Released) ||
                       (CurrentGamePadState.Buttons.Start == ButtonState.Pressed &&
                        LastGamePadState.Buttons.Start == ButtonState.Released);
            }
        }
        /// <summary>
        /// Menu Cancel (keyboard=[ESC] gamepad=Button.[B] or Button.[Back])
        /// </summary>
        public bool MenuCancel
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       (CurrentGamePadState.Buttons.B == ButtonState.Pressed &&
                        LastGamePadState.Buttons.B == ButtonState.Released) ||
                       (CurrentGamePadState.Buttons.Back == ButtonState.Pressed &&
                        LastGamePadState.Buttons.Back == ButtonState.Released);
            }
        }




        /// <summary>
        /// Game movement Left
        /// </summary>
		public bool GoLeft
        {
            get
            {
                // Unlike the menu properties, movement is a held state, true on every frame the
                // key is down or the stick is past 0.4, with no edge detection.
                if(CurrentKeyboardState.IsKeyDown(Keys.Left) || CurrentGamePadState.ThumbSticks.Left.X < -0.4f) 
                { return true; } else { return false; }
            }
        }

		/// <summary>
        /// Game movement Right
        /// </summary>
		public bool GoRight
        {
            get
            {
                if(CurrentKeyboardState.IsKeyDown(Keys.Right) || CurrentGamePadState.ThumbSticks.Left.X > 0.4f) 
                { return true; } else { return false; }
            }
        }

		/// <summary>
        /// Game movement Jump
        /// </summary>
		public bool GoJump
        {
            get
            {
                // Jump shares the A button with MenuSelect, but this one stays true while A is
                // held.
                if(CurrentKeyboardState.IsKeyDown(Keys.Space) || CurrentGamePadState.Buttons.A == ButtonState.Pressed) 
                { return true; } else { return false; }
            }
        }



        /// <summary>
        /// Detect look for controller.
        /// </summary>
        public void Update()
        {
			// 	Read and update keyboard states
            LastKeyboardState = CurrentKeyboardState;
            // Last must be copied before Current is overwritten, or IsNewKeyPress would compare a
            // frame with itself and never fire.
            CurrentKeyboardState = Keyboard.GetState();

			// 	Read and update gamepad states
            LastGamePadState = CurrentGamePadState;

            // Until a pad is chosen, every frame scans pads One to Four and takes the first
            // connected one pressing Start.
            if(game.HaveActiveIndex == false) {
                // Set this initially so will read gamepad1 first, then gamepad2, etc.
                game.ActiveIndex = PlayerIndex.One;
                // The loop ends either on a hit or after checking Four; with no hit ActiveIndex is
                // left at Four and CurrentGamePadState holds pad Four's state.
                while(true) { // Code repeats itself while(true)
                    CurrentGamePadState = GamePad.GetState(game.ActiveIndex);
                    if(CurrentGamePadState.IsConnected) { if(CurrentGamePadState.Buttons.Start == ButtonState.Pressed) { game.HaveActiveIndex = true; } }
                    // Checking Four before incrementing keeps ActiveIndex inside the four valid
                    // PlayerIndex values.
                    if((game.HaveActiveIndex == true) || (game.ActiveIndex == PlayerIndex.Four)) { break; } // Stop While loop
                    else { game.ActiveIndex++; } // Go to next activeindex, then loop
                }
            }
            // This also runs in the same frame a pad was just chosen, so the state is read again
            // and a disconnect is caught at once.
            if(game.HaveActiveIndex == true) {
                // Set only after a player started, then detect disconnects
                CurrentGamePadState = GamePad.GetState(game.ActiveIndex);
                // Clearing HaveActiveIndex sends the next frame back to the Start scan, so play
                // resumes only after some pad presses Start again.
                if(CurrentGamePadState.IsConnected == false) { game.HaveActiveIndex = false; game.messageBoxScreen.NewMessage("Controller Disconnect Detected"); }
            }
        }




        /// <summary>
        /// Helper for checking if a key was newly pressed during this update.
        /// </summary>
        bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key));
        }
        
    }
}
