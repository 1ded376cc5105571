/*
 * Checks level rules one at a time: where balloons spawn, the bonus modes that award lives, the
 * special balloon in slot 26, wind, spies and floor tiles. Each test starts a level through
 * StartLevel, turning trial mode off first for chapters after the first. It then moves actors or
 * calls the bonus methods directly rather than playing the level out. Slot 0 of Main.balloon is
 * the princess that ToGoal moves, and Spawned looks only at slots 1 to 25.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MyGame.Tests
{
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Returns the first live balloon in slots 1 to 25, or null when none is alive; slots 0 and
        /// 26 are left out.
        /// </summary>
        Balloon Spawned()
        {
            for (int i = 1; i < 26; i++)
                if (Main.balloon[i].Alive)
                    return Main.balloon[i];
            return null;
        }

        [Fact]
        public void BalloonsSpawnOnTheGroundAheadAndFromTheAir()
        {
            Play(() =>
            {
                StartLevel(1, 1);
                // Standing still for 100 frames spawns nothing; walking right brings one in more
                // than 1280 past ViewX, near the ground and evil.
                Frames(100);
                Assert.Null(Spawned());
                Until(() => Spawned() != null, 300, Keys.Right);
                Assert.True(Spawned().X > game.tileScreen.ViewX + 1280);
                Assert.InRange(Spawned().Y, 552, 599);
                Assert.True(Spawned().Evil);

                StartLevel(1, 3);
                Until(() => Spawned() != null, 200);
                Assert.True(Spawned().Y < 0);
                Assert.InRange(Spawned().X, game.tileScreen.ViewX, game.tileScreen.ViewX + 1520);
            });
        }

        [Fact]
        public void ChainPopsEarnALife()
        {
            Play(() =>
            {
                StartLevel(1, 2);
                Assert.Equal(BonusMode.ChainJump, Main.bonusMode);
                // Lifted to Y 480 above a balloon placed on the ground beneath him, the clown
                // falls on it within 30 frames and bounces up; that pop leaves the count at 0.
                Balloon agent = Main.balloon[1];
                agent.Init(Main.player.X, 599, 0, 0, Color.Red, true, SpecialType.None);
                Main.player.Y = 480;
                Until(() => !agent.Alive, 30);
                Assert.True(Main.player.VelY < 0);
                Assert.Equal(0, Main.BonusCount);
                Main.StompPop();
                Assert.Equal(1, Main.BonusCount);

                // Landing resets the chain: after it, two pops give 2, not 3, and a third earns
                // the life (6) and ends the mode.
                Until(() => Main.player.OnGround, 100);
                Frame();
                Main.StompPop();
                Main.StompPop();
                Assert.Equal(2, Main.BonusCount);
                Main.StompPop();
                Assert.Equal(6, Lives);
                Assert.Equal(BonusMode.None, Main.bonusMode);
                Draw();
            });
        }

        [Fact]
        public void AwakeAgentPopsEarnALifeEveryThird()
        {
            Play(() =>
            {
                StartLevel(1, 4);
                Assert.Equal(BonusMode.ShakeKill, Main.bonusMode);
                // A life comes on every third pop, so six pops give two and Lives reaches 7; the
                // count is back to 0 and the mode stays on.
                for (int i = 0; i < 6; i++)
                    Main.ShakePop();
                Assert.Equal(7, Lives);
                Assert.Equal(0, Main.BonusCount);
                Assert.Equal(BonusMode.ShakeKill, Main.bonusMode);
            });
        }

        [Fact]
        public void StarsAppearByTheirColumnAndThreeEarnALife()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                StartLevel(2, 2);
                Assert.Equal(BonusMode.StarCollect, Main.bonusMode);
                Func<Balloon> star = () => Array.Find(Main.balloon, b => b.Alive && b.Star);
                Until(() => star() != null, 400, Keys.Right);
                // The first star is at X 37 * 48 + 24 = 1800; StarPop(37) after touching it leaves
                // the count at 1, so the same column is not counted twice.
                Assert.Equal(37 * 48 + 24, star().X);
                Main.player.X = star().X;
                Main.player.Y = star().Y;
                Frame();
                Assert.Null(star());
                Assert.Equal(1, Main.BonusCount);
                Main.StarPop(37);
                Assert.Equal(1, Main.BonusCount);
                // Two new columns bring the count to three, which earns a life and ends the mode.
                Main.StarPop(151);
                Main.StarPop(228);
                Assert.Equal(6, Lives);
                Assert.Equal(BonusMode.None, Main.bonusMode);
                Draw();
            });
        }

        [Fact]
        public void TheThroneRoomBringsTheEvilLordThenTotalVictory()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                StartLevel(4, 2);
                Assert.Equal(BonusMode.Protect, Main.bonusMode);
                // The timer starts near 60000 and falls about 17 per frame, 170 over 10 frames;
                // each check allows 200 either way.
                Assert.Equal(60000, Main.BonusCount, 200.0);
                Frames(10);
                Assert.Equal(60000 - 17 * 10, Main.BonusCount, 200.0);
                // The last moments of the 60 seconds.
                Main.BonusCount = 170;
                // At 17 per frame, 170 lasts about 10 frames, so 11 frames are enough for Win and
                // the King in slot 26.
                Until(() => Main.bonusMode == BonusMode.Win, 11);
                Balloon lord = Main.balloon[26];
                Assert.True(lord.Alive && lord.Evil);
                Assert.Equal(SpecialType.King, lord.Type);
                Assert.Equal(6, Lives);
                Draw();

                // Popping the lord gives Goal4 and then TotalVictory; a fresh Space press
                // afterwards ends the game and returns to GameIntro.
                lord.Pop();
                Frame();
                Assert.Equal(SequenceState.Goal4, Main.Sequence);
                Until(() => Main.Sequence == SequenceState.TotalVictory, 400);
                Draw();
                Frame();
                Press(Keys.Space);
                Assert.False(Main.GameStarted);
                Assert.Equal(SequenceState.GameIntro, Main.Sequence);
            });
        }

        [Fact]
        public void BothPrincessesOfTheDoppelgangerLevelMustBeSaved()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                StartLevel(2, 1);
                // Slot 26 holds a second, non-evil princess in this level; popping it costs a life
                // just as popping the real one does.
                Balloon ghost = Main.balloon[26];
                Assert.True(Main.Doppelganger);
                Assert.True(ghost.Alive && !ghost.Evil);
                ghost.Pop();
                Frame();
                Assert.Equal(SequenceState.TooBad, Main.Sequence);

                Until(() => Main.Sequence == SequenceState.Playing, 500);
                Assert.True(ghost.Alive);
                // Moving only the real princess past the goal keeps play going; the goal comes
                // once the second is there too, and it then turns evil.
                ToGoal();
                Frame();
                Assert.Equal(SequenceState.Playing, Main.Sequence);
                ghost.X = 11800;
                Frame();
                Assert.Equal(SequenceState.Goal, Main.Sequence);
                Assert.False(Main.Doppelganger);
                Assert.True(ghost.Evil);
            });
        }

        [Fact]
        public void TheThiefCarriesThePrincessUntilHeIsCaughtUpWith()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                // In chapter 3 of worlds 2 and 3 the princess starts captured and hangs 64 pixels
                // under the thief.
                foreach (int world in new[] { 2, 3 })
                {
                    StartLevel(world, 3);
                    Balloon thief = Main.balloon[26];
                    Assert.True(Main.Kidnapper);
                    Assert.True(Main.balloon[0].Captured);
                    Assert.True(thief.Thief);
                    Frames(100, Keys.Right);
                    Assert.Equal(thief.X, Main.balloon[0].X);
                    Assert.Equal(thief.Y + 64, Main.balloon[0].Y);
                    // Walks right after him, jumping over the gold balloons on the way.
                    for (int i = 0; thief.Alive; i++)
                    {
                        // Right is held throughout and Space for the first 20 of every 60 frames;
                        // the thief must be caught within 3000 frames, at X 10872 or beyond, which
                        // frees the princess alive.
                        Assert.True(i < 3000, "the thief got away");
                        Frame(i % 60 < 20 ? new[] { Keys.Right, Keys.Space } : new[] { Keys.Right });
                    }
                    Assert.True(thief.X >= 10872);
                    Assert.False(Main.balloon[0].Captured);
                    Assert.True(Main.balloon[0].Alive);
                    Assert.Equal(SequenceState.Playing, Main.Sequence);
                }
            });
        }

        [Fact]
        public void WindBlowsOverTheSnowyClimbs()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                StartLevel(3, 1);
                Assert.True(Main.Snowing);
                Assert.Equal(0f, Main.Wind);
                Draw();
                // At X 3000 the wind reaches -1.7 after 30 frames, and a jump there drifts left
                // with no key held; at 5000 the wind is back to 0.
                Main.player.X = 3000;
                Frames(30);
                Assert.Equal(-1.7f, Main.Wind);
                Frame(Keys.Space);
                Frames(10);
                Assert.True(Main.player.VelX < 0);
                Main.player.X = 5000;
                Frames(30);
                Assert.Equal(0f, Main.Wind);
                Draw();

                StartLevel(1, 1);
                Main.player.X = 3000;
                Frames(30);
                Assert.Equal(0f, Main.Wind);
                Assert.False(Main.Snowing);
            });
        }

        [Fact]
        public void TheSpiesMustAllBePoppedBeforeTheGate()
        {
            Play(() =>
            {
                Guide.IsTrialMode = false;
                StartLevel(4, 1);
                for (int i = 1; i < 6; i++)
                    Assert.True(Main.balloon[i].Alive && Main.balloon[i].Spy);
                Assert.True(Main.balloon[0].Follow);
                // With spies alive, reaching the goal does nothing for 5 frames; one spy moved to
                // 11700 costs the life.
                ToGoal();
                Frames(5);
                Assert.Equal(SequenceState.Playing, Main.Sequence);
                Main.balloon[1].X = 11700;
                Frame();
                Assert.Equal(SequenceState.TooBad, Main.Sequence);

                Until(() => Main.Sequence == SequenceState.Playing, 1000);
                for (int i = 1; i < 6; i++)
                    Main.balloon[i].Pop();
                ToGoal();
                Frame();
                Assert.Equal(SequenceState.Goal4, Main.Sequence);
                Frames(50);
                Draw();
                Until(() => Main.Sequence == SequenceState.ChapterIntro, 400);
                Assert.Equal(2, Member<int>(Main, "Subworld"));
                Assert.Equal(2, Main.BestSubWorld[3]);
            });
        }

        [Fact]
        public void ThornsPopThePrincessAndIceIsSlippery()
        {
            Play(() =>
            {
                // A 256-wide map with a two-row floor whose columns 8 and 9 use another tile pops
                // the princess on the first frame after the start.
                WithMap("Map_1_1.bin", 256, (x, y) => y < 13 ? (byte)0 : x == 8 || x == 9 ? (byte)224 : (byte)192, () => StartLevel(1, 1));
                Frame();
                Assert.False(Main.balloon[0].Alive);
                Assert.Equal(SequenceState.TooBad, Main.Sequence);

                // With the floor's first 20 columns changed, the clown holding Right there is
                // OnIce with VelX only 0.5 after 5 frames; at X 1200, off that stretch, he passes
                // 2.
                WithMap("Map_1_1.bin", 256, (x, y) => y < 13 ? (byte)0 : x < 20 ? (byte)240 : (byte)192, () => StartLevel(1, 1));
                Frames(5, Keys.Right);
                Assert.True(Main.player.OnIce);
                Assert.Equal(0.5f, Main.player.VelX, 3);
                Main.player.X = 1200;
                Frames(5, Keys.Right);
                Assert.False(Main.player.OnIce);
                Assert.True(Main.player.VelX > 2);
            });
        }
    }
}
