using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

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
        /// Frames an Animate menu entry blinks before it acts.
        /// </summary>
        protected const int Blink = 30;

        /// <summary>
        /// Presses and releases a key, then waits the given frames more (Blink for an Animate
        /// entry).
        /// </summary>
        protected void Press(Keys key, int wait = 0)
        {
            Frame(key);
            Frames(1 + wait);
        }

        /// <summary>
        /// Waits out the intro text until the title runs.
        /// </summary>
        protected void ToTitle()
        {
            Until(() => Main.Sequence == SequenceState.GameOver, 400);
        }

        /// <summary>
        /// Starts a level the way the menu's entries do, then plays through its start pages.
        /// </summary>
        protected void StartLevel(int world, int subworld)
        {
            Main.NewGame(world, subworld, false);
            Main.GameMenu = false;
            ToPlay();
        }

        protected int Lives { get { return Member<int>(Main, "Lives"); } }

        /// <summary>
        /// Puts the clown and the princess past the goal line on the ground.
        /// </summary>
        protected void ToGoal()
        {
            Main.player.X = 11800;
            Main.balloon[0].X = 11800;
            Main.balloon[0].Y = 599;
        }

        /// <summary>
        /// Presses A on each page of a level's start, the chapter page and the lives page, until
        /// play begins.
        /// </summary>
        protected void ToPlay()
        {
            for (int i = 0; Main.Sequence != SequenceState.Playing; i++)
            {
                Assert.True(i < 1000, "play did not begin");
                Frame(i % 2 == 0 ? Keys.Space : Keys.None);
            }
        }

        /// <summary>
        /// Puts a map of the test's own in place of one of the game's while the action runs.
        /// </summary>
        protected static void WithMap(string name, int width, Func<int, int, byte> tile, Action action)
        {
            string path = Path.Combine("Content", "Maps", name);
            byte[] original = File.ReadAllBytes(path);
            byte[] map = new byte[4 + width * 15];
            map[0] = (byte)width;
            map[1] = (byte)(width >> 8);
            map[2] = 15;
            for (int y = 0; y < 15; y++)
                for (int x = 0; x < width; x++)
                    map[4 + y * width + x] = tile(x, y);
            File.WriteAllBytes(path, map);
            try { action(); }
            finally { File.WriteAllBytes(path, original); }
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
