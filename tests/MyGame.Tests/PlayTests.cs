/*
 * Plays levels through GameTest's frame driver, checking movement, lives, the trial limit, narrow
 * maps and the volume mapping. Each test gets a fresh Game1 in trial mode from Play, and WithMap
 * swaps a map file only for the call it wraps.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace MyGame.Tests
{
    public class PlayTests : GameTest
    {
        [Fact]
        public void AChapterPlaysToItsGoalAndLoadsTheNext()
        {
            Play(() =>
            {
                ToTitle();
                Press(Keys.Enter);
                Press(Keys.Enter);
                Press(Keys.Enter);
                Press(Keys.Enter, Blink);
                Assert.Equal(SequenceState.ChapterIntro, Main.Sequence);
                Assert.True(Main.GameStarted);
                Assert.Equal("bigtop", MediaPlayer.Queue.ActiveSong.Name);
                Draw();
                Frame();
                Press(Keys.Space);
                Assert.Equal(SequenceState.ClownsLeft, Main.Sequence);
                Draw();
                Until(() => Main.Sequence == SequenceState.Intro, 200);
                Draw();
                Until(() => Main.Sequence == SequenceState.Playing, 400);
                Assert.True(Main.player.X < 192);

                int x = Main.player.X;
                // Thirty frames of Right move the clown over 100 pixels; standing on this ground,
                // his Y is 575.
                Frames(30, Keys.Right);
                Assert.True(Main.player.X > x + 100);
                Assert.Equal(575, Main.player.Y);
                // Y grows downward: a jump starts with negative VelY and takes Y under 540 within
                // 10 held frames.
                Frame(Keys.Space);
                Assert.Equal(Animation.Jumping, Main.player.AnimationState);
                Assert.True(Main.player.VelY < 0);
                Frames(10, Keys.Space);
                Assert.True(Main.player.Y < 540);
                Until(() => Main.player.OnGround, 100);
                Assert.Equal(575, Main.player.Y);
                // The counter falls about 17 per frame, close to the 16.7 ms step GameTest uses,
                // so after 40 or more frames from 120000 it must sit at or below 120000 - 17 * 40
                // = 119320.
                Assert.InRange(Main.BonusCount, 1, 120000 - 17 * 40);
                Draw();

                ToGoal();
                // Past the goal line the Goal sequence begins within 2 frames, and a frame later
                // lives read 6.
                Until(() => Main.Sequence == SequenceState.Goal, 2);
                Frame();
                Assert.Equal(6, Lives);
                Until(() => Main.Sequence == SequenceState.ChapterIntro, 400);
                Assert.Equal(2, Member<int>(Main, "Subworld"));
                Assert.Equal(2, Main.BestSubWorld[0]);
                Assert.Equal("skaters", MediaPlayer.Queue.ActiveSong.Name);
            });
        }

        [Fact]
        public void APoppedPrincessCostsALifeUntilTheLastReturnsToTheTitle()
        {
            Play(() =>
            {
                StartLevel(1, 1);
                // Popping the princess ends play at once; after the restart one life is gone and
                // play resumes at X 310 with her alive.
                Main.balloon[0].Pop();
                Frame();
                Assert.Equal(SequenceState.TooBad, Main.Sequence);
                Until(() => Main.Sequence == SequenceState.Playing, 500);
                Assert.Equal(4, Lives);
                Assert.Equal(310, Main.player.X);
                Assert.True(Main.balloon[0].Alive);

                // With the clown and the princess moved to 6500 for a frame, the next loss
                // restarts play at 6407 and the view starts beyond 5800.
                Main.player.X = 6500;
                Main.balloon[0].X = 6500;
                Frame();
                Main.balloon[0].Pop();
                Until(() => Main.Sequence == SequenceState.ClownsLeft, 200);
                Draw();
                Until(() => Main.Sequence == SequenceState.Playing, 500);
                Assert.Equal(3, Lives);
                Assert.Equal(6407, Main.player.X);
                Assert.True(game.tileScreen.ViewX > 5800);

                // The three remaining lives are lost the same way; after the last one the game is
                // no longer started.
                for (int life = 3; life > 0; life--)
                {
                    Until(() => Main.Sequence == SequenceState.Playing, 200);
                    Main.balloon[0].Pop();
                    Until(() => Main.Sequence == SequenceState.ClownsLeft, 200);
                    Until(() => Main.Sequence != SequenceState.ClownsLeft, 200);
                }
                Assert.False(Main.GameStarted);
            });
        }

        [Fact]
        public void TheTrialEndsWhenPlayReachesChapterTwo()
        {
            Play(() =>
            {
                // Chapter 1-4's goal leads into chapter 2; once play begins there in trial mode,
                // the next frame shows the thank-you message over the main menu and frees the
                // controller.
                StartLevel(1, 4);
                ToGoal();
                Until(() => Main.Sequence == SequenceState.ChapterIntro, 400);
                Assert.Equal(2, Main.BestWorld);
                ToPlay();
                Frame();
                Assert.True(game.messageBoxScreen.IsVisible);
                Assert.StartsWith("Thank you for playing", Member<string>(game.messageBoxScreen, "message"));
                Assert.True(game.mainMenuScreen.IsVisible);
                Assert.False(game.HaveActiveIndex);

                // With trial mode ended, Enter closes the message, and the menu's first entry,
                // after its blink, resumes play.
                Guide.IsTrialMode = false;
                Press(Keys.Enter);
                Press(Keys.Enter, Blink);
                Frame();
                Assert.Equal(SequenceState.Playing, Main.Sequence);
                Assert.Equal(ScreenState.Disabled, game.messageBoxScreen.ScreenState);
            });
        }

        [Fact]
        public void MapsNarrowerThanTheScreenAreDrawnFromTheirLeftEdge()
        {
            Play(() =>
            {
                // The outer 20-wide map stays in place for both levels; the inner one makes
                // chapter 1-1's map 20 wide, so its view stays at 0. Chapter 1-2 keeps its own
                // map, which scrolls while backgroundScreen.ViewX[0] stays at 0.
                WithMap("Mapb1_1_1.bin", 20, (x, y) => y < 13 ? (byte)0 : (byte)1, () =>
                {
                    WithMap("Map_1_1.bin", 20, (x, y) => y < 13 ? (byte)0 : (byte)192, () => StartLevel(1, 1));
                    Assert.Equal(0, game.tileScreen.ViewX);
                    Draw();

                    StartLevel(1, 2);
                    Main.player.X = 3000;
                    Frame();
                    Assert.True(game.tileScreen.ViewX > 0);
                    Assert.Equal(0, game.backgroundScreen.ViewX[0]);
                    Draw();
                });
            });
        }

        [Fact]
        public void VolumesFollowTheSlidersAndMuteKeepsThem()
        {
            Play(() =>
            {
                ScreenManager screens = game.screenManager;
                // Sliders run from 0 to 100 and start near 33.3; MediaPlayer gets slider / 100 *
                // 0.45, so 50 gives 0.225 and 100 gives 0.45.
                Assert.Equal(33.3f, screens.GetSongVolume(), 1);
                screens.SetSongVolume(50);
                Assert.Equal(0.225f, MediaPlayer.Volume, 3);
                // Mute holds the player at 0 while the slider still moves; unmuting applies the
                // slider's latest value.
                screens.MuteSong(true);
                Assert.Equal(0f, MediaPlayer.Volume);
                screens.SetSongVolume(100);
                Assert.Equal(0f, MediaPlayer.Volume);
                Assert.Equal(100f, screens.GetSongVolume(), 3);
                screens.MuteSong(false);
                Assert.Equal(0.45f, MediaPlayer.Volume, 3);

                Assert.Equal(33.3f, screens.GetSoundVolume(), 1);
                screens.MuteSound(true);
                screens.SetSoundVolume(50);
                Assert.Equal(50f, screens.GetSoundVolume(), 3);
                screens.MuteSound(false);
                screens.SoundBank.PlayCue("pop");
            });
        }
    }
}
