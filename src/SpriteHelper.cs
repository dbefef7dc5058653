using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BatLBlocks.Helpers
{
    /// <summary>
    /// A texture, or a part of one, drawn on the 1024x768 canvas. Render only queues the sprite;
    /// CombaTris.Draw calls DrawSprites once a frame, so sprites land beneath the text that the
    /// states draw themselves.
    /// </summary>
    public class SpriteHelper
    {
        struct QueuedSprite
        {
            public SpriteHelper sprite;
            public Rectangle rect;
            public Color color;
        }

        static List<QueuedSprite> queuedSprites = new List<QueuedSprite>();

        Texture2D texture;
        /// <summary>
        /// The part of the texture to draw, null for all of it.
        /// </summary>
        Rectangle? sourceRect;

        public SpriteHelper(Texture2D setTexture, Rectangle? setSourceRect)
        {
            texture = setTexture;
            sourceRect = setSourceRect;
        }

        public SpriteHelper(Texture2D setTexture)
            : this(setTexture, null)
        {
        }

        public void Render(Rectangle rect, Color color)
        {
            QueuedSprite queued = new QueuedSprite();
            queued.sprite = this;
            queued.rect = rect;
            queued.color = color;
            queuedSprites.Add(queued);
        }

        public void Render(Rectangle rect)
        {
            Render(rect, Color.White);
        }

        /// <summary>
        /// Draws at the sprite's own size.
        /// </summary>
        public void Render(int x, int y, Color color)
        {
            Rectangle source = sourceRect.HasValue ? sourceRect.Value : texture.Bounds;
            Render(new Rectangle(x, y, source.Width, source.Height), color);
        }

        /// <summary>
        /// Draws every queued sprite in the order queued and empties the queue. The batch scales
        /// the canvas to the width x height viewport.
        /// </summary>
        public static void DrawSprites(int width, int height, RelativeSpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            foreach (QueuedSprite queued in queuedSprites)
            {
                spriteBatch.Draw(queued.sprite.texture, queued.rect, queued.sprite.sourceRect, queued.color);
            }
            spriteBatch.End();
            queuedSprites.Clear();
        }
    }
}
