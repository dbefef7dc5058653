using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace BatLBlocks {
    /// <summary>
    /// A particle system for a simple smoke plume.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        /// <summary>
        /// The slow speeds and long lifetimes give a slow plume that stays on screen.
        /// </summary>
        public SmokePlumeParticleSystem(CombaTris game, int howManyEffects) :
            base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            // set the texture name
            textureFilename = "smoke";

            // set the speed of the particles randomly between 20 units/s and 100 units/s
            minInitialSpeed = 20;
            maxInitialSpeed = 100;

            // set the acceleration randomly between 0 and 0
            minAcceleration = 0;
            maxAcceleration = 0;

            // set the lifetime randomly between 5 and 7 seconds
            minLifetime = 5.0f;
            maxLifetime = 7.0f;

            // set the scale randomly between 0.5 and 1.0
            minScale = 0.5f;
            maxScale = 1f;

            // create between 7 and 15 particles per creation
            minNumParticles = 7;
            maxNumParticles = 15;

            // rotate between -22.5 and 22.5 degrees per second
            minRotationSpeed = -(float)Math.PI / 8.0f;
            maxRotationSpeed = (float)Math.PI / 8.0f;

            // alpha blend the texture
            spriteBlendMode = SpriteBlendMode.AlphaBlend;

            // draw particles after sprites
            DrawOrder = AlphaBlendDrawOrder;
        }

        /// <summary>
        /// Picks a direction within 10 degrees of straight up. Y is negated because screen Y grows
        /// downward, e.g. 90 degrees gives (0, -1).
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            float randomAngle = CombaTris.RandomBetween(MathHelper.ToRadians(80),
                                                    MathHelper.ToRadians(100));
            Vector2 direction = Vector2.Zero;

            direction.X = (float)Math.Cos(randomAngle);
            direction.Y = -(float)Math.Sin(randomAngle);

            return direction;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            // first, call the base class's InitializeParticle. This will
            // make sure that all parameters are handled exactly as we 
            // intended. 
            base.InitializeParticle(p, where);

            // give the particle a small random sideways acceleration so the smoke drifts
            p.Acceleration.X += CombaTris.RandomBetween(0, 10);
        }
    }
}
