namespace BatLBlocks {
    /// <summary>
    /// A particle emitter for exploding blocks.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(CombaTris game, int howManyEffects) :
            base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            // Uses the block texture, so the pieces look like broken blocks.
            textureFilename = "Block";

            minInitialSpeed = 50;
            maxInitialSpeed = 500;

            // set the acceleration randomly between 0 and 0
            minAcceleration = 0;
            maxAcceleration = 0;

            // set the lifetime randomly between 0.5 and 2 seconds
            minLifetime = 0.5f;
            maxLifetime = 2.0f;

            // set the scale randomly between 0.1 and 1.0
            minScale = 0.1f;
            maxScale = 1.0f;

            // create between 15 and 20 particles per creation
            minNumParticles = 15;
            maxNumParticles = 20;

            minRotationSpeed = -(float)System.Math.PI / 4.0f;
            maxRotationSpeed = (float)System.Math.PI / 4.0f;

            // Additive blending brightens where particles overlap.
            spriteBlendMode = Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive;

            // draw particles after sprites
            DrawOrder = AdditiveDrawOrder;
        }

        protected override void InitializeParticle(Particle p, Microsoft.Xna.Framework.Vector2 where)
        {
            base.InitializeParticle(p, where);

            // slow the particle to a stop over its lifetime
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
    }
}
