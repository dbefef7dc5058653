/*
 * Keeps an ordered list of menu items and a current index, and moves the selection forward or
 * backward with wrap-around while skipping disabled items. Draw stacks the item names centred on
 * the viewport and colours the selected item and disabled items differently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BatLBlocks
{
    public class Menu
    {
        /// <summary>
        /// Draw uses this to draw outlined text; the constructor leaves it unset, so it must be
        /// assigned before Draw runs.
        /// </summary>
        public CombaTris game;
        public int currentItem;

        public MenuItem SelectedItem
        {
            get
            {
                // Returns null for an empty list; otherwise, the item at currentItem.
                if (Items.Count > 0)
                    return Items[currentItem];
                return null;
            }
        }
        public void SelectNext()
        {
            if (Items.Count > 0)
            {
                do
                {
                    // The modulo wraps from the last item to the first, and the loop repeats until
                    // it lands on an item that is not disabled.
                    currentItem = (currentItem + 1) % Items.Count;
                } while (SelectedItem.IsDisabled);
            }
        }
        public void SelectPrevious()
        {
            if (Items.Count > 0)
            {
                do
                {
                    currentItem--;
                    if (currentItem < 0)
                        currentItem = Items.Count - 1;
                } while (SelectedItem.IsDisabled);
            }
        }
        public void SelectItem(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                // Starting one past the target and stepping back selects the target if it is
                // enabled, or else the nearest enabled item before it; with items A, a disabled
                // blank and Back, SelectItem(1) ends on A.
                currentItem = index + 1;
                SelectPrevious(); 
            }
        }
        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i];
                // Each name is centred horizontally, and the first is centred on one third of the
                // viewport height; each later item moves down by 1.1 times its own text height per
                // index.
                Vector2 position = new Vector2(spriteBatch.GraphicsDevice.Viewport.Width / 2, spriteBatch.GraphicsDevice.Viewport.Height / 3);
                position -= font.MeasureString(item.Name) * 0.5f;
                position.Y += i * (font.MeasureString(item.Name).Y * 1.1f);
                Color color = Color.CornflowerBlue;
                if (item == SelectedItem) color = Color.Red;
                else if (item.IsDisabled) color = Color.DarkSlateGray;
                game.DrawOutlinedText(spriteBatch, font, item.Name, position, color, Color.Black, 1);
            }
            spriteBatch.End();

        }
        public List<MenuItem> Items = new List<MenuItem>();
        public Menu()
        {
        }
    }
}
