/*
 * Animates up to two tossed crown sprites as reusable particles in world space. NewCrown starts
 * one at the caller's position and velocity, with a constant downward pull and a random spin.
 * Update advances each active one by the elapsed seconds, and Draw turns world positions into
 * screen positions by subtracting the tile screen's view offset. Both particles are created once
 * in the constructor and never replaced, and Reset deactivates them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public class CrownToss
    {
        protected Game1 game;

        protected Texture2D texture;
        protected Rectangle textureRect;     // source rectangle of the crown (48x48)
        protected Particle[] crown;
        protected Vector2 drawPos;

        /// <summary>
        /// One static generator is shared by every CrownToss instance and by anyone using the
        /// public Random property.
        /// </summary>
        protected static Random random = new Random();
        public static Random Random
        {
            get { return random; }
        }

        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        //----------------------------------------------------------------
        // Constructor
        public CrownToss(Game1 game, Texture2D texture, Rectangle textureRect)
        {
            this.game = game;
            this.texture = texture;
            this.textureRect = textureRect;

            // Parameters and variables used to set up new Crown particles
            drawPos = new Vector2(0, 0);

            // The spin range is -10π to 10π radians, so a crown can turn up to five times either
            // way.
            minRotationSpeed = -10 * MathHelper.Pi;
            maxRotationSpeed = 10 * MathHelper.Pi;

            crown = new Particle[2];
            crown[0] = new Particle();
            crown[1] = new Particle();
            Reset();
        }

        // Since there's no Random.Next(float, float) function, we
        // need to create one.
        public static float RandomBetween(float min, float max)
        {
            // Scales NextDouble's [0, 1) into [min, max); for example, min -10π, max 10π and a
            // draw of 0.25 give -10π + 0.25 × 20π = -5π.
            return min + (float)random.NextDouble() * (max - min);
        }

        public void NewCrown(Vector2 where, Vector2 velocity)
        {
            // Slot 0 is used unless it is active, in which case slot 1 is used; with both active,
            // slot 1 is restarted and its old toss is lost.
            int i = 0;
            if (crown[i].Active) ++i;

            // Positive Y is down on screen, so this acceleration pulls the crown back toward the
            // ground after an upward toss.
            Vector2 acceleration = new Vector2(0, 500);
            float lifetime = 120.0f;
            float scale = 1.0f;
            float rotation = 0.0f;
            float rotationSpeed = RandomBetween(
                minRotationSpeed, maxRotationSpeed);

            // Initialize the particle
            crown[i].Initialize(where, velocity, acceleration, lifetime, scale,
                rotation, rotationSpeed, Color.White);
            // Rotation and placement are centred on the middle of the 48x48 source frame, so the
            // crown spins about its own centre.
            crown[i].origin = new Vector2(24, 24); // Equal to textureRect.Width/2
        }

        public void Reset()
        {
            crown[0].Active = false;
            crown[1].Active = false;
        }

        public void Update(GameTime gameTime)
        {
            // Compute the time elapsed since the last update.
            float timeSinceLastUpdate = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // If the crown is active, update it.
            if (crown[0].Active)
            {
                crown[0].Update(timeSinceLastUpdate);
            }
            if (crown[1].Active)
            {
                crown[1].Update(timeSinceLastUpdate);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < 2; ++i)
            {
                if (crown[i].Active)
                {
                    // Particle positions are in world coordinates; subtracting the tile screen's
                    // view offset gives the on-screen position.
                    drawPos.X = crown[i].position.X - game.tileScreen.ViewX;
                    drawPos.Y = crown[i].position.Y - game.tileScreen.ViewY;

                    spriteBatch.Draw(texture, drawPos, textureRect, crown[i].color,
                        crown[i].rotation, crown[i].origin, crown[i].scale,
                        SpriteEffects.None, 0f);
                }
            }
        }
    }
}
