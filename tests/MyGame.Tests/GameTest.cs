using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace MyGame.Tests
{
    /// <summary>
    /// Each test starts a new Game1 through its own Initialize, then drives it frame by frame as
    /// ScreenManager.Update does, with the keys the test holds.
    /// </summary>
    public abstract class GameTest
    {
        protected Game1 game;
        protected InputState input;
        GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000.0 / 60));

        protected void Play(Action test)
        {
            GameHost.Run(() =>
            {
                Guide.IsTrialMode = true;
                using (game = new Game1())
                {
                    game.RunOneFrame();
                    input = new InputState(game);
                    test();
                }
            });
        }

        protected MainScreen Main { get { return game.mainScreen; } }

        /// <summary>
        /// One frame: from the top of the stack down every screen updates, and the topmost visible
        /// one handles the input.
        /// </summary>
        protected void Frame(params Keys[] keys)
        {
            input.LastKeyboardState = input.CurrentKeyboardState;
            input.CurrentKeyboardState = new KeyboardState(keys);
            time.TotalGameTime += time.ElapsedGameTime;
            bool handled = false;
            for (int i = 4; i >= 0; i--)
            {
                GameScreen screen = game.screenManager.GetScreen(i);
                screen.Update(time, handled);
                if (!handled && screen.IsVisible)
                {
                    screen.HandleInput(input);
                    handled = true;
                }
            }
        }

        protected void Frames(int count, params Keys[] keys)
        {
            for (int i = 0; i < count; i++)
                Frame(keys);
        }

        /// <summary>
        /// Presses and releases a key, then waits out the 30-frame blink of an Animate entry.
        /// </summary>
        protected void Press(Keys key, int wait = 0)
        {
            Frame(key);
            Frames(1 + wait);
        }

        protected void Draw()
        {
            game.screenManager.Draw(time);
        }

        /// <summary>
        /// Frames until the condition holds; fails after the limit.
        /// </summary>
        protected int Until(Func<bool> done, int limit, params Keys[] keys)
        {
            for (int i = 0; i < limit; i++)
            {
                if (done())
                    return i;
                Frame(keys);
            }
            throw new TimeoutException("not reached in " + limit + " frames");
        }

        protected List<string> Entries()
        {
            List<string> names = new List<string>();
            foreach (MenuItem item in Member<IList<MenuItem>>(game.mainMenuScreen, "MenuEntries"))
                names.Add(item.SelectType == MenuSelectType.Disabled ? "(" + item.Name + ")" : item.Name);
            return names;
        }

        protected int Selected { get { return Member<int>(game.mainMenuScreen, "selectedEntry"); } }

        protected static T Member<T>(object target, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                    return (T)field.GetValue(target);
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                    return (T)property.GetValue(target);
            }
            throw new MissingMemberException(name);
        }
    }
}
