using Microsoft.Xna.Framework;

namespace BatLBlocks
{
    /// <summary>
    /// One particle of a ParticleSystem. It is active while its age is below its lifetime.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        /// <summary>
        /// In seconds; setting it to 0 retires the particle.
        /// </summary>
        public float Lifetime;
        public float TimeSinceStart;
        public float Scale;
        public float Rotation;
        public float RotationSpeed;

        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0.0f;
            Rotation = CombaTris.RandomBetween(0, MathHelper.TwoPi);
        }

        /// <summary>
        /// Moves the particle by its velocity, speeds it up by its acceleration, turns it and ages
        /// it by dt seconds.
        /// </summary>
        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
