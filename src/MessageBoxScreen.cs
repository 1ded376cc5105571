using System;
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
    This file — MessageBoxScreen.cs — includes the MessageBoxScreen used by
    Game1.cs. Umm well, it's a message box for displaying text.
*/

    /// <summary>
    /// A popup message box screen, used to display a message until
    /// the player presses Start.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The text is measured in Draw to place the second line, so changing it moves the box
        /// layout.
        /// </summary>
        const string usageText = "Press <Start> to Continue";
        string message;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MessageBoxScreen()
        {
            // A quarter second fade-in; TransitionAlpha drives both the text colour and the frame
            // opacity below.
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
        }

        public void NewMessage(string message)
        {
            // Draw measures this string, so a message box must get NewMessage before it is shown;
            // a null message would fail in MeasureString.
            this.message = message;

            // So when Menu Screen is thusly deactived, fade to game screen—
            game.mainScreen.GameMenu = true;
            // Setting the state directly restarts the fade-in each time a new message arrives,
            // even if the box is already showing.
            ScreenState = ScreenState.TransitionOn;
        }
        #endregion




        #region Handle Input

        /// <summary>
        /// Responds to user input, closing the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Only Start or Enter closes the box; A, B or Back do nothing here.
            if (input.MenuStart)
            {
                // Strategically stop from displaying main game on screen in Transition before going back to Menu
                if(game.mainMenuScreen.ScreenState == ScreenState.Disabled) { game.mainScreen.GameMenu = false; }
                // The box hides itself by state; it is not removed, so NewMessage can reuse it
                // later.
                ScreenState = ScreenState.Disabled;
            }
        }

        #endregion


        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(spriteBatch, TransitionAlpha * 2/ 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Width and height both come from the same viewport; the second read is equivalent to
            // viewport.Height.
            Vector2 viewportSize = new Vector2(viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            Vector2 textSize = ScreenManager.menuFont.MeasureString(message);
            Vector2 usageSize = ScreenManager.menuFont.MeasureString(usageText);

            // The message is centred, then lifted by half the usage line height so the two lines
            // together sit about centred.
            Vector2 textPosition = (viewportSize - textSize) / 2;
            textPosition.Y = textPosition.Y - (usageSize.Y / 2f);

            Vector2 usagePosition = (viewportSize - usageSize) / 2;
            // The usage line starts 1.1 message heights below the message top, leaving a 10% gap
            // between the lines.
            usagePosition.Y = textPosition.Y + (textSize.Y * 1.1f);

            // Both text lines fade in with the screen through the alpha channel.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)Math.Min(usagePosition.X,textPosition.X), 
                                          (int)textPosition.Y,
                                          (int)Math.Max(usageSize.X,textSize.X),
                                          (int)((textSize.Y * 1.1f) + usageSize.Y)
                                            );
            // Growing by 10% on each side adds 20% overall; for a 300 by 100 box the result is 360
            // by 120, moved 30 left and 10 up.
            backgroundRectangle.X -= (int)(.1f * backgroundRectangle.Width);
            backgroundRectangle.Y -= (int)(.1f * backgroundRectangle.Height);
            backgroundRectangle.Width += (int)(.2f * backgroundRectangle.Width);
            backgroundRectangle.Height += (int)(.2f * backgroundRectangle.Height);

            // Frame opacity scales with the fade: at full alpha 255 the border alpha is 192 and
            // the fill alpha 232.
            ScreenManager.DrawFrameRectangle(spriteBatch, backgroundRectangle, 
                new Color(128, 128, 128, (int)(192.0f * TransitionAlpha / 255.0f)), new Color(0, 0, 0, (int)(232.0f * TransitionAlpha / 255.0f)));

            // Draw the messageBoxScreen.
            spriteBatch.DrawString(ScreenManager.menuFont, message, textPosition, color);
            spriteBatch.DrawString(ScreenManager.menuFont, usageText, usagePosition, color);
        }

        #endregion
    }
}
