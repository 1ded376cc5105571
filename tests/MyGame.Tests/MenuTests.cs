/*
 * Drives the title's main menu and its submenus through GameTest's frame driver, checking entry
 * lists, wrap-around selection, sliders, trial-mode gates and message boxes. Each test runs inside
 * Play, which builds a fresh Game1 in trial mode on GameHost's thread; WithMap puts back any map
 * file a test swaps. The key sequences rely on the selection starting at entry 0 and on Press
 * releasing its key, since a held key does not act again. Entries that blink need Blink frames
 * before their effect shows.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace MyGame.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void StartOnTheTitleOpensTheMainMenu()
        {
            Play(() =>
            {
                ToTitle();
                game.HaveActiveIndex = true;
                Press(Keys.Enter);
                Assert.True(game.mainMenuScreen.IsVisible);
                Assert.True(Main.GameMenu);
                List<string> entries = Entries();
                // Play forces trial mode, so the fourth entry offers the unlock; only the start of
                // the Exit entry's text is checked.
                Assert.Equal(new[] { "Start New Game", "Game Options", "Music Credits", "Unlock Full Game" }, entries.GetRange(0, 4));
                Assert.StartsWith("Exit", entries[4]);
                Draw();

                // Selection wraps: Up from entry 0 lands on the last entry, Exit at 4, and Down
                // from there returns to 0.
                Press(Keys.Up);
                Assert.Equal(4, Selected);
                Press(Keys.Down);
                Assert.Equal(0, Selected);

                Press(Keys.Escape);
                Assert.Equal(ScreenState.Disabled, game.mainMenuScreen.ScreenState);
                Assert.False(Main.GameMenu);
                Assert.False(game.HaveActiveIndex);
            });
        }

        [Fact]
        public void OptionsSlidersSetTheVolumesAndCancelPutsThemBack()
        {
            Play(() =>
            {
                ToTitle();
                // Enter opens the main menu from the title, and Down then Enter opens Game Options
                // at entry 1 with Sound Volume selected.
                Press(Keys.Enter);
                Press(Keys.Down);
                Press(Keys.Enter);
                Assert.Equal(new[] { "Sound Volume", "Music Volume" }, Entries());
                Draw();

                // A held key moves a slider 0.25 per frame, as the 40-frame step below bears out
                // (40 × 0.25 = 10): 200 frames of Left take the default 33.3 to 0, and 500 of
                // Right reach the cap at 100.
                Frames(200, Keys.Left);
                Assert.Equal(0f, game.screenManager.GetSoundVolume());
                Frames(500, Keys.Right);
                Assert.Equal(100f, game.screenManager.GetSoundVolume(), 3);
                Press(Keys.Enter);
                Assert.Equal("Start New Game", Entries()[0]);
                Assert.Equal(100f, game.screenManager.GetSoundVolume(), 3);

                // A second visit changes the music slider and then cancels, to check that Escape
                // restores the value the page opened with and leaves the sound slider alone.
                float music = game.screenManager.GetSongVolume();
                Press(Keys.Down);
                Press(Keys.Enter);
                Press(Keys.Down);
                Frames(40, Keys.Left);
                Assert.Equal(music - 10, game.screenManager.GetSongVolume(), 3);
                Assert.Equal(100f, game.screenManager.GetSoundVolume(), 3);
                Press(Keys.Escape);
                Assert.Equal(music, game.screenManager.GetSongVolume(), 3);
                Assert.Equal("Start New Game", Entries()[0]);
            });
        }

        [Fact]
        public void MusicCreditsGoBackToTheTitleWithAOrStart()
        {
            Play(() =>
            {
                ToTitle();
                Press(Keys.Enter);
                Press(Keys.Down);
                Press(Keys.Down);
                // A held since before the page opened does not count: it must be pressed anew.
                Frame(Keys.Enter);
                // Blink + 3 frames let the entry finish blinking and open the credits page while
                // Space stays held from before; the page must stay open.
                Frames(Blink + 3, Keys.Space);
                Assert.Equal(SequenceState.AboutMusic1, Main.Sequence);
                Assert.Equal(ScreenState.Disabled, game.mainMenuScreen.ScreenState);
                Draw();
                // A key-free frame releases Space, so the next press counts as new and leaves the
                // page without starting a game.
                Frame();
                Press(Keys.Space);
                Assert.False(Main.GameStarted);
                ToTitle();

                Press(Keys.Enter);
                Press(Keys.Down);
                Press(Keys.Down);
                Press(Keys.Enter, Blink);
                Press(Keys.Enter);
                Assert.NotEqual(SequenceState.AboutMusic1, Main.Sequence);
                Assert.Equal(ScreenState.Disabled, game.mainMenuScreen.ScreenState);
            });
        }

        [Fact]
        public void UnlockAsksASignedInControllerToSignIn()
        {
            Play(() =>
            {
                ToTitle();
                Press(Keys.Enter);
                // Two Ups from entry 0 wrap to Exit and then reach Unlock Full Game at 3; without
                // an active controller, choosing it opens no message.
                Press(Keys.Up);
                Press(Keys.Up);
                Press(Keys.Enter, Blink);
                Assert.Equal(ScreenState.Disabled, game.messageBoxScreen.ScreenState);

                // Once a controller is active, the unlock asks for sign-in and gives the active
                // index up, and trial mode stays on.
                game.HaveActiveIndex = true;
                Press(Keys.Enter, Blink);
                Assert.True(game.messageBoxScreen.IsVisible);
                Assert.Contains("sign into", Member<string>(game.messageBoxScreen, "message"));
                Assert.False(game.HaveActiveIndex);
                Assert.True(Guide.IsTrialMode);
            });
        }

        [Fact]
        public void ExitEndsTheRun()
        {
            Play(() =>
            {
                bool exiting = false;
                game.Exiting += (sender, e) => exiting = true;
                ToTitle();
                Press(Keys.Enter);
                Press(Keys.Up);
                // One Up from entry 0 wraps to Exit; after its blink, one frame of the game's own
                // loop runs before the check.
                Press(Keys.Enter, Blink);
                game.RunOneFrame();
                Assert.True(exiting);
            });
        }

        [Fact]
        public void NewGameListsTheChaptersReached()
        {
            Play(() =>
            {
                ToTitle();
                Press(Keys.Enter);
                Press(Keys.Enter);
                Assert.Equal(new[] { "Chapter 1", "(Chapter 2)", "(Chapter 3)", "(Chapter 4)", "Extras..." }, Entries());
                // Down from Chapter 1 skips the three disabled chapters and lands on Extras at 4,
                // then wraps back to 0.
                Press(Keys.Down);
                Assert.Equal(4, Selected);
                Press(Keys.Down);
                Assert.Equal(0, Selected);
                Press(Keys.Enter);
                Assert.Equal(new[] { "Chapter 1-1", "(Chapter 1-2)", "(Chapter 1-3)", "(Chapter 1-4)" }, Entries());
                Press(Keys.Escape);
                Assert.Equal("Chapter 1", Entries()[0]);
                Press(Keys.Escape);
                Assert.Equal("Start New Game", Entries()[0]);

                // BestSubWorld is indexed from 0, so [3] is chapter 4; with BestWorld 4 every
                // chapter opens, and chapter 4 lists exactly its two reached subchapters.
                Main.BestWorld = 4;
                Main.BestSubWorld[3] = 2;
                Press(Keys.Enter);
                Assert.Equal(new[] { "Chapter 1", "Chapter 2", "Chapter 3", "Chapter 4", "Extras..." }, Entries());
                Press(Keys.Up);
                Press(Keys.Up);
                Press(Keys.Enter);
                Assert.Equal(new[] { "Chapter 4-1", "Chapter 4-2" }, Entries());
                Press(Keys.Escape);
                // After Escape the selection is back at entry 0, so one Up wraps to Extras.
                Press(Keys.Up);
                Press(Keys.Enter);
                Assert.Equal("Balloon Practice Field", Entries()[0]);
                Press(Keys.Escape);
                Assert.Equal("Chapter 1", Entries()[0]);
            });
        }

        [Fact]
        public void ExtrasNeedTheFullGame()
        {
            Play(() =>
            {
                ToTitle();
                Press(Keys.Enter);
                Press(Keys.Enter);
                Press(Keys.Up);
                Press(Keys.Enter);
                foreach (int entry in new[] { 0, 1, 2 })
                {
                    // In trial mode each extra answers with the unlock message; only the first two
                    // blink before acting, so the third needs no Blink wait.
                    Press(Keys.Enter, entry < 2 ? Blink : 0);
                    Assert.True(game.messageBoxScreen.IsVisible);
                    Assert.Contains("unlock the full game", Member<string>(game.messageBoxScreen, "message"));
                    Press(Keys.Enter);
                    Press(Keys.Down);
                }
                Assert.False(Main.GameStarted);

                Guide.IsTrialMode = false;
                Frame();
                Assert.Equal(new[] { "Balloon Practice Field", "Clown Practice Field", "'Rage Mode' (Original Game Release)" }, Entries());
                Press(Keys.Enter, Blink);
                // Balloon Practice Field opens a chapter intro for subworld 5; Clown Practice
                // Field, one entry below, uses 6.
                Assert.Equal(SequenceState.ChapterIntro, Main.Sequence);
                Assert.Equal(5, Member<int>(Main, "Subworld"));
                Draw();
                ToPlay();

                EndGameAndOpenExtras();
                Press(Keys.Down);
                Press(Keys.Enter, Blink);
                Assert.Equal(6, Member<int>(Main, "Subworld"));

                EndGameAndOpenExtras();
                Main.BestOldWorld = 2;
                // With three extras, Up from 0 wraps to 'Rage Mode' at 2; it opens its chapter
                // list without a blink.
                Press(Keys.Up);
                Press(Keys.Enter);
                Assert.Equal(new[] { "Chapter 1", "Chapter 2", "(Chapter 3)", "(Chapter 4)" }, Entries());
                // A 100-wide map replaces OMap_2_1.bin only while chapter 2 is chosen and loaded;
                // MapW of 100 then shows the level read that file.
                WithMap("OMap_2_1.bin", 100, (x, y) => y > 12 ? (byte)192 : (byte)0, () =>
                {
                    Press(Keys.Down);
                    Press(Keys.Enter, Blink);
                });
                Assert.True(Main.OldWorld);
                Assert.Equal(100, game.tileScreen.MapW);
                Assert.Equal(2, Member<int>(Main, "World"));
            });
        }

        /// <summary>
        /// Enter pauses, Up wraps to End Current Game and Enter with Blink ends it; the next
        /// presses open the menu, Start New Game and Extras.
        /// </summary>
        void EndGameAndOpenExtras()
        {
            Press(Keys.Enter);
            Press(Keys.Up);
            Press(Keys.Enter, Blink);
            Press(Keys.Enter);
            Press(Keys.Enter);
            Press(Keys.Up);
            Press(Keys.Enter);
        }

        [Fact]
        public void StartInPlayPausesTheGame()
        {
            Play(() =>
            {
                Main.NewGame(1, 1, false);
                Main.GameMenu = false;
                ToPlay();
                // Enter during play opens the menu in its pause form, and a frame later the music
                // is at 0.
                Press(Keys.Enter);
                List<string> entries = Entries();
                Assert.Equal("Return to Game", entries[0]);
                Assert.Equal("End Current Game", entries[entries.Count - 1]);
                Frame();
                Assert.Equal(0f, MediaPlayer.Volume);
                Draw();

                Press(Keys.Enter, Blink);
                Assert.Equal(ScreenState.Disabled, game.mainMenuScreen.ScreenState);
                Frame();
                Assert.True(MediaPlayer.Volume > 0);
                Assert.Equal(SequenceState.Playing, Main.Sequence);

                Press(Keys.Enter);
                // Up from entry 0 wraps to End Current Game; choosing it ends the game without
                // leaving a menu open.
                Press(Keys.Up);
                Press(Keys.Enter, Blink);
                Assert.False(Main.GameStarted);
                Assert.Equal(ScreenState.Disabled, game.mainMenuScreen.ScreenState);
            });
        }

        [Fact]
        public void AMessageShowsUntilStartAndALostControllerIsFreed()
        {
            Play(() =>
            {
                ToTitle();
                game.messageBoxScreen.NewMessage("Hello");
                Press(Keys.Space);
                Press(Keys.Escape);
                Assert.True(game.messageBoxScreen.IsVisible);
                Draw();
                Press(Keys.Enter);
                Assert.Equal(ScreenState.Disabled, game.messageBoxScreen.ScreenState);
                Assert.False(Main.GameMenu);

                // input.Update runs InputState's own polling instead of the keyboard states that
                // Frame sets; with an active index set, the test expects it to free the index and
                // report a disconnect.
                game.HaveActiveIndex = true;
                input.Update();
                Assert.False(game.HaveActiveIndex);
                Assert.True(game.messageBoxScreen.IsVisible);
                Assert.Equal("Controller Disconnect Detected", Member<string>(game.messageBoxScreen, "message"));
            });
        }
    }
}
