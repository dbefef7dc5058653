namespace BatLBlocks
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// Alpha-blended smoke puffs; each effect adds up to 20 particles with a negative acceleration.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Allocates howManyEffects times 20 particles; 3 effects give a pool of 60.
        /// </summary>
        public ExplosionSmokeParticleSystem(CombaTris game, int howManyEffects)
            : base(game, howManyEffects) { }

        protected override void InitializeConstants()
        {
            // Content asset name; LoadContent fails if it cannot be loaded.
            textureFilename = "smoke";

            // set the speed range of the particles. since they aren't moving
            // very fast in this system, we don't need much variance in speed.
            minInitialSpeed = 20;
            // Equal bounds, so every particle starts at exactly 20 units per second.
            maxInitialSpeed = 20;

            // the acceleration here is negative, because we want the particles to slow
            // down over time ("smoke rising up in the air" slows down). another option
            // could be to give the particles a positive acceleration, so that they speed
            // up over time (like "a ball falling towards the ground gains speed").
            minAcceleration = -10;
            maxAcceleration = -50;

            // how long should particles stay alive? smoke lasts a long time - between
            // 1 and 2.5 seconds
            minLifetime = 1.0f;
            maxLifetime = 2.5f;

            // how big should particles bz? smoke particles are big - we want to waver
            // between 10% and 100% of our base texture, so we store different values here.
            minScale = .1f;
            maxScale = 1f;

            // number of particles that this system should produce.
            minNumParticles = 10;
            // The maximum also sets the pool size per effect.
            maxNumParticles = 20;

            // rotation speed of smoke particles - slower than the fire is good.
            minRotationSpeed = -MathHelper.Pi / 4;
            // At most 45 degrees per second, in either direction.
            maxRotationSpeed = MathHelper.Pi / 4;

            // we want to override the default blend state for smoke. the additive blend
            // state makes things that are white appear very bright - great for fire,
            // but not so helpful for smoke. using the AlphaBlend mode, alpha blends
            // the colors of the smoke with black, causing white smoke to slowly appear.
            spriteBlendMode = SpriteBlendMode.AlphaBlend;

            // As well as telling the graphics hardware which blendstate that we want to
            // use with this particle system, we also want to tell the game when to draw
            // this system. All particle systems should use the AlphaBlendDrawOrder or
            // AdditiveDrawOrder. With this if we wanted to mix particle effects, we
            // could specify a custom order that systems will be drawn in.
            DrawOrder = AlphaBlendDrawOrder;
        }
    }
}
