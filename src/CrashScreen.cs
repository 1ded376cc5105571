/*
 * Shows a fatal exception in a window of its own, run as a separate game: the constructor keeps
 * the exception and asks for a 1280x720 back buffer, LoadContent loads the menu font and creates
 * the sprite batch, and every Draw clears to dark blue and writes a heading, the exception message
 * and its stack trace.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public class CrashScreen : Game
    {
        private readonly Exception exception;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont font;

        public CrashScreen(Exception exception)
        {
            this.exception = exception;

            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
        }

        protected override void LoadContent()
        {
            font = Content.Load<SpriteFont>("Fonts/MenuFont");
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkBlue);

            spriteBatch.Begin();
            // Text lines sit at fixed 25-pixel steps down from (75, 75); the stack trace starts on
            // the line after its label, and its own line breaks come from the trace string.
            spriteBatch.DrawString(font, "*** Fatal Game Exception ***", new Vector2(75, 75), Color.White);
            spriteBatch.DrawString(font, string.Format("Exception: {0}", exception.Message), new Vector2(75, 100), Color.White);
            spriteBatch.DrawString(font, string.Format("Stack Trace:\n{0}", exception.StackTrace), new Vector2(75, 125), Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
