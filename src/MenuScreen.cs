using System;
using System.Collections.Generic;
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
    This file — MenuScreen.cs — includes the MenuScreen class of
    GameScreen Game State used by Game1.cs. It's for creating and
    managing a list of menu entries. The various GameScreen subcl-
    asses will deriive and extend this class. Personally, I use this mostly
    as manager for UI stuff in the game like controller sensitivity 
    and preference settings and what not.
*/

    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Entries are read by index everywhere below, so the list must hold at least one entry and
        /// at least one that is not Disabled, or the skip loops never end.
        /// </summary>
        List<MenuItem> menuEntries = new List<MenuItem>();
        /// <summary>
        /// Derived screens may set this, but it must point at a valid entry and not one that is
        /// Disabled.
        /// </summary>
        protected int selectedEntry = 0;
        /// <summary>
        /// Countdown in frames after an Animate entry is chosen; while above zero input is ignored
        /// and the entry blinks.
        /// </summary>
        int selecting = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuItem> MenuEntries
        {
            get { return menuEntries; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        protected MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromMilliseconds(250);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // During the countdown all input is swallowed; OnSelectEntry runs on the frame the
            // count reaches 1, about 30 frames after the press.
            if (selecting > 0)
            {
                if (selecting == 1) { OnSelectEntry(selectedEntry); }
                selecting--;
                return;
            }
            // Decrease the slider value?
            if (input.GoLeft && (menuEntries[selectedEntry].SelectType == MenuSelectType.Slider))
            {
                // GoLeft is a held state, so a held key steps 0.25 every frame; at 60 frames a
                // second that is 15 units a second.
                menuEntries[selectedEntry].Value -= 0.25f;
                if (menuEntries[selectedEntry].Value < 0) { menuEntries[selectedEntry].Value = 0; }
                OnChangeSliderValue(selectedEntry);
                return;
            }
            // Increase the slider value?
            else if (input.GoRight && (menuEntries[selectedEntry].SelectType == MenuSelectType.Slider))
            {
                menuEntries[selectedEntry].Value += 0.25f;
                // Slider values are clamped to 0..100 on both sides.
                if (menuEntries[selectedEntry].Value > 100) { menuEntries[selectedEntry].Value = 100; }
                OnChangeSliderValue(selectedEntry);
                return;
            }
            // Move to the previous menu entry?
            else if (input.MenuUp)
            {
                // Skips Disabled entries and wraps from the top to the last entry.
                do
                {
                    selectedEntry--;
                    if (selectedEntry < 0) selectedEntry = menuEntries.Count - 1;
                } while (menuEntries[selectedEntry].SelectType == MenuSelectType.Disabled);
                ScreenManager.SoundBank.PlayCue("inflate");
            } // Move to the next menu entry?
            // This is an if rather than else-if, so Up and Down in the same frame both move, and
            // select can still follow a move.
            if (input.MenuDown)
            {
                do
                {
                    selectedEntry++;
                    if (selectedEntry >= menuEntries.Count) selectedEntry = 0;
                } while (menuEntries[selectedEntry].SelectType == MenuSelectType.Disabled);
                ScreenManager.SoundBank.PlayCue("inflate");
            } // Accept or cancel the menu?
            if (input.MenuSelect)
            {
                if (menuEntries[selectedEntry].SelectType == MenuSelectType.Animate)
                {
                    ScreenManager.SoundBank.PlayCue("pop");
                    // Starting the countdown delays OnSelectEntry so the pop cue and blink show
                    // first; Immediate entries skip this.
                    selecting = 30;
                    return;
                }
                else if (menuEntries[selectedEntry].SelectType == MenuSelectType.Immediate)
                {
                    OnSelectEntry(selectedEntry);
                    return;
                }
                else if (menuEntries[selectedEntry].SelectType == MenuSelectType.Slider)
                {
                    // On a slider screen, pressing select on a slider row confirms the settings
                    // rather than choosing the row.
                    OnOk();
                    return;
                }
            }
            else if (input.MenuCancel) OnCancel();
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected abstract void OnSelectEntry(int entryIndex);

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected abstract void OnCancel();

        /// <summary>
        /// Handler for when the user has changed a setting.
        /// </summary>
        protected virtual void OnChangeSliderValue(int entryIndex) { }
        /// <summary>
        /// Called when select is pressed on a Slider entry; the default does nothing.
        /// </summary>
        protected virtual void OnOk() { }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Make the menu grow into place during transitions by scaling
            // the entries with the transition position.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 position = new Vector2(0f, viewportSize.Y * 0.65f);
            
           
            // transitionScale goes from 0 to 1 as the screen transitions on, so entries grow from
            // nothing to full size.
            float transitionScale = 1 - TransitionPosition;
            float scale;
            // The minimum starts at 1280 by 720 and the far corner at zero, so the first entry
            // always replaces both.
            Vector2 minimum = new Vector2(1280, 720), position2 = new Vector2(0f, 0f);
            bool hasSlider = false;
            for(int i=0; i < menuEntries.Count; i++)
            {
                if(menuEntries[i].SelectType == MenuSelectType.Slider) { hasSlider = true; }
            }
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // The first pass only measures the entries to build a bounding box; nothing is
                // drawn in it.
                Vector2 size = ScreenManager.menuFont.MeasureString(menuEntries[i].Name) * transitionScale;
                position.X = (viewportSize.X - size.X) / 2;
                if(position.X < minimum.X) { minimum.X = position.X; }
                if ((position.Y - (size.Y / 2)) < minimum.Y) { minimum.Y = position.Y - (size.Y / 2); }
                if ((position.X + size.X) > position2.X) { position2.X = position.X + size.X; }
                if ((position.Y + (size.Y / 2)) > position2.Y) { position2.Y = position.Y + (size.Y / 2); }
                position.Y += ScreenManager.menuFont.LineSpacing * transitionScale;
            }
            // Kinda hate using magic numbers outside this method but whatever
            if (hasSlider)
            {
                // Slider menus widen the box by 24 on each side to leave room for the value
                // column.
                position2.X = position2.X + 24; minimum.X = minimum.X - 24;
            }
            // After this, position2 holds the box width and height, not its far corner.
            position2 = position2 - minimum;


            // Darken down any other screens that were drawn beneath the popup.
            if (game.mainScreen.GameStarted) ScreenManager.FadeBackBufferToBlack(spriteBatch,180);

            // The background includes a border somewhat larger than the text itself.

             Rectangle backgroundRectangle = new Rectangle((int)minimum.X, (int)minimum.Y, (int)position2.X, (int)position2.Y);

             // Padding of a third of the size is split evenly, half before and half after the text
             // on each axis.
             int hPad = (int)(.33f * backgroundRectangle.Width);
             int vPad = (int)(.33f * backgroundRectangle.Height);

             backgroundRectangle.X -= hPad/2;
             backgroundRectangle.Y -= vPad/2;
             backgroundRectangle.Width += hPad;
             backgroundRectangle.Height += vPad;

             ScreenManager.DrawFrameRectangle(spriteBatch, backgroundRectangle, Color.White, Color.Black
                 );

            // Draw each menu entry in turn.
            position.Y = viewportSize.Y * 0.65f;
            for (int i = 0; i < menuEntries.Count; i++)
            {
                
                Color color = Color.White;
                if (menuEntries[i].SelectType == MenuSelectType.Disabled)
                {
                    color = Color.DarkRed;
                }
                // Each entry is to be centered horizontally.
                scale = transitionScale;
                if (i == selectedEntry)
                {

                    if (!hasSlider){
                    // The selected entry is yellow, and has a subtle
                    // pulsating size animation.
                    double time = gameTime.TotalGameTime.TotalSeconds;
                    float pulsate = (float)Math.Sin(time * 6) + 1;
                    scale = transitionScale + pulsate * 0.05f;
                    }
                    color = Color.Yellow;
                }
                // Bit 4 of the countdown toggles every four frames, which makes the chosen entry
                // blink while selecting.
                if(i != selectedEntry || (selecting & 4) == 0)
                {
                Vector2 size = ScreenManager.menuFont.MeasureString(menuEntries[i].Name);
                // The origin is in unscaled text pixels, since DrawString scales it too.
                Vector2 textOrigin = new Vector2(0,size.Y/2);
                size = size * scale;
                // With sliders, names are left aligned 20 in from the frame and values are drawn
                // 60 from its right edge.
                if (hasSlider == true) { position.X = backgroundRectangle.X + 20; }
                else { position.X = (viewportSize.X - size.X) / 2; }
                
                // Draw text, centered on the middle of each line.
               spriteBatch.DrawString(ScreenManager.menuFont, menuEntries[i].Name, position, color, 0, textOrigin, scale, SpriteEffects.None, 0);
               if (hasSlider == true)
               {
                   position.X = backgroundRectangle.X + backgroundRectangle.Width - 60;
                   spriteBatch.DrawString(ScreenManager.menuFont, ((int)menuEntries[i].Value).ToString(), position, color, 0, textOrigin, scale, SpriteEffects.None, 0);
               }
                }
                // Lines advance with transitionScale too, so spacing grows with the transition just
                // as in the measuring pass.
                position.Y += ScreenManager.menuFont.LineSpacing * transitionScale;
         }
            if (hasSlider == true) {
                // The hint lines and icons use fixed positions around y 570 to 636, which suits a
                // 1280 by 720 screen.
                game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Press Up/Down to Select Setting",0, 570, 1f, Color.LightGreen);
                game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Press Left/Right to Adjust Setting", 0, 600, 1f, Color.LightGreen);
                spriteBatch.Draw(game.mainScreen.textureClowns
                            , new Rectangle(500, 636, 32, 32)
                            , new Rectangle(864, 48, 48, 48)
                            , Color.White);
                        game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Accept", 540, 636, 1f, Color.LightGreen);
                spriteBatch.Draw(game.mainScreen.textureClowns
                            , new Rectangle(660, 636, 32, 32)
                            , new Rectangle(480, 48, 48, 48)
                            , Color.White);
                        game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Cancel ", 700, 636, 1f, Color.LightGreen);
            } else {
                spriteBatch.Draw(game.mainScreen.textureClowns
                            , new Rectangle(520, 636, 32, 32)
                            , new Rectangle(864, 48, 48, 48)
                            , Color.White);
                        game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Select", 560, 636, 1f, Color.LightGreen);
                spriteBatch.Draw(game.mainScreen.textureClowns
                            , new Rectangle(660, 636, 32, 32)
                            , new Rectangle(480, 48, 48, 48)
                            , Color.White);
                        game.mainScreen.DrawSString(spriteBatch,ScreenManager.menuFont, "Back ", 700, 636, 1f, Color.LightGreen);
            }
            }
        #endregion
    }
}
