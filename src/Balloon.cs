/*
 * A balloon entity with four jobs: it moves itself each frame, reacts to hits from the player and
 * from other balloons, runs a wake-up sequence that ends in an attack or a launch, and draws
 * itself. Init must run before a balloon is used, because it resets every flag and counter. Each
 * Update then does three things in order: gravity, wind and tile collisions; the behaviour chosen
 * by Popping, Evil and wakeState; and finally the animation counters and the wake counter. Draw
 * reads what Update left behind (wakeState, stage, drawH and Lifetime) and also kills balloons
 * that leave the allowed screen area. Shared world state comes from game.mainScreen: the attack
 * mode, the wind, the player, and balloon[0].
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace MyGame
{
    /// <summary>
    /// A 48x48 sprite on the given sheet whose behaviour is set by the Evil flag and a SpecialType.
    /// The two Collide overloads and CrownCollide change velocities, Popping and wakeState, which
    /// the next Update acts on.
    /// </summary>
    public class Balloon : Toon
    {
        /// <summary>
        /// The wake thresholds are cumulative frame counts, so they add up to IDLE 0, AWAKE 60,
        /// CHARGING 72, CHARGED 86, SPINNING 100 and BUMPING 200. Values below CHARGED are reached
        /// by counting up while on the ground; CHARGING, SPINNING and BUMPING are also assigned
        /// directly.
        /// </summary>
        const int STATE_IDLE = 0;
        const int STATE_AWAKE = 60;
        const int STATE_CHARGING = 60 + 12;
        const int STATE_CHARGED = 60 + 12 + 14;
        const int STATE_SPINNING = 60 + 12 + 14 + 14;
        const int STATE_BUMPING = 60 + 12 + 14 + 14 + 100;

        public Color color;
        public bool Evil;
        public SpecialType Type;
        public bool Star;
        public bool Unbreakable;
        public bool Thief;
        public bool Spy;
        public bool Captured;
        public bool Follow;
        public bool DontWake;
        public bool DontCollide;
        public bool Popping;
        bool Blinking;
        bool Held;
        bool King;
        /// <summary>
        /// Offset from the player captured at the moment of a stomp, so a popping balloon can ride
        /// along at the same relative spot.
        /// </summary>
        int lockDx;
        int lockDy;
        /// <summary>
        /// Height the sprite is drawn at, between 24 and 48. A value under 48 means a squashed
        /// unbreakable balloon, which Draw grows back a little each frame.
        /// </summary>
        int drawH;
        /// <summary>
        /// Counts Update calls since Init and drives the sine bobbing in Draw.
        /// </summary>
        int Lifetime;
        /// <summary>
        /// Vertical band of Init's Y plus or minus 12 that a spy balloon hovers in, with spyYacc as
        /// its extra vertical push.
        /// </summary>
        int spyYon, spyYoff;
        float spyYacc;
        /// <summary>
        /// Wake counter. On the ground it climbs toward CHARGED, and in the air it resets to 0.
        /// SPINNING and BUMPING survive the air so that a launched balloon can finish its move.
        /// </summary>
        public int wakeState;
        /// <summary>
        /// Globe frame column for each wake value from 1 to 60, read with index wakeState - 1. Evil
        /// balloons count up by 2, so only the odd indexes are shown.
        /// </summary>
        int[] wakingStages = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 4, 4, 3, 3,
        2, 2, 1, 1, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 4, 4, 3, 3, 2, 2,
        1, 1, 0, 0, 0, 1, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 5, 5, 5, 6, 6 };

        public Balloon(Game1 game, Texture2D sheet)
            : base(game, sheet, 48, 48)
        {
        }

        /// <summary>
        /// A 36x40 box centred on worldPos, from 18 left to 18 right and from 20 above to 20 below,
        /// so it is a little smaller than the 48x48 sprite.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(worldPos.X - 18);
                int top = (int)Math.Round(worldPos.Y - 20);
                return new Rectangle(left, top, 36, 40);
            }
        }

        /// <summary>
        /// Resets every per-balloon field so the object can be used again, then turns the
        /// SpecialType into flags. Held starts true, and only a good balloon's launch clears it.
        /// </summary>
        public void Init(int x, int y, float velx, float vely,
            Color color, bool evil, SpecialType type)
        {
            drawH = 48;
            X = x; Y = y;
            VelX = velx; VelY = vely;
            Type = type;
            AnimationState = Animation.Idle;
            this.color = color;
            Evil = evil;
            Unbreakable = false;
            Star = false;
            Thief = false;
            Captured = false;
            Popping = false;
            Follow = false;
            Spy = false;
            Blinking = false;
            DontWake = false;
            DontCollide = false;
            King = false;
            Held = true;
            wakeState = 0;

            if (type == SpecialType.Unbreakable)
            {
                Unbreakable = true;
            }
            if (type == SpecialType.Star)
            {
                Star = true;
            }
            if (type == SpecialType.Thief)
            {
                Thief = true;
            }
            if (type == SpecialType.King)
            {
                King = true;
            }
            if (type == SpecialType.Spy)
            {
                Spy = true;
                // The spy band is fixed at Init's Y, so a spy hovers about the height it was
                // spawned at.
                spyYon = Y + 12;
                spyYoff = Y - 12;
                // RoyalBlue and Yellow spies start with an upward push, while the others start by
                // sinking under gravity until they fall below spyYon.
                if ((color == Color.RoyalBlue) || (color == Color.Yellow))
                {
                    spyYacc = -0.25f;
                }
                else
                {
                    spyYacc = 0;
                }
            }
            // DontWake makes Update zero an evil balloon's wake counter every 4 frames, so these
            // balloons never charge. Whole attack modes (None and Unbreakable) turn waking off for
            // every balloon.
            if (Unbreakable || Star || Thief || King || game.mainScreen.BalloonAttack == AttackMode.None
                || game.mainScreen.BalloonAttack == AttackMode.Unbreakable)
            {
                DontWake = true;
            }
            // Star and thief balloons skip all of Update's physics and tile checks and are ignored
            // by balloon-to-balloon bounces.
            if (Star || Thief)
            {
                DontCollide = true;
            }
            Lifetime = 0;
            Alive = true;
        }

        /// <summary>
        /// Player contact. dx and dy give the balloon's offset from the player, with a positive dy
        /// meaning the balloon is below. A star pops at once, an unbreakable balloon squashes or
        /// bounces the player, an evil balloon can be stomped, and anything else is knocked upward.
        /// </summary>
        public void Collide(Clown other)
        {
            // Balloons that are already popping, that are the thief, or that are being carried are
            // not affected by the player.
            if (Popping || Thief || Captured)
            {
                return;
            }
            if (Star)
            {
                // The star reports which 48-pixel column it was in; for example, X = 500 gives
                // column 10.
                game.mainScreen.StarPop(X / 48);
                Pop();
                return;
            }
            int dy = Y - other.Y;
            int dx = X - other.X;

            // Play collision sound, at least until we can control volume.
            game.screenManager.SoundBank.PlayCue("hit");

            if (Unbreakable)
            {
                // A stomp counts only while the player is falling and the balloon is in a window
                // under the player's feet (|dx| < 38, 32 < dy < 68). Popping then lets the next
                // Update squash the balloon and spring the player.
                if (other.VelY > 0 && dx > -38 && dx < 38 && dy > 32 && dy < 68)
                {
                    // Popped by balloon.
                    Popping = true;
                }
                else
                {
                    // Bounced by balloon.
                    if (dx > 0)
                    {
                        // Any other touch pushes the player away at a speed of at least 5 in X and
                        // at least 8 upward, while a faster existing speed is kept.
                        if (other.VelX > -5.0f)
                            other.VelX = -5.0f;
                    }
                    else
                    {
                        if (other.VelX < 5.0f)
                            other.VelX = 5.0f;
                    }
                    if (other.VelY > -8.0f)
                        other.VelY = -8.0f;
                }
                return;
            }

            // An evil balloon is stomped when the player is falling and it sits in a narrower
            // window (|dx| < 28, 44 < dy < 76). It copies the player's motion and stores the
            // offset, so Update can carry it until it lands or the player rises.
            if (Evil && other.VelY > 0 && dx > -28 && dx < 28 && dy > 44 && dy < 76)
            {
                if (!Unbreakable)
                {
                    VelX = other.VelX;
                    VelY = other.VelY;
                    lockDx = dx;
                    lockDy = dy;
                }
                Popping = true;
                return;
            }

            // Player bounced off or bounces off.
            if (wakeState < STATE_AWAKE || game.mainScreen.BalloonAttack != AttackMode.Full)
                wakeState = 0;
            else
                wakeState = STATE_SPINNING;
            // The balloon takes 1.3 times the player's horizontal speed, and if it is more than 8
            // pixels to one side it is pushed away at no less than 3. For example, player VelX 2
            // with the balloon 10 px to the right gives 2.6, raised to 3.
            VelX = other.VelX * 1.3f;
            // Better sideways control.
            if (other.X < X)
            {
                if (X - other.X > 8 && VelX < 3)
                    VelX = 3;
            }
            else
            {
                if (other.X - X > 8 && VelX > -3)
                    VelX = -3;
            }
            // Vertical speed is always upward at 1.15 times the player's speed, clamped to between
            // -12 and -4. Player VelY 5 gives -5.75; VelY 2 gives -2.3, raised to -4; VelY -15
            // gives -17.25, limited to -12.
            if (other.VelY < 0)
                VelY = other.VelY * 1.15f;
            else
                VelY = -other.VelY * 1.15f;
            if (VelY < -12)
                VelY = -12;
            if (VelY > -4)
                VelY = -4;
        }

        /// <summary>
        /// Runs only when at least one balloon is evil and neither skips collisions. A non-evil
        /// caller pops the other balloon unless that one is a king or unbreakable; an evil caller
        /// changes nothing.
        /// </summary>
        public void CrownCollide(Balloon other)
        {
            // No collision unless one is evil.
            if (!Evil && !other.Evil) return;

            // No collision if either balloon should not collide.
            if (DontCollide || other.DontCollide) return;

            // Normal balloon hitting crown balloon, pop crown guard.
            if (!Evil && !other.King && !other.Unbreakable)
            {
                other.Pop();
            }
        }

        /// <summary>
        /// Balloon-to-balloon response. Nothing happens unless one of them is evil. A king pops the
        /// other outright, and this check runs before DontCollide. A spinning balloon pops the
        /// other. Otherwise velocities are swapped along each axis where the two overlap closely,
        /// or this balloon bounces off an unbreakable one.
        /// </summary>
        public void Collide(Balloon other)
        {
            float temp;
            float dy;
            float dx;

            // No collision unless one is evil.
            if (!Evil && !other.Evil) return;

            // King contact is settled before the DontCollide test, so even star and thief balloons
            // are popped by a king.
            if (King || other.King)
            {
                if (King)
                {
                    other.Pop();
                }
                else
                {
                    Pop();
                }
                return;
            }

            // No collision if either balloon should not collide.
            if (DontCollide || other.DontCollide) return;

            if (!Evil)
            {
                // Play collision sound, at least until we can control volume.
                game.screenManager.SoundBank.PlayCue("hit");
            }

            // The branch for a breakable partner can change both balloons. The unbreakable branch
            // below moves only this one.
            if (!other.Unbreakable)
            {
                // Spin pops apply only when both balloons are below Y = -24. If both are spinning,
                // both pop.
                if (Y > -24 && other.Y > -24)
                {
                    if (wakeState == STATE_SPINNING || other.wakeState == STATE_SPINNING)
                    {
                        if (wakeState == STATE_SPINNING)
                        {
                            other.Pop();
                        }
                        if (other.wakeState == STATE_SPINNING)
                        {
                            Pop();
                        }
                        return;
                    }
                }
                // dy and dx are the other balloon's offsets from this one. A |dy| under 25 means
                // they sit side by side and swap horizontal speeds; a |dx| under 20 means they are
                // stacked and swap vertical speeds.
                dy = other.Y - Y;
                dx = other.X - X;

                // Horizontal positions are about the same.
                if (dy > -25 && dy < 25)
                {
                    // Exchange velocities.
                    temp = VelX;
                    // After the swap, the signs are forced so each balloon moves away from the
                    // other, and a 3-pixel nudge apart keeps them from overlapping again on the
                    // next frame.
                    VelX = other.VelX;
                    other.VelX = temp;

                    // The horizontal velocities are now correct.
                    // But the game doesn't know who's to the left or right.
                    // Be nice and straighten that out.
                    if (other.X < X)
                    {
                        // Other is to the left.
                        if (VelX < 0)
                            VelX = -VelX;
                        if (other.VelX > 0)
                            other.VelX = -other.VelX;
                        // Sidestep to help with sync.
                        X += 3;
                        other.X -= 3;
                    }
                    else
                    {
                        // Other is to the right.
                        if (VelX > 0)
                            VelX = -VelX;
                        if (other.VelX < 0)
                            other.VelX = -other.VelX;
                        // Sidestep to help with sync.
                        X -= 3;
                        other.X += 3;
                    }
                }
                else
                {
                    // Vertical positions are different.
                    // Sidestep to help with sync.
                    // This shouldn't really ever matter.
                    if (other.X < X)
                    {
                        // When they are not side by side, each balloon gets a 2-pixel push apart
                        // and a 0.5 speed kick away from the other instead of a swap.
                        X += 2;
                        VelX += 0.5f;
                        other.X -= 2;
                        other.VelX -= 0.5f;
                    }
                    else
                    {
                        X -= 2;
                        VelX -= 0.5f;
                        other.X += 2;
                        other.VelX += 0.5f;
                    }
                }

                // Vertical positions are about the same.
                if (dx > -20 && dx < 20)
                {
                    // Exchange velocities.
                    temp = VelY;
                    // Same swap-and-separate rule on the vertical axis. The one above is sent up,
                    // the one below is sent down, and each moves 2 pixels apart.
                    VelY = other.VelY;
                    other.VelY = temp;

                    // The vertical velocities are now correct.
                    // But the game doesn't know who's above or below.
                    // Be nice and straighten that out.
                    if (other.Y > Y)
                    {
                        // Other is on the bottom.
                        if (VelY > 0)
                            VelY = -VelY;
                        if (other.VelY < 0)
                            other.VelY = -other.VelY;
                        // Sidestep to help with sync.
                        Y -= 2;
                        other.Y += 2;
                    }
                    else
                    {
                        // Other is on top.
                        if (VelY < 0)
                            VelY = -VelY;
                        if (other.VelY > 0)
                            other.VelY = -other.VelY;
                        if (VelY < 0)
                            VelY = -VelY;
                        if (other.VelY > 0)
                            other.VelY = -other.VelY;
                        // Sidestep to help with sync.
                        Y += 2;
                        other.Y -= 2;
                    }
                }
            }
            else
            {
                // Bouncing off an unbreakable balloon moves only this one, at least 3 away
                // horizontally, plus a 3-pixel nudge.
                VelX = -VelX;
                if (other.X < X)
                {
                    if (VelX < 0)
                        VelX = -VelX;
                    if (VelX < 3.0f)
                        VelX = 3.0f;
                    X += 3;
                }
                else
                {
                    if (VelX > 0)
                        VelX = -VelX;
                    if (VelX > -3.0f)
                        VelX = -3.0f;
                    X -= 3;
                }
                VelY = -VelY;
                // If the unbreakable balloon is below, this one goes upward at a speed of at least
                // 3. If it is level or above, vertical speed is zeroed and gravity takes over.
                if (other.Y > Y)
                {
                    if (VelY > 0)
                        VelY = -VelY;
                    if (VelY > -3.0f)
                    {
                        VelY = -3.0f;
                    }
                }
                else
                {
                    VelY = 0;
                }
            }
        }

        /// <summary>
        /// Ends the balloon. Sound, a crown toss for good balloons and the pop effect start here,
        /// and Alive becomes false, so Update and Draw skip it from then on.
        /// </summary>
        public void Pop()
        {
            // The pop sound plays only after the game has started, while the other sounds in this
            // method play regardless.
            if (game.mainScreen.GameStarted) { game.screenManager.SoundBank.PlayCue("pop"); }
            if (!Evil)
            {
                // Good balloons get a bit of (good) fun too.
                game.screenManager.SoundBank.PlayCue("aww");
                if (!game.mainScreen.OldWorld)
                {
                    // The crown leaves with an extra upward kick of 7, and its velocity is scaled
                    // by 20. For example, VelX 1 and VelY 2 become (1, -5), which launches the
                    // crown at (20, -100).
                    VelY = VelY - 7;
                    game.mainScreen.crownToss.NewCrown(new Vector2(X, Y - 23), new Vector2(VelX, VelY) * 20);
                }
            }
            game.mainScreen.balloonPop.StartEffect(X, Y, color);
            Alive = false;
        }

        /// <summary>
        /// One frame of the balloon. The thief run comes first, then movement and tile collisions
        /// (skipped when DontCollide), then behaviour chosen by Popping, Evil or good, and last the
        /// stage, blink and wake counters.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!Alive)
                return;

            // The thief moves right and carries balloon[0], which is kept 64 pixels below it,
            // until it passes a fixed world X. There it releases balloon[0] and pops itself.
            if (Thief)
            {
                if (game.mainScreen.sequence == SequenceState.Playing)
                {
                    // Both tests can fire in one frame, so the thief moves 11 per frame while
                    // within 48 of the player. It moves 5 per frame between 48 and 96 ahead, and 2
                    // per frame beyond that.
                    if (X < game.mainScreen.player.X + 48)
                    {
                        X = X + 6;
                    }
                    if (X < game.mainScreen.player.X + 96)
                    {
                        X = X + 5;
                    }
                    else
                    {
                        X = X + 2;
                    }
                    // The thief climbs 2 pixels per frame until it is no lower than Y = 72.
                    if (Y > 72)
                    {
                        Y = Y - 2;
                    }

                    game.mainScreen.balloon[0].X = X;
                    game.mainScreen.balloon[0].Y = Y + 64;

                    if (X >= 10872)
                    {
                        // Made it to find, reset and pop.
                        game.mainScreen.balloon[0].Captured = false;
                        game.mainScreen.balloon[0].DontCollide = false;
                        Pop();
                        return;
                    }
                }
            }

            if (!DontCollide)
            {
                // Gravity adds 0.1 per frame, up to a fall speed of about 3.
                if (VelY < 3.0f)
                {
                    VelY += 0.1f;
                }

                if (!Unbreakable)
                {
                    if (!OnGround)
                    {
                        // In the air, horizontal speed moves 1% of the way toward the wind each
                        // frame. On the ground, it loses 2% per frame to friction.
                        VelX += (game.mainScreen.Wind - VelX) * 0.01f;
                    }
                    else
                    {
                        VelX *= 0.98f;

                        // A strong ground wind (|Wind| > 2.4) subtracts 1 from VelY each frame,
                        // which can lift the balloon off the floor.
                        if (game.mainScreen.Wind > 2.4f || game.mainScreen.Wind < -2.4f)
                        {
                            // Little cause for concern will lift and move in wind.
                            VelY--;
                        }
                    }
                }

                // Position moves by the full velocity before the tile probes, and the probes then
                // snap X or Y back out of any solid tile they find.
                worldPos.X = worldPos.X + VelX;
                worldPos.Y = worldPos.Y + VelY;

                int tile;
                int tile2;

                // Side probes are skipped for popping and unbreakable balloons, so those can move
                // sideways into walls. With VelX exactly 0, both sides are checked.
                if (!Popping && !Unbreakable)
                {
                    // Check to the right.
                    if (VelX >= 0)
                    {
                        // The right edge is probed at its top and bottom corners (Y - 18 and Y +
                        // 18).
                        tile = game.tileScreen.GetTile(X + 17, Y - 18);
                        tile2 = game.tileScreen.GetTile(X + 17, Y + 18);
                        // Tile values from Thorns up to (but not including) Ice pop the balloon at
                        // once. Values from Solid up block movement.
                        if (tile >= Cfg.Thorns && tile < Cfg.Ice || (tile2 >= Cfg.Thorns && tile2 < Cfg.Ice))
                        {
                            Pop();
                            return;
                        }
                        // Spy and following balloons hop up to climb over a wall instead of
                        // turning back.
                        if (tile >= Cfg.Solid || tile2 >= Cfg.Solid)
                        {
                            if (Spy || Follow)
                            {
                                // No hit, just hop up.
                                VelY = -3.0f;
                            }
                            else
                            {
                                // Change horizontal direction.
                                VelX = -VelX;

                                if (VelX < -2 && !Evil)
                                {
                                    // Play collision sound, at least until we can control volume.
                                    game.screenManager.SoundBank.PlayCue("hit");
                                }
                            }
                            // Snaps the balloon so its right edge sits against the blocking tile's
                            // left side.
                            X = game.tileScreen.GetTileLeft(X + 17, Y) - 18;
                        }
                    }

                    // Check to the left.
                    if (VelX <= 0)
                    {
                        // The left side is probed one pixel closer to centre (X - 16) than the
                        // right side (X + 17), and the snap below restores the same 17/18 spacing.
                        tile = game.tileScreen.GetTile(X - 16, Y - 18);
                        tile2 = game.tileScreen.GetTile(X - 16, Y + 18);

                        if (tile >= Cfg.Thorns && tile < Cfg.Ice || (tile2 >= Cfg.Thorns && tile2 < Cfg.Ice))
                        {
                            Pop();
                            return;
                        }
                        if (tile >= Cfg.Solid || tile2 >= Cfg.Solid)
                        {
                            // Change horizontal direction.
                            VelX = -VelX;

                            if (VelX > 2 && !Evil)
                            {
                                // Play collision sound, at least until we can control volume.
                                game.screenManager.SoundBank.PlayCue("hit");
                            }

                            X = game.tileScreen.GetTileRight(X - 16, Y) + 17;
                        }
                    }
                }

                if (VelY < 0)
                {
                    // Check overhead.
                    tile = game.tileScreen.GetTile(X - 16, Y - 22);
                    tile2 = game.tileScreen.GetTile(X + 16, Y - 22);
                    // The ceiling is probed at Y - 22 at both side corners. A solid hit reverses
                    // VelY and snaps the balloon just below the tile.
                    if (tile >= Cfg.Thorns && tile < Cfg.Ice || (tile2 >= Cfg.Thorns && tile2 < Cfg.Ice))
                    {
                        Pop();
                        return;
                    }
                    if (tile >= Cfg.Solid || tile2 >= Cfg.Solid)
                    {
                        // Change direction.
                        VelY = -VelY;

                        if (VelY > 2 && !Evil)
                        {
                            // Play collision sound, at least until we can control volume.
                            game.screenManager.SoundBank.PlayCue("hit");
                        }

                        Y = game.tileScreen.GetTileBottom(X, Y - 22) + 22;
                    }
                }
                else
                {
                    // Check underfoot.
                    tile = game.tileScreen.GetTile(X - 16, Y + 25);
                    tile2 = game.tileScreen.GetTile(X + 16, Y + 25);
                    // The floor is probed at Y + 25. Landing keeps 75% of the speed as an upward
                    // bounce; for example, VelY 3 becomes -2.25, which is enough to play the hit
                    // sound.
                    if (tile >= Cfg.Thorns && tile < Cfg.Ice || (tile2 >= Cfg.Thorns && tile2 < Cfg.Ice))
                    {
                        Pop();
                        return;
                    }
                    if (tile >= Cfg.Solid || tile2 >= Cfg.Solid)
                    {
                        VelY = -VelY * 0.75f;

                        if (VelY < -2 && !Evil)
                        {
                            // Play collision sound, at least until we can control volume.
                            game.screenManager.SoundBank.PlayCue("hit");
                        }

                        // Keep up with floor unless bounces.
                        Y = game.tileScreen.GetTileTop(X, Y + 25) - 24;
                        // After snapping onto the floor, a bounce weaker than 0.25, or any bounce
                        // by an evil balloon, is cancelled, so evil balloons always come to rest.
                        if (Popping)
                        {
                            AnimationState = Animation.Idle;
                        }
                        if (OnGround)
                        {
                            VelY = 0;
                        }
                        else if (VelY > -0.25 || Evil)
                        {
                            AnimationState = Animation.Idle;
                            VelY = 0;
                        }
                    }
                    else
                    {
                        AnimationState = Animation.Falling;
                    }
                }

                // Any upward motion shows the falling animation, even right after a floor bounce.
                if (VelY < 0)
                {
                    AnimationState = Animation.Falling;
                }
            }

            // Popping is resolved here, after movement has run, so OnGround reflects this frame's
            // landing.
            if (Popping)
            {
                if (OnGround)
                {
                    if (Unbreakable || game.mainScreen.BalloonAttack == AttackMode.Unbreakable)
                    {
                        VelX = 0;
                        // An unbreakable balloon squashes according to how far the player's feet
                        // sank into it: drawH = Y - player.Y - 24, clamped to between 24 and 48.
                        // For example, the player 60 above gives 36. Draw grows it back to 48.
                        drawH = Y - game.mainScreen.player.Y - 48 + 24;
                        if (drawH < 24)
                            drawH = 24;
                        if (drawH > 48)
                            drawH = 48;
                        Popping = false;
                        game.screenManager.SoundBank.PlayCue("hit");
                        game.mainScreen.SpecialJumpEnabled = true;
                        // The player is put on top of the squashed balloon and thrown upward at a
                        // speed of at least 14. Popping is cleared, so an unbreakable balloon
                        // survives.
                        if (game.mainScreen.player.VelY > -14)
                        {
                            game.mainScreen.player.VelY = -14;
                        }
                        game.mainScreen.player.Y = Y - 24 - 48;
                        game.mainScreen.player.AnimationState = Animation.Jumping;
                    }
                    else
                    {
                        // Spinning popup or ground pop.
                        if (wakeState >= STATE_AWAKE && wakeState <= STATE_SPINNING)
                        {
                            // A stomped balloon that was between AWAKE and SPINNING also shakes
                            // the screen. The player always gets a bounce of at least 8 upward.
                            game.mainScreen.ShakePop();
                        }
                        Pop();
                        if (game.mainScreen.player.VelY > -8)
                        {
                            game.mainScreen.player.VelY = -8;
                        }
                        game.mainScreen.StompPop();
                    }
                }
                else if (!Unbreakable)
                {
                    // Hitch a ride to the kadoinker.
                    if (game.mainScreen.player.VelY < 0)
                    {
                        // A stomped balloon still in the air rides locked to the player while the
                        // player falls. If the player starts rising, Popping is dropped and the
                        // balloon is freed.
                        Popping = false;
                    }
                    else
                    {
                        X = game.mainScreen.player.X + lockDx;
                        Y = game.mainScreen.player.Y + lockDy;
                        VelX = game.mainScreen.player.VelX;
                        VelY = game.mainScreen.player.VelY;
                    }
                }
            }

            else if (Evil && !Unbreakable)
            {
                // All evil balloons have same behavior.

                if (Spy)
                {
                    // A spy hovers between spyYoff and spyYon. Above the band, only gravity (+0.1)
                    // acts; below it, the -0.25 push gives a net rise of 0.15 per frame.
                    if (Y < spyYoff)
                        spyYacc = 0;

                    if (Y > spyYon)
                        spyYacc = -0.25f;

                    VelY += spyYacc;

                    // A spy drifts right, gaining 0.25 per frame up to 3.25, only while the
                    // sequence is Playing and until it reaches a fixed world X.
                    if (VelX < 3.25f && game.mainScreen.Sequence == SequenceState.Playing && X < 11664)
                    {
                        VelX += 0.25f;
                    }
                }
                else
                {
                    // Only wake up when roughy horizontal.
                    if (OnGround && VelX > -0.33f && VelX < 0.33f
                        && (wakeState == STATE_SPINNING || wakeState == STATE_BUMPING))
                    {
                        // Bounced off something, could be another balloon.
                        wakeState = STATE_CHARGING;
                    }
                    else if (wakeState == STATE_CHARGED && wakeState != STATE_SPINNING)
                    {
                        // Popup and easy popup get this really sweet ability.
                        if (game.mainScreen.BalloonAttack == AttackMode.Popup || game.mainScreen.BalloonAttack == AttackMode.PopEasy)
                            wakeState = STATE_BUMPING;
                        else
                            wakeState = STATE_SPINNING;

                        // First calculate a rate based on player.
                        // Then adjust to fit fairly.

                        if (game.mainScreen.BalloonAttack == AttackMode.PopEasy)
                        {
                            // An evil balloon that lands almost still from a spin or bump goes
                            // back to CHARGING. On reaching CHARGED it launches: it bumps in the
                            // Popup and PopEasy modes and spins otherwise. In PopEasy it just
                            // jumps straight up.
                            if (game.mainScreen.GameStarted) { game.screenManager.SoundBank.PlayCue("burp"); }
                            VelY = -8;
                            VelX = 0;
                        }
                        else if (game.mainScreen.balloon[0].Y < Y - 48)
                        {
                            // Basically when player is well above.
                            if (game.mainScreen.GameStarted) { game.screenManager.SoundBank.PlayCue("burp"); }
                            VelY = -8;
                            // When balloon[0] is more than 48 above, the jump aims at it with a
                            // gentle sideways speed of one-eightieth of the gap.
                            VelX = (game.mainScreen.balloon[0].X - X) / 80.0f;
                        }
                        else
                        {
                            // Otherwise the balloon dashes along the ground at one-thirtieth of
                            // the gap, clamped to 12. For example, balloon[0] 240 to the right
                            // gives 8, and 600 to the right gives 20, limited to 12.
                            VelX = (game.mainScreen.balloon[0].X - X) / 30.0f;
                            if (VelX < -12)
                                VelX = -12;
                            if (VelX > 12)
                                VelX = 12;
                        }
                    }
                }
            }
            else if (!Evil)
            {
                // All good balloons have same behavior.

                if (Follow && !Held && game.mainScreen.Sequence == SequenceState.Playing)
                {
                    // A released following balloon rises while below Y = 240 (up to a speed of 6)
                    // and moves right toward the player (up to 5), as long as it is left of a
                    // fixed world X.
                    if (Y > 240 && VelY > -6)
                    {
                        VelY -= 0.25f;
                    }
                    if (X < game.mainScreen.player.X && VelX < 5.0f && X < 11760)
                    {
                        VelX += 0.25f;
                    }
                }
                else if (wakeState == STATE_CHARGED && wakeState != STATE_SPINNING)
                {
                    // A good balloon that has sat still long enough to reach CHARGED takes off
                    // upward, and Held becomes false so that Follow can take over.
                    if (!Captured)
                    {
                        // Assumes that good balloon wakeState is never SPINNING.
                        // This should always be true.
                        // What happens for captured balloons is that they pop.
                        // It doesn't show as good balloons do.

                        // Play sound so player knows it's up.
                        game.screenManager.SoundBank.PlayCue("burp");
                        Held = false;

                        // Go up.
                        VelY = -6;
                        VelX = 0;
                    }
                    else
                    {
                        // Play sound to make it obvious one got caught.
                        game.screenManager.SoundBank.PlayCue("burp");
                        // A captured balloon cannot launch. Its counter restarts, and a floater
                        // sprite from column 18 of the clown sheet is shown near it.
                        wakeState = 0;
                        game.mainScreen.InitFloater(X - 46, Y - 33, -1, 60, Color.White, new Rectangle(18 * 48, 0, 48, 48), game.mainScreen.textureClowns);
                    }
                }
            }


            // subStage counts 0 to 3, so stage and the wake counter step once every 4 frames.
            // Stage cycles 0 to 2, giving a 12-frame animation loop.
            subStage++;
            if (subStage > 3)
            {
                subStage = 0;
                stage++;
                if (stage > 2)
                {
                    stage = 0;
                    // Once per 12-frame loop, a good balloon has a 1 in 5 chance to blink through
                    // the next loop.
                    if (!Evil && game.mainScreen.random.Next(5) == 4)
                    {
                        // Manners.
                        Blinking = true;
                    }
                    else
                    {
                        Blinking = false;
                    }
                }

                if (Evil)
                {
                    // An evil balloon on the ground gains 2 every 4 frames. From 0 it reaches
                    // CHARGED (86) after 43 steps, about 172 frames, and from CHARGING (72) after
                    // 7 steps, which is 28 frames.
                    if (OnGround && wakeState < STATE_CHARGED)
                        wakeState = wakeState + 2;
                    // This resets an evil balloon that is in the air before it spins, and resets
                    // any balloon with DontWake. SPINNING and BUMPING are kept in the air.
                    if (!OnGround && wakeState < STATE_SPINNING || DontWake)
                        wakeState = 0;
                }
                else
                {
                    // A good balloon gains 1 every 4 frames on the ground, about 344 frames from 0
                    // to CHARGED, and any airborne moment resets it.
                    if (OnGround && wakeState < STATE_CHARGED)
                        wakeState = wakeState + 1;
                    if (!OnGround)
                        wakeState = 0;
                }
            }
            // Lifetime counts frames the balloon is alive.
            Lifetime++;
        }

        /// <summary>
        /// Converts world position to screen position and draws the body tinted with the balloon's
        /// colour, then overlays drawn in white chosen by wakeState, the type flags and the
        /// player's position. It also kills balloons outside the allowed area, so Draw changes game
        /// state.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            drawPos.X = X - game.tileScreen.ViewX;
            drawPos.Y = Y - game.tileScreen.ViewY;

            if (Alive)
            {
                if (Thief)
                {
                    // The thief's carrying clown is a 48x96 frame at column 15 of the clown sheet,
                    // drawn 16 pixels lower and before the balloon so it sits behind it.
                    Rectangle trec = new Rectangle(15 * 48, 0, 48, 96);

                    drawPos.Y += 16;
                    spriteBatch.Draw(game.mainScreen.textureClowns, drawPos, trec, Color.White,
                        Rotation, center, 1.0f, SpriteEffects.None, 0);
                    drawPos.Y -= 16;
                }

                // Only evil balloons other than thief or spy die off the sides, beyond 480 pixels
                // left of or 1760 pixels right of screen X 0. Any balloon dies below screen Y 768.
                // The balloon is still drawn this frame.
                if (Evil && !(Thief || Spy) && (drawPos.X < -480 || drawPos.X > 1760) || drawPos.Y > 768)
                {
                    // Evil balloons float offscreen, any balloon can fall off the bottom.
                    Alive = false;

                    if (!Evil)
                    {
                        game.screenManager.SoundBank.PlayCue("aww");
                    }
                }

                sheetRect.X = 0;
                sheetRect.Y = 0;

                if ((wakeState >= STATE_CHARGING) && (wakeState < STATE_CHARGED))
                {
                    // While charging, the balloon shakes by one pixel each way as stage
                    // alternates: stage 0 or 2 gives -1 and stage 1 gives +1.
                    drawPos.X = drawPos.X + ((stage & 1) * 2 - 1);
                }

                if (Star || Thief)
                {
                    // Star and thief balloons bob 4 pixels up and down, with one cycle about every
                    // 31 frames (2π / 0.2).
                    drawPos.Y += (float)Math.Sin(Lifetime * 0.2f) * 4;
                }

                if (drawH < 48)
                {
                    // Only a part of balloon is popped.
                    drawPos.Y = drawPos.Y + (48 - drawH - 24);
                    // The squashed draw keeps the bottom edge 24 below drawPos and stays centred
                    // on X by widening as it shrinks. For example, drawH 36 gives a 60x36
                    // rectangle whose top-left is 30 left of and 12 above drawPos.
                    drawPos.X = drawPos.X - ((48 - drawH) / 2 + 24);
                    Rectangle r = new Rectangle((int)drawPos.X, (int)drawPos.Y, 48 + 48 - drawH, drawH);
                    spriteBatch.Draw(sheet, r, sheetRect, color);
                    if (Unbreakable)
                    {
                        // Anything to add "Unbreakable" to.
                        sheetRect.X = 8 * 48;
                        sheetRect.Y = 1 * 48;
                        spriteBatch.Draw(sheet, r, sheetRect, Color.White);
                    }
                    // Each frame drawH grows by an eighth of what is missing plus 1: 36 goes to
                    // 38, 40, 42, 43 and so on until 48.
                    drawH += ((48 - drawH) / 8) + 1;
                }
                else
                {
                    // Full sized balloon.
                    spriteBatch.Draw(sheet, drawPos, sheetRect, color, Rotation, center, 1.0f, SpriteEffects.None, 0);
                    if (Evil)
                    {
                        // The overlay row and column start from the type and can then be replaced
                        // by the wake frame. A column of 0 means no overlay, so a plain evil
                        // balloon that is not waking draws only its body.
                        if (Star)
                        {
                            sheetRect.X = 7 * 48;
                            sheetRect.Y = 1 * 48;
                        }
                        if (Unbreakable)
                        {
                            sheetRect.X = 8 * 48;
                            sheetRect.Y = 1 * 48;
                        }
                        if (Thief || Spy || King)
                        {
                            sheetRect.X = 6 * 48;
                        }
                        if (wakeState > STATE_IDLE && wakeState < STATE_SPINNING && game.mainScreen.BalloonAttack != AttackMode.PopEasy)
                        {
                            // Globe sprite.
                            if (wakeState < STATE_AWAKE)
                            {
                                // Before AWAKE, the globe frame follows the wakingStages table.
                                // From AWAKE until SPINNING it holds column 6.
                                sheetRect.X = 48 * wakingStages[wakeState - 1];
                            }
                            else
                            {
                                sheetRect.X = 6 * 48;
                            }
                        }

                        // A spinning balloon cycles through columns 7, 8 and 9 as stage advances.
                        if (wakeState == STATE_SPINNING)
                        {
                            // Clown in shell.
                            sheetRect.X = 48 * (stage + 7);
                        }
                        if (sheetRect.X > 0)
                        {
                            spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);
                        }
                        // The king's crown is column 10, drawn 24 pixels higher. It uses whatever
                        // row the earlier overlays left in sheetRect.Y.
                        if (King)
                        {
                            sheetRect.X = 10 * 48;
                            drawPos.Y -= 24;
                            spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);
                        }
                    }
                    else
                    {
                        sheetRect.Y = 1 * 48;
                        // The face comes from row 1. Column 9 is used when the player is dead or
                        // the balloon is below world Y 600. Column 1 is used when the balloon is
                        // rising faster than 2 and not following. Otherwise column 0 is used.
                        if (!game.mainScreen.player.Alive || Y > 600)
                        {
                            sheetRect.X = 9 * 48;
                        }
                        else if (VelY < -2 && !Follow)
                        {
                            // Fear.
                            sheetRect.X = 1 * 48;
                        }
                        else
                        {
                            sheetRect.X = 0;
                        }
                        spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);
                        if (Blinking)
                        {
                            // Manners...
                            sheetRect.X = 3 * 48;
                        }
                        else if (Y + 96 < game.mainScreen.player.Y)
                        {
                            // The eyes look right, left or straight (columns 6, 4 and 5) when the
                            // balloon is more than 96 above the player, depending on whether the
                            // player is more than 48 to either side. Otherwise the eyes use column
                            // 2, and blinking overrides all of these.
                            if (X + 48 < game.mainScreen.player.X)
                            {
                                sheetRect.X = 6 * 48;
                            }
                            else if (X - 48 > game.mainScreen.player.X)
                            {
                                sheetRect.X = 4 * 48;
                            }
                            else
                            {
                                sheetRect.X = 5 * 48;
                            }
                        }
                        else
                        {
                            sheetRect.X = 2 * 48;
                        }
                        spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);

                        // The crown overlay sits 23 pixels up and is skipped when OldWorld is set,
                        // which matches Pop only tossing a crown when OldWorld is off.
                        if (!game.mainScreen.OldWorld)
                        {
                            sheetRect.X = 10 * 48;
                            sheetRect.Y = 1 * 48;
                            drawPos.Y -= 23;
                            spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);
                        }

                        // The test uses drawPos after the crown's 23-pixel shift. When it passes,
                        // the arrow from column 11 of the clown sheet is drawn at a fixed screen
                        // height near 94, bobbing by 4 pixels, directly under the balloon's X.
                        if (drawPos.Y < 24 && game.mainScreen.ShowArrow)
                        {
                            // Draw arrow on goal.
                            drawPos.Y = 96 - 2 + (float)Math.Sin(Lifetime * 0.2f) * 4;
                            sheetRect.X = 11 * 48;
                            sheetRect.Y = 1 * 48;
                            spriteBatch.Draw(game.mainScreen.textureClowns, drawPos, sheetRect, Color.White, Rotation, center, 1.0f, SpriteEffects.None, 0);
                        }
                    }
                }
            }
        }
    }
}
