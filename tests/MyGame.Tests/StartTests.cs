/*
 * Two xUnit tests check game start-up and the crash screen. The first runs the game through the
 * base class's Play, checks what start-up created, then waits through the intro, a GameOver phase
 * and the return to GameIntro. The second builds a CrashScreen inside GameHost.Run, runs one
 * frame, draws it into a render target and reads the pixels back.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace MyGame.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartRunsTheIntroThenTheTitleAndStartsAgain()
        {
            Play(() =>
            {
                // Initialize created the screens, the screen manager loaded the content and audio.
                Assert.IsType<BackgroundScreen>(game.screenManager.GetScreen(0));
                Assert.IsType<MessageBoxScreen>(game.screenManager.GetScreen(4));
                Assert.NotNull(game.screenManager.menuFont);
                Assert.NotNull(game.screenManager.SoundBank);
                Assert.NotNull(Main.textureClowns);
                Assert.Equal(SequenceState.GameIntro, Main.Sequence);
                Assert.False(Main.GameStarted);
                Draw();

                // The value Until returns, with 400 passed as its limit, must fall between 240 and
                // 260.
                Assert.InRange(Until(() => Main.Sequence != SequenceState.GameIntro, 400), 240, 260);
                Until(() => Main.Sequence == SequenceState.GameOver, 100);
                bool[] alive = new bool[32];
                int spawned = 0, popped = 0, lastView = 0;
                Until(() =>
                {
                    // Slot 0 is skipped. A balloon counts as spawned only when it turns from dead
                    // to alive, so one that stays alive over many calls counts once.
                    for (int i = 1; i < 32; i++)
                    {
                        if (Main.balloon[i].Alive && !alive[i]) spawned++;
                        alive[i] = Main.balloon[i].Alive;
                    }
                    // Fewer than 200 free particles is read as a pop in progress, so this counts
                    // calls, not separate pops.
                    if (Main.balloonPop.freeParticleCount < 200) popped++;
                    if (Main.Sequence == SequenceState.GameOver) lastView = game.tileScreen.ViewX;
                    return Main.Sequence == SequenceState.GameIntro;
                }, 6000);
                Assert.True(spawned > 20);
                Assert.True(popped > 0);
                // The last ViewX seen during GameOver must be 12288 - 1280 = 11008.
                Assert.Equal(12288 - 1280, lastView);
            });
        }

        [Fact]
        public void TheCrashScreenShowsTheException()
        {
            GameHost.Run(() =>
            {
                using (CrashScreen crash = new CrashScreen(new InvalidOperationException("boom")))
                {
                    crash.RunOneFrame();
                    Assert.NotNull(Member<SpriteFont>(crash, "font"));

                    // Draw the frame once more into a target that can be read back.
                    RenderTarget2D target = new RenderTarget2D(crash.GraphicsDevice, 1280, 720);
                    crash.GraphicsDevice.SetRenderTarget(target);
                    // Game.Draw is protected, so it is called through reflection with the
                    // NonPublic and Instance flags.
                    typeof(Game).GetMethod("Draw", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(crash, new object[] { new GameTime() });
                    crash.GraphicsDevice.SetRenderTarget(null);
                    Color[] pixels = new Color[1280 * 720];
                    target.GetData(pixels);
                    // The top-left pixel must be dark blue, and at least one pixel must be white.
                    Assert.Equal(Color.DarkBlue, pixels[0]);
                    Assert.Contains(Color.White, pixels);
                }
            });
        }
    }
}
