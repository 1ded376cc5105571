/*
 * Configures a particle effect that throws fragments outward, pulls them down, and draws them
 * relative to the tile screen's current view. InitializeConstants sets the random ranges the
 * ParticleSystem base works from. InitializeParticle lets the base set up each particle first and
 * then fixes its pivot and gravity. Draw skips inactive particles and converts each world position
 * to screen space before drawing.
 */
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    // this small class sets up and draws the balloon pop particle system
    public class BalloonPop : ParticleSystem
    {
        public BalloonPop(Game1 game, int howManyEffects, Texture2D texture)
            : base(game, howManyEffects, texture)
        {
        }

        // sets the particle-related constants for a balloon pop particle system
        protected override void InitializeConstants()
        {
            minInitialSpeed = 100.0f;
            maxInitialSpeed = 450.0f;

            // Left at zero here; each particle's acceleration is written directly in
            // InitializeParticle instead.
            minAcceleration = 0.00f;
            maxAcceleration = 0.00f;

            minLifetime = 1.0f;
            maxLifetime = 3.0f;

            minScale = 0.50f;
            maxScale = 1.25f;

            // number of particles that are added each generation
            minNumParticles = 20;
            // With min and max equal there is no spread in how many particles a burst adds.
            maxNumParticles = 20;

            // Spin runs from -25π to 25π, about ±78.5, so fragments turn either way.
            minRotationSpeed = -MathHelper.Pi * 25.0f;
            maxRotationSpeed = MathHelper.Pi * 25.0f;
        }

        protected override void InitializeParticle(Particle p, Vector2 where, Color color)
        {
            // Base setup runs first so the origin and acceleration set below are not overwritten
            // by it.
            base.InitializeParticle(p, where, color);

            // The pivot for rotation and scaling in SpriteBatch.Draw; (8, 8) is the centre only
            // for a 16×16 texture.
            p.origin = new Vector2(8, 8);

            p.acceleration.X = 0.00f;
            // Screen Y grows downward, so a positive 500 pulls every fragment down like gravity,
            // whatever its launch direction.
            p.acceleration.Y = 500.00f;
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    // World to screen: e.g. a particle at X = 900 with ViewX = 640 is drawn at X =
                    // 260.
                    drawPos.X = p.position.X - game.tileScreen.ViewX;
                    drawPos.Y = p.position.Y - game.tileScreen.ViewY;
                    spriteBatch.Draw(texture, drawPos, null, p.color, p.rotation, p.origin, p.scale, SpriteEffects.None, 0.0f);
                }
            }
        }
    }
}
