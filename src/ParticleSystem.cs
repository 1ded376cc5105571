/*
 * Runs pooled 2D particle effects, plus a standalone snowflake sprite and the particle record
 * itself. The constructor lets the subclass fill its min/max ranges through InitializeConstants,
 * then allocates every particle up front and puts them all in a free queue. StartEffect takes
 * particles from that queue and randomises them. Update advances the active ones and hands expired
 * ones back to the queue. Draw fades each active particle in and out over its life and offsets it
 * by the tile screen's view.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace MyGame
{
    public abstract class ParticleSystem
    {
        private int howManyEffects;
        protected Particle[] particles;         // Particle container
        private Queue<Particle> freeParticles;  // Particles currently not in use
        /// <summary>
        /// One generator is shared by every particle system instance and by the static
        /// RandomBetween helper.
        /// </summary>
        protected static Random random = new Random();
        protected Game1 game;
        protected Texture2D texture;
        protected Vector2 drawPos;

        protected int minNumParticles, maxNumParticles;
        protected float minLifetime, maxLifetime;
        protected float minInitialSpeed, maxInitialSpeed;
        protected float minAcceleration, maxAcceleration;
        protected float minRotationSpeed, maxRotationSpeed;
        protected float minScale, maxScale;

        /// <summary>
        /// Called from the base constructor before the array is sized, and before any subclass
        /// constructor body runs, so overrides must set the range fields from values that are
        /// already available at that point.
        /// </summary>
        protected abstract void InitializeConstants();
        public static Random Random { get { return random; } }
        public int freeParticleCount { get { return freeParticles.Count; } }

        /// <summary>
        /// The particle effect constructor. Used to instantiate some variables and the like...
        /// </summary>
        protected ParticleSystem(Game1 game, int howManyEffects, Texture2D texture)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;
            this.texture = texture;
            drawPos = new Vector2(0, 0);

            // Length of a particle system
            InitializeConstants();

            // Initialize the particle array
            particles = new Particle[howManyEffects * maxNumParticles];
            // The pool holds howManyEffects full bursts; for example 3 effects with
            // maxNumParticles 20 gives 60 particles, all free at the start.
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
        }

        public void StartEffect(float x, float y, Color color)
        {
            // Random.Next excludes its upper bound, so a burst has between minNumParticles and
            // maxNumParticles - 1 particles; the loop also stops early when the queue is empty, so
            // live particles are never taken over.
            int particlesToCreate = random.Next(minNumParticles, maxNumParticles);
            for (int i = 0; i < particlesToCreate && freeParticleCount > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, new Vector2(x, y), color);
            }
        }

        protected virtual Vector2 PickRandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            // Unit vector from the angle, later scaled by speed and acceleration; subclasses can
            // override it to aim bursts.
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static float RandomBetween(float min, float max)
        {
            // Linear map of NextDouble's [0, 1) onto [min, max); for example min 2, max 6 and a
            // draw of 0.25 give 3.
            return min + (float)random.NextDouble() * (max - min);
        }

        protected virtual void InitializeParticle(Particle p, Vector2 where, Color color)
        {
            Vector2 direction = PickRandomDirection();

            // Determine the constants
            float velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = RandomBetween(minLifetime, maxLifetime);
            float scale = RandomBetween(minScale, maxScale);
            float rotation = RandomBetween(0, MathHelper.TwoPi);
            float rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);

            // Acceleration shares the launch direction, so a negative acceleration range slows a
            // particle along its own path.
            p.Initialize(where,
                         velocity * direction,
                         acceleration * direction,
                         lifetime,
                         scale,
                         rotation,
                         rotationSpeed,
                         color);
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Particle particle in particles)
            {
                // Only the active-to-inactive transition re-enqueues a particle, so each one sits
                // in the free queue at most once.
                if (particle.Active)
                {
                    particle.Update(dt);
                    if (!particle.Active)
                        freeParticles.Enqueue(particle);
                }
            }
        }

        public void Reset()
        {
            foreach (Particle particle in particles)
            {
                if (particle.Active)
                {
                    // Deactivating and enqueueing together keeps the queue matched to the inactive
                    // particles, which Update and StartEffect rely on.
                    particle.Active = false;
                    freeParticles.Enqueue(particle);
                }
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            float normalizedLifetime;
            float fadeAlpha;
            float alpha;
            Color color;

            foreach (Particle particle in particles)
            {
                if (particle.Active)
                {
                    normalizedLifetime = particle.timeSinceStart / particle.lifetime;
                    // Parabolic fade that is 0 at birth, 1 at half life and 0 at death; for
                    // example normalizedLifetime 0.25 gives 4 × 0.25 × 0.75 = 0.75.
                    fadeAlpha = 4 * normalizedLifetime *
                                (1 - normalizedLifetime);
                    alpha = 1f * fadeAlpha;
                    Vector4 v4 = new Vector4(particle.color.ToVector3(), alpha);
                    color = new Color(v4);
                    // Subtracting the tile screen's view offset turns world coordinates into
                    // screen coordinates.
                    drawPos.X = particle.position.X - game.tileScreen.ViewX;
                    drawPos.Y = particle.position.Y - game.tileScreen.ViewY;
                    spriteBatch.Draw(texture, drawPos, null, color,
                                     particle.rotation, particle.origin, particle.scale,
                                     SpriteEffects.None, 0);
                }
            }
        }
    }

    /// <summary>
    /// A flake that is not pooled: it drops by a fixed VelY and turns by VelRot on every call, and
    /// wraps around fixed bounds.
    /// </summary>
    public class SnowFlake
    {
        private Rectangle src;
        private Vector2 pos, org;
        private float VelY, VelRot, Angle;
        private Texture2D Texture;

        public SnowFlake(Texture2D texture, int x, int y, float vely, float velrot, float angle)
        {
            pos = new Vector2(x, y);
            org = new Vector2(0, 0);
            src = new Rectangle(672, 48, 24, 24);   // hard-coded snowflake
            Texture = texture;
            VelY = vely;
            VelRot = velrot;
            Angle = angle;
        }

        /// <summary>
        /// deltaX moves the flake opposite to the scroll, and both horizontal edges use a 1304 wrap
        /// span, so a flake at -13 reappears at 1291; vertically a flake past 732 moves up by 744,
        /// so 733 becomes -11.
        /// </summary>
        public void Update(float deltaX)
        {
            pos.X -= deltaX;
            if (deltaX > 0 && pos.X < -12)
                pos.X += 1304;
            else if (deltaX < 0 && pos.X > 1292)
                pos.X -= 1304;
            pos.Y += VelY;
            if (pos.Y > 732)
                pos.Y -= 744;
            Angle += VelRot;
        }

        public void Draw(SpriteBatch spriteBatch, float scale)
        {
            // With origin (0, 0) the flake turns about the top-left corner of its 24×24 source
            // cell.
            spriteBatch.Draw(Texture, pos, src, Color.White, Angle, org, scale, SpriteEffects.None, 0);
        }

    }

    /// <summary>
    /// Mutable pooled state; ParticleSystem owns every instance and reuses it through Initialize
    /// instead of allocating new ones.
    /// </summary>
    public class Particle
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;
        public float lifetime;
        public float timeSinceStart;
        public float scale;
        public float rotation, rotationSpeed;

        public Vector2 origin;
        public Color color;
        public bool Active;

        public void Initialize(Vector2 position, Vector2 velocity,
                               Vector2 acceleration, float lifetime,
                               float scale, float rotation,
                               float rotationSpeed, Color color)
        {
            Active = true;
            this.position = position;
            this.velocity = velocity;
            this.acceleration = acceleration;
            this.lifetime = lifetime;
            this.scale = scale;
            this.rotationSpeed = rotationSpeed;
            // Resetting the age lets a recycled particle run its full new lifetime.
            this.timeSinceStart = 0;

            this.rotation = rotation;
            this.color = color;
        }

        public void Update(float dt)
        {
            // Velocity is updated before position, so the acceleration already affects this step's
            // movement; for example v 10, a 20 and dt 0.5 give v 20 and a move of 10.
            velocity += acceleration * dt;
            position += velocity * dt;
            rotation += rotationSpeed * dt;
            timeSinceStart += dt;
            // The test is strictly greater, so on the frame where the age equals lifetime the
            // particle is still drawn, with a fade of 0.
            if (timeSinceStart > lifetime)
                Active = false;
        }

    }
}
