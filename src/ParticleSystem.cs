namespace BatLBlocks
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// A subclass of DrawableGameComponent that has been customized to
    /// draw multiple 2D particles using point sprites.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {

        /// <summary>
        /// The draw order for particle systems. Particles are drawn
        /// after everything else in the game.
        /// </summary>
        public const int AlphaBlendDrawOrder = 100;
        /// <summary>
        /// Higher than AlphaBlendDrawOrder, so additive systems draw after alpha-blended ones.
        /// </summary>
        public const int AdditiveDrawOrder = 200;

        // how many of each effect can occur at one time?
        int howManyEffects;

        // This is a texture for this particle system. Every
        // particle system can have only one texture.
        Texture2D texture;

        // This is an array of all of the particles used by this system.
        // These are reused, so that the individual particles can move
        // around, fade, die and be reborn all without triggering any
        // allocations in the main game engine.
        Particle[] particles;

        // This queue contains the particles which are free. A queue is a
        // FIFO structure -- the first one to get in line is the first one
        // to get handled. As particles are used they are taken from this
        // queue, and once they are done they are retired back into it
        // so that they can be used again.
        Queue<Particle> freeParticles;

        // game needs to be stored for LoadContent
        CombaTris game;

        // the origin when we're drawing textures
        Vector2 origin;

        /// <summary>
        /// The range of how many particles each effect adds. The maximum
        /// also sets how many particles this system allocates per effect.
        /// </summary>
        protected int minNumParticles, maxNumParticles;

        /// <summary>
        /// The name of the texture to draw for each particle.
        /// </summary>
        protected string textureFilename;

        /// <summary>
        /// Controls how quickly particles will move when first created.
        /// Particles will be created with a random velocity between
        /// MinInitialSpeed and MaxInitialSpeed
        /// </summary>
        protected float minInitialSpeed, maxInitialSpeed;

        /// <summary>
        /// Controls how quickly particles will accelerate over time.
        /// as they move. Each particle will be assigned an acceleration
        /// from MinAcceleration to MaxAcceleration, and will constantly
        /// accelerate in the direction that it is moving.
        /// </summary>
        protected float minAcceleration, maxAcceleration;

        /// <summary>
        /// These values control the speed at which particles will
        /// rotate over time. Each particle is assigned a
        /// rotationSpeed from MinRotationSpeed to MaxRotationSpeed,
        /// and in update will rotate at that speed. Because this
        /// rotation is passed to SpriteBatch.Draw, the art for
        /// these particles is assumed to rotate clockwise.
        /// </summary>
        protected float minRotationSpeed, maxRotationSpeed;

        /// <summary>
        /// Controls how long the current particle will
        /// last onscreen. Each particle is given a random Lifetime
        /// between MinLifetime and MaxLifetime. After this many
        /// seconds onscreen, the particle will retire into the
        /// freeParticles queue.
        /// </summary>
        protected float minLifetime, maxLifetime;

        /// <summary>
        /// Controls how large the particle will appear on screen.
        /// When initialized, each particle will be assigned a
        /// random scale between MinScale and MaxScale.
        /// </summary>
        protected float minScale, maxScale;


        /// <summary>
        /// How many particles are in the pool?
        /// </summary>
        public int FreeParticleCount { get { return freeParticles.Count; } }

        #region setup
        /// <summary>
        /// Constructs a particle system manager.
        /// </summary>
        /// <param name="game">The Game instance which will contain this system.</param>
        /// <param name="howManyEffects">how many of this type of effect can occur at once.</param>
        protected ParticleSystem(CombaTris game, int howManyEffects)
            : base(game)
        {
            // Kept for LoadContent, which loads through game.Content, and for Draw, which uses
            // game.spriteBatch.
            this.game = game;
            this.howManyEffects = howManyEffects;
        }

        /// <summary>
        /// This function should set the constant values that customize
        /// this particle system. For example, particles in a smoke system
        /// will live longer but move slower than particles in a fire system.
        /// </summary>
        protected abstract void InitializeConstants();

        // this blend mode is required by this particle system.
        // sub classes should set this correctly in the InitializeConstants function.
        protected SpriteBlendMode spriteBlendMode;

        /// <summary>
        /// Initializes the particle system by allocating memory, and then setting
        /// all particles as free. This also sets the constants on the particles that
        /// will control how they move, and from which texture they are drawn.
        /// </summary>
        public override void Initialize()
        {
            // Must run first: maxNumParticles sizes the pool below and textureFilename is read in
            // LoadContent.
            InitializeConstants();

            // The particle array and the free particle queue are
            // allocated once, and then reused. This means that once the game
            // starts running, there are no more allocations necessary from this system.
            particles = new Particle[howManyEffects * maxNumParticles];
            // The pool holds howManyEffects full-size effects; with howManyEffects 3 and
            // maxNumParticles 20 it has 60 particles, all starting in the free queue.
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);

            // Initialize the particles, and add them to the free particle queue.
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }

            // base.Initialize calls LoadContent, so it comes last, after the constants are set.
            base.Initialize();
        }

        /// <summary>
        /// This function loads particle system texture.
        /// </summary>
        protected override void LoadContent()
        {
            //sub classes need to set the TextureFilename property for this to be successful
            if (string.IsNullOrEmpty(textureFilename))
            {
                string message = "textureFilename wasn't set properly, so the " +
                    "particle system doesn't know what texture to load. Make " +
                    "sure your particle system's InitializeConstants function " +
                    "properly sets textureFilename.";

                // Thrown at load time rather than leaving the system to draw with no texture.
                throw new InvalidOperationException(message);
            }

            //load the texture, get the origin
            texture = game.Content.Load<Texture2D>(textureFilename);

            // Centre of the texture, so rotation and scale pivot on the middle; integer division
            // rounds down, so a width of 63 gives 31.
            origin.X = texture.Width / 2;
            origin.Y = texture.Height / 2;

            base.LoadContent();
        }
        #endregion

        #region updates
        /// <summary>
        /// Adds new particles to the system.
        /// </summary>
        /// <param name="where">position in the world to add the new particles.</param>
        public void AddParticles(Vector2 where)
        {

            // The loop also stops when the pool runs dry, so an effect then gets fewer particles
            // instead of an error or a new allocation.
            int num = CombaTris.Random.Next(minNumParticles, maxNumParticles);
            for (int i = 0; i < num && freeParticles.Count > 0; ++i)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }

            // Also true when the last free particle was just taken, not only when some were
            // missing.
            if (freeParticles.Count <= 0)
            {
                System.Console.WriteLine("out of particles");
            }
        }

        /// <summary>
        /// Is there any active particles?
        /// </summary>
        public bool ActiveParticles()
        {
            // Any particle out of the free queue counts as active; this holds only while each
            // particle is queued at most once.
            return (freeParticles.Count != (howManyEffects * maxNumParticles));
        }

        /// <summary>
        /// Init an individual particle.     
        /// </summary>
        /// <param name="p">the particle object to initialize.</param>
        /// <param name="where">position in the world of the particle.</param>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            // Speed and acceleration share this unit direction, so a negative acceleration pushes
            // against the starting velocity.
            Vector2 direction = PickRandomDirection();

            // pick some random values for our particle
            float speed = CombaTris.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = CombaTris.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = CombaTris.RandomBetween(minLifetime, maxLifetime);
            float scale = CombaTris.RandomBetween(minScale, maxScale);
            float rotationSpeed = CombaTris.RandomBetween(minRotationSpeed, maxRotationSpeed);

            // then initialize it with those random values. initialize will save those,
            // and make sure it is marked as active.
            p.Initialize(where, speed * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }


        /// <summary>
        /// Chooses a random direction for a particle to drift.
        /// 
        /// this method will be called once for each particle to set its 
        /// drift direction. Override this method if you want to choose 
        /// drift direction using a different method than this.
        /// </summary>        
        protected virtual Vector2 PickRandomDirection()
        {
            // A uniform angle over the full circle gives a unit vector; pi/2 gives (0, 1), which
            // points down the screen in sprite coordinates.
            float angle = CombaTris.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle),
                               (float)Math.Sin(angle));
        }


        public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Walks the whole fixed array every frame, active or not; the free queue is not
            // consulted here.
            foreach (Particle particle in particles)
            {
                if (particle.Active)
                {
                    particle.Update(elapsedTime);

                    // If that update finished this partilce, put it
                    // back in the free pile.
                    if (!particle.Active)
                    {
                        // Only particles that turned inactive during this update are returned, so
                        // each goes back to the queue once per life.
                        freeParticles.Enqueue(particle);
                    }
                }
            }

            base.Update(gameTime);
        }

        public void EmptyParticleList()
        {
            // Returns every active particle to the free queue at once, leaving the pool full for
            // the next AddParticles.
            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Lifetime = 0;
                    freeParticles.Enqueue(p);
                }
            }
        }
        #endregion

        #region draw

        /// <summary>
        /// Draws the particle system.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // Uses the blend mode the subclass chose in InitializeConstants.
            game.spriteBatch.Begin(spriteBlendMode);

            foreach (Particle particle in particles)
            {
                // skip any inactive particles.
                if (!particle.Active)
                    continue;


                // normalized lifetime is a value from 0 to 1 and represents how far
                // a particle is through its lifetime. 0.0 is brand new, 1.0 is dead.
                float normalizedLifetime = particle.TimeSinceStart / particle.Lifetime;

                // the alpha starts at 0, rises to 1 at the middle of the particle's
                // life, and returns to zero when the particle dies.
                float fade = 4 * normalizedLifetime * (1 - normalizedLifetime);

                // and then we can draw the particle.
                Color tintColor = new Color(new Vector4(1, 1, 1, fade));
                // Grows from 75% to 100% of the particle's scale over its life; with Scale 0.8,
                // halfway through it draws at 0.7, where fade reaches 1.
                float scale = particle.Scale * (0.75f + 0.25f * normalizedLifetime);

                // Drawn around the centre origin with no source rectangle, so the whole texture is
                // used.
                game.spriteBatch.Draw(texture, particle.Position, null, tintColor,
                    particle.Rotation, origin, scale, SpriteEffects.None, 0);
            }

            game.spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
