/*
 * Holds the shared state of an animated sprite character: the sprite sheet and a one-frame source
 * rectangle, a floating-point world position exposed as rounded integer X and Y, velocity, alive
 * flag and a rotation. Setting a new animation state restarts its frame counters, and OnGround is
 * derived from that state alone.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public class Toon
    {
        protected Game1 game;

        protected Texture2D sheet;
        protected Rectangle sheetRect;     // size of one frame on the toons spritemap
        protected Int32 width;
        protected Int32 height;
        protected Vector2 drawPos;

        public Int32 X
        {
            // Math.Round rounds halves to even by default, so 10.5 reads as 10 and 11.5 as 12; the
            // setter stores whole numbers only.
            get { return (Int32)Math.Round(worldPos.X); }
            set { worldPos.X = value; }
        }

        public Int32 Y
        {
            get { return (Int32)Math.Round(worldPos.Y); }
            set { worldPos.Y = value; }
        }

        protected Vector2 worldPos; // Position in the world
        protected Vector2 center;

        protected Int32 stage;
        protected Int32 subStage;

        protected Animation animationState;
        public Animation AnimationState
        {
            get { return animationState; }
            set
            {
                // Counters reset only on a real change, so assigning the current state again keeps
                // the animation running from its current frame.
                if (animationState != value)
                {
                    animationState = value;
                    stage = 0;
                    subStage = 0;
                }
            }
        }

        public Boolean OnGround
        {
            // Only Idle and Walking count as grounded; every other state reads as airborne.
            get { return animationState == Animation.Idle || animationState == Animation.Walking; }
        }

        public float VelX;
        public float VelY;

        public Boolean Alive;

        // used to spin hat balloon
        public float Rotation;

        //-----------------------------------------------------------------
        // Constructor: setting static initial locations and variables
        public Toon(Game1 game, Texture2D sheet, Int32 width, Int32 height)
        {
            this.game = game;
            this.sheet = sheet;
            this.width = width;
            this.height = height;

            sheetRect = new Rectangle(0, 0, width, height);
            drawPos = new Vector2(0, 0);
            worldPos = new Vector2(0, 0);
            // Integer division halves the frame size, so a 25-pixel-wide frame gets a centre X of
            // 12.
            center = new Vector2(width / 2, height / 2);

            // A new toon stays inactive until a caller sets Alive.
            Alive = false;
        }
    }
}
