/*
 * Wraps a texture so that it is positioned and drawn by its centre rather than its top-left
 * corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BatLBlocks
{
    public class Sprite
    {
        private Vector2 center;

        public Vector2 Position = Vector2.Zero;
        
        private Texture2D texture;
        public Rectangle Bounds
        {
            // The top-left corner is Position minus half the size: a 64 by 32 texture at (100, 50)
            // gives the rectangle (68, 34, 64, 32).
            get { return new Rectangle((int)(Position.X - center.X), (int)(Position.Y - center.Y), texture.Width, texture.Height); }
        }
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
        }

        public Sprite(Texture2D spriteTexture)
        {
            texture = spriteTexture;
            // Integer division, so for odd sizes the centre is rounded down.
            center = new Vector2(spriteTexture.Width / 2, spriteTexture.Height / 2);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Position is truncated to whole pixels, and center is passed as the origin, so
            // Position lands on the middle of the texture.
            spriteBatch.Draw(texture, new Vector2((int)Position.X, (int)Position.Y), null, Color.White, 0, center, 1f, SpriteEffects.None, 0);
        }
    }
}
