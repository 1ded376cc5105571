using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGame
{
    public abstract class GameScreen
    {
        TimeSpan transitionOnTime = TimeSpan.Zero;
        /// <summary>
        /// Starts at 1 so a new screen begins fully transparent.
        /// </summary>
        float transitionPosition = 1;

        public Game1 game;

        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch);

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte TransitionAlpha
        {
            // Linear map: position 0.25 gives 255 - 63.75, truncated to 191.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            set 
            { 
                screenState = value;
                // Reentering TransitionOn restarts the fade from fully off; other states leave the
                // position as it is.
                if (screenState == ScreenState.TransitionOn)
                {
                    transitionPosition = 1;
                }
            }
        }
        ScreenState screenState = ScreenState.TransitionOn;

        public bool IsVisible
        {
            get { return ((screenState == ScreenState.TransitionOn) ||
                          (screenState == ScreenState.Visible)); }
        }

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            set { screenManager = value; }
        }
        ScreenManager screenManager;

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
            if (screenState == ScreenState.TransitionOn)
            {
                // Checked first so a zero duration never reaches the division below.
                if (transitionOnTime.TotalMilliseconds == 0)
                {
                    // If the screen has a zero transition time, it is 
                    // always Active.
                    transitionPosition = 0;
                }
                else
                {
                    // Otherwise the screen should transition on and become active.
                    transitionPosition -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / (float)transitionOnTime.TotalMilliseconds;
                }

                // Did the screen finish the transition?
                if (transitionPosition <= 0)
                {
                    // The last step can undershoot below zero; clamping keeps the alpha at 255
                    // instead of wrapping the byte cast.
                    transitionPosition = 0;
                    screenState = ScreenState.Visible;
                }
            }
        }
        public virtual void HandleInput(InputState input) { }
    }
}
