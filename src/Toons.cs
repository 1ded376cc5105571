/*
 * Moves the player clown one frame at a time and holds balloon data. Clown.Update applies gravity,
 * then friction or wind, and moves the clown. It then updates the animation state and resolves
 * tile collisions against game.tileScreen, horizontally first and then vertically. Each collision
 * check probes points at the body edges and snaps X or Y to the tile boundary. Afterwards it asks
 * the tile screen to scroll so the clown stays 500 to 780 pixels from the view's left edge,
 * advances the walk cycle and kills the clown below Y 800. Draw turns the animation state and
 * stage into a sprite-sheet cell, and SpecialBalloon only stores a position, type and kicked flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public class Clown : Toon
    {
        /// <summary>
        /// DirectionPressed is the current input; LastDirectionPressed changes only while on the
        /// ground and sets the facing in Draw.
        /// </summary>
        public Direction DirectionPressed, LastDirectionPressed;
        /// <summary>
        /// Cleared and found again on each Update by the floor check, so the friction branch reads
        /// the value from the previous frame.
        /// </summary>
        public bool OnIce;

        public Clown(Game1 game, Texture2D sheet)
            : base(game, sheet, 96, 96)
        {
            // does nothing
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                // A 44×77 box centred horizontally on worldPos, reaching 37 above it and 40 below;
                // worldPos (100, 200) gives (78, 163, 44, 77).
                int left = (int)Math.Round(worldPos.X - 22);
                int top = (int)Math.Round(worldPos.Y - 37);

                return new Rectangle(left, top, 44, 77);
            }
        }

        public void Update(GameTime gameTime)
        {
            // A dead clown is frozen: nothing moves or animates until Alive is set again.
            if (Alive == false) return;

            // Accelerate downward
            if (VelY < 8.2)
                VelY += 0.8f;

            // Speeds are per call and not scaled by gameTime; gravity adds 0.8 only while VelY <
            // 8.2, so falls stay below 9.0. With no input VelX keeps 98% on ice and 80% on other
            // ground, and in the air closes 4% of the gap to the wind; VelX 0 with Wind 5 gives
            // 0.2.
            if (DirectionPressed == Direction.None)
            {
                if (OnIce)
                    // Slowly lose momentum if it's slippery.
                    VelX *= 0.98f;
                else if (OnGround)
                    // Decelerate if not pressed
                    VelX *= 0.8f;
                else // wind in the sails
                    VelX += (game.mainScreen.Wind - VelX) * 0.04f;
            }
            else
                if (OnGround)
                    LastDirectionPressed = DirectionPressed;

            // Move player with current velocity
            worldPos.X += VelX;
            worldPos.Y += VelY;

            // Update proper state
            if (AnimationState == Animation.Jumping && VelY > 0.0f)
                AnimationState = Animation.Falling;
            else if (AnimationState == Animation.Idle)
            {
                // A speed of at least 0.5 in either direction turns Idle into Walking.
                if (VelX <= -0.5f || VelX >= 0.5f)
                    AnimationState = Animation.Walking;
            }

            // Reset ice condition
            OnIce = false;

            int leftTile;
            int middleTile;
            int rightTile;
            
            // Check for collision with solid tile, horizontal first
            if (VelX > 0)
            {
                // check three right-side points
                leftTile = game.tileScreen.GetTile(X + 24, Y - height / 2 + 12);
                middleTile = game.tileScreen.GetTile(X + 24, Y);
                rightTile = game.tileScreen.GetTile(X + 24, Y + height / 2 - 8);
                // is a tile solid?
                if (leftTile >= Cfg.Solid || middleTile >= Cfg.Solid || rightTile >= Cfg.Solid)
                {
                    VelX = 0;
                    // GetTileLeft returns the last pixel before the tile, so the right probe lands
                    // just outside it; with TileW 32, a probe at 100 gives 95, which puts X at 71.
                    X = game.tileScreen.GetTileLeft(X + 24, Y) - 24;
                }
            }
            else
            {
                // check three left-side points
                leftTile = game.tileScreen.GetTile(X - 23, Y - height / 2 + 12);
                middleTile = game.tileScreen.GetTile(X - 23, Y);
                rightTile = game.tileScreen.GetTile(X - 23, Y + height / 2 - 8);
                // is a tile solid?
                if (leftTile >= Cfg.Solid || middleTile >= Cfg.Solid || rightTile >= Cfg.Solid)
                {
                    VelX = 0;
                    // GetTileRight returns the first pixel past the tile, so X - 23 lands just
                    // outside it.
                    X = game.tileScreen.GetTileRight(X - 24, Y) + 23;
                }
            }

            // Now vertical...
            // Going up
            if (VelY < 0)
            {
                // check the top-left and top-right corners
                leftTile = game.tileScreen.GetTile(X - 14, Y - height / 2 + 4);
                rightTile = game.tileScreen.GetTile(X + 14, Y - height / 2 + 4);
                // is a tile solid?
                if (leftTile >= Cfg.Solid || rightTile >= Cfg.Solid)
                {
                    VelY = 0;
                    // Puts the head probe on the first row below the ceiling tile and ends any
                    // upward jump.
                    Y = game.tileScreen.GetTileBottom(X, Y - height / 2 + 4) + height / 2 - 4;
                    if (AnimationState == Animation.Jumping)
                        AnimationState = Animation.Falling;
                }
            }
            else
            {   // Going down
                // check the bottom-left and bottom-right corners
                leftTile = game.tileScreen.GetTile(X - 14, Y + height / 2 + 1);
                // Probes sit one pixel below the feet at X ± 14. A blocked floor counts as ice
                // only if one foot is on an ice code and the other is on ice or open space, so ice
                // beside other solid ground gives no ice.
                rightTile = game.tileScreen.GetTile(X + 14, Y + height / 2 + 1);
                // is a tile solid?
                if (leftTile >= Cfg.Solid || rightTile >= Cfg.Solid)
                {
                    // for icy conditions...am I on ice?
                    if ((leftTile >= Cfg.Ice && (rightTile >= Cfg.Ice || rightTile < Cfg.Solid))
                        || (rightTile >= Cfg.Ice && (leftTile >= Cfg.Ice || leftTile < Cfg.Solid)))
                        OnIce = true;
                    VelY = 0;
                    // Sets the feet on the row above the floor tile; with TileH 32 a probe at 130
                    // gives 127, so the next frame's probe at 128 hits the tile again and the
                    // clown stays grounded.
                    Y = game.tileScreen.GetTileTop(X, Y + height / 2 + 1) - height / 2;
                    if (AnimationState == Animation.Falling)
                        AnimationState = Animation.Walking;
                }
                else if (OnGround)
                    AnimationState = Animation.Falling;
            }

            // Going nowhere
            if (DirectionPressed == Direction.None && OnGround)
            {
                // Below 0.3 in either direction the clown stops dead; on ice it shows Idle while
                // still sliding.
                if (VelX < 0.3f && VelX > -0.3f)
                {
                    AnimationState = Animation.Idle;
                    VelX = 0;
                }
                else if (OnIce)
                    AnimationState = Animation.Idle;
            }

            // Keep clown near center of screen
            if (X - game.tileScreen.ViewX > 780)
                game.tileScreen.SetView(X - 780, game.tileScreen.ViewY);
            else if (X - game.tileScreen.ViewX < 500)
                game.tileScreen.SetView(X - 500, game.tileScreen.ViewY);

            // Update the sub stage, then the stage
            subStage++;
            // subStage reaches 6 on every sixth call, so the walking stage advances once per six
            // updates and cycles 0 to 9; other states leave stage unchanged.
            if (subStage > 5)
            {
                subStage = 0;
                switch (animationState)
                {
                    case Animation.Walking:
                        stage++;
                        if (stage == 10) stage = 0;
                        break;
                    default:
                        break;
                }
            }

            // Check for falling below the toon level
            if (Y > 800)
            {
                // Falling past Y 800 kills the clown once: the cue plays, Y moves to 1000 and the
                // early return blocks further updates.
                Alive = false;
                game.screenManager.SoundBank.PlayCue("oopsie");
                Y = 1000;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // drawPos is refreshed even for a dead clown, before the early return.
            drawPos.X = X - game.tileScreen.ViewX;
            drawPos.Y = Y - game.tileScreen.ViewY;
            if (Alive == false) return;

            // Mirrored when right was last pressed, or when nothing was recorded and VelX is not
            // negative.
            SpriteEffects flipEffect;
            // Flip drawn image by setting flipEffect
            if (LastDirectionPressed == Direction.Right ||
                (LastDirectionPressed == Direction.None && VelX >= 0.0f))
                flipEffect = SpriteEffects.FlipHorizontally;
            else
                flipEffect = SpriteEffects.None;

            switch (animationState)
            {
                case Animation.Walking:
                    // Walking frames run along the second row, one width per stage; Jumping,
                    // Falling and Idle use cells 1, 2 and 0 of the first row.
                    sheetRect.X = width * stage;
                    sheetRect.Y = height;
                    break;
                case Animation.Jumping:
                    sheetRect.X = width;
                    sheetRect.Y = 0;
                    break;
                case Animation.Falling:
                    sheetRect.X = width * 2;
                    sheetRect.Y = 0;
                    break;
                default: // Idle or any other state
                    sheetRect.X = 0;
                    sheetRect.Y = 0;
                    break;
            }

            spriteBatch.Draw(sheet, drawPos, sheetRect, Color.White, Rotation, center,
                1.0f, flipEffect, 0);
        }

    }

    /// <summary>
    /// Plain data for a balloon at X, Y of the given type; Kicked starts false.
    /// </summary>
    public class SpecialBalloon
    {
        public int X, Y;
        public SpecialType Type;
        public bool Kicked;

        public SpecialBalloon(int X, int Y, SpecialType Type)
        {
            this.X = X;
            this.Y = Y;
            this.Type = Type;
            this.Kicked = false;
        }
    }
}
