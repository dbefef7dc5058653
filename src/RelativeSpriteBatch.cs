/*
 * Lets callers draw in a fixed 1024x768 layout that is scaled to the viewport height and centered
 * horizontally. Scale and offset are static, so every instance shares them, and Resize must be run
 * again after the viewport changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BatLBlocks {
    public class RelativeSpriteBatch : SpriteBatch
    {
        public const int fullHeight = 768;
        public const int fullWidth = 1024;
        static float scale;
        static int offset;

        public RelativeSpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            Resize();
        }

        public void Resize()
        {
            Viewport viewport = GraphicsDevice.Viewport;
            scale = viewport.Height / (float)fullHeight;
            // Example: a 1280x720 viewport gives scale 720/768 = 0.9375, a scaled width of 960 and
            // offset (1280 - 960) / 2 = 160.
            offset = (int)((viewport.Width - fullWidth * scale) / 2f);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            this.Draw(texture, position, null, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color)
        {
            base.Draw(texture, new Vector2((int)(position.X * scale + offset), (int)(position.Y * scale)),
                      source, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public void Draw(Texture2D texture, Rectangle position, Rectangle? source, Color color)
        {
            // The stretch factors come from the full texture size, not the source rectangle, and
            // are multiplied by the layout scale; positions are truncated to whole pixels.
            float xScale = (float)position.Width / texture.Width;
            float yScale = (float)position.Height / texture.Height;

            base.Draw(texture, new Vector2((int)(position.X * scale + offset), (int)(position.Y * scale)),
                      source, color, 0, Vector2.Zero, new Vector2(scale * xScale, scale * yScale), SpriteEffects.None, 0);
        }
    }
}
