/*
 * Picks the block each player gets next and draws a preview of it. SetNewRandomBlock returns the
 * block held in preview and picks a new one, either at random or, when blocks are shared, from a
 * list on the game object that each player walks with its own counter. An active ZVirus attack
 * turns the new preview into a left or right Z, and an active NoNextBlockVirus hides the preview
 * in Draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    public class NextBlock
    {
        private const int PreviewGridWidth = 5;
        private const int PreviewGridHeight = 5;

        private CombaTris game;
        private TetrisGrid grid;
        private SpriteFont spriteFont;
        /// <summary>
        /// This player's position in game.sharedNextBlocks; it advances by one for each shared
        /// block taken.
        /// </summary>
        public int currentSharedBlockCount = 0;
        private TetrisGrid.BlockTypes nextBlockType = TetrisGrid.BlockTypes.Empty;

        public Rectangle nextBlockRect;

        private TetrisGrid.BlockTypes GetNextBlockFromList()
        {
            //add to the list if we're getting close
            if (game.sharedNextBlocks.Count <= currentSharedBlockCount)
            {
                game.sharedNextBlocks.Add(RandomBlock());
            }
            // With 3 entries and the counter at 3, one block is appended first, entry 3 is
            // returned and the counter moves to 4; players further behind later read that same
            // entry.
            return game.sharedNextBlocks[currentSharedBlockCount++];
        }

        private TetrisGrid.BlockTypes RandomBlock()
        {
            // The Last* members mark the ends of the block groups; each enabled option moves min
            // or max to cover its group, and useClassicBlocks brings min down to 0.
            int maxEnum = (int)TetrisGrid.BlockTypes.LastClassicBlock;
            // With advanced blocks only, the draw starts after LastBasicBlock.
            int minEnum = (int)TetrisGrid.BlockTypes.LastBasicBlock;
            if (game.gameSettings.useNewBlocks)
            {
                maxEnum = (int)TetrisGrid.BlockTypes.LastBasicBlock;
                minEnum = (int)TetrisGrid.BlockTypes.LastClassicBlock;
            }
            if (game.gameSettings.useAdvancedBlocks)
            {
                maxEnum = (int)TetrisGrid.BlockTypes.LastAdvancedBlock;
            }
            if (game.gameSettings.useClassicBlocks)
            {
                minEnum = 0;
            }
            TetrisGrid.BlockTypes returnBlock = TetrisGrid.BlockTypes.Empty;
            // Empty and the three marker values are not real blocks, so any draw landing on one is
            // discarded and redrawn.
            while (returnBlock == TetrisGrid.BlockTypes.Empty ||
                returnBlock == TetrisGrid.BlockTypes.LastClassicBlock ||
                returnBlock == TetrisGrid.BlockTypes.LastBasicBlock ||
                returnBlock == TetrisGrid.BlockTypes.LastAdvancedBlock)
            {
                // A zero draw against extraChanceOfLine gives a Line whatever block sets are
                // enabled.
                if (RandomHelper.GetRandomInt(this.game.gameSettings.extraChanceOfLine) == 0)
                {
                    returnBlock = TetrisGrid.BlockTypes.Line;
                }
                else if (game.gameSettings.equalChanceForAllBlockTypes)
                {
                    // The result is minEnum + 1 plus a value drawn against maxEnum - minEnum - 1.
                    // With new blocks only (min 8, max 17), that is 9 plus a draw against 8; with
                    // advanced blocks only (min 17, max 25), 18 plus a draw against 7.
                    returnBlock = (TetrisGrid.BlockTypes)(1 + minEnum + RandomHelper.GetRandomInt(maxEnum - minEnum - 1));
                }
                else
                {
                    // randInt picks a group: under 50 gives classic if enabled, else under 80
                    // gives new if enabled, otherwise advanced. With all three sets on and randInt
                    // 65, classic is skipped and the new-block branch takes it.
                    int randInt = RandomHelper.GetRandomInt(100);
                    if (game.gameSettings.useClassicBlocks)
                    {
                        if (randInt < 50 || maxEnum == (int)TetrisGrid.BlockTypes.LastClassicBlock)
                        {
                            returnBlock = (TetrisGrid.BlockTypes)(1 + RandomHelper.GetRandomInt(7));
                            continue;
                        }
                    }
                    if (game.gameSettings.useNewBlocks)
                    {
                        if (randInt < 80 || maxEnum <= (int)TetrisGrid.BlockTypes.LastBasicBlock)
                        {
                            // This works out to LastClassicBlock plus a draw against 9; a zero
                            // draw hits the marker itself and the loop redraws.
                            returnBlock = (TetrisGrid.BlockTypes)(1 + RandomHelper.GetRandomInt(9) + (int)TetrisGrid.BlockTypes.LastClassicBlock - 1);
                            continue;
                        }
                    }
                    if (game.gameSettings.useAdvancedBlocks)
                    {
                        if (randInt < 100 || maxEnum <= (int)TetrisGrid.BlockTypes.LastAdvancedBlock)
                        {
                            returnBlock = (TetrisGrid.BlockTypes)(1 + RandomHelper.GetRandomInt(8) + (int)TetrisGrid.BlockTypes.LastBasicBlock - 1);
                            continue;
                        }
                    }
                }
            }
            return returnBlock;
        }

        private TetrisGrid.BlockTypes GetNextBlockType()
        {
            if (game.gameSettings.blocksAreSameForAllUsers)
            {
                return GetNextBlockFromList();
            }
            return RandomBlock();
        }

        /// <summary>
        /// The first call finds the preview Empty and fills it, so a real block is returned from
        /// the start; each call returns the previewed block and then refills the preview.
        /// </summary>
        public TetrisGrid.BlockTypes SetNewRandomBlock()
        {
            if (nextBlockType == TetrisGrid.BlockTypes.Empty)
            {
                nextBlockType = GetNextBlockType();
            }
            TetrisGrid.BlockTypes returnType = nextBlockType;
            // A new instance matches any active ZVirus because ActiveAttack compares type only.
            // While the virus is active GetNextBlockType is skipped, so a shared-list counter does
            // not advance.
            if (grid.player.activeAttacks.Contains(new ActiveAttack(TetrisGrid.BlockTypes.ZVirus)))
            {
                if (RandomHelper.GetRandomInt(2) == 0)
                {
                    nextBlockType = TetrisGrid.BlockTypes.RightZ;
                }
                else
                {
                    nextBlockType = TetrisGrid.BlockTypes.LeftZ;
                }
            }
            else
            {
                nextBlockType = GetNextBlockType();
            }

            return returnType;
        }

        public NextBlock(CombaTris setGame, TetrisGrid tetrisGrid, Rectangle setNextBlockRect)
        {
            this.game = setGame;
            grid = tetrisGrid;
            nextBlockRect = setNextBlockRect;

            spriteFont = this.game.Content.Load<SpriteFont>("Courier New");
        }



        /// <summary>
        /// Draws the NextBlock to the screen
        /// </summary>
        /// <param name="spriteBatch">The sprite batch to use to render the Block Type</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            spriteBatch.End();
            Rectangle drawRect = new Rectangle(nextBlockRect.X + 1, nextBlockRect.Y + 20, nextBlockRect.Width - 20, nextBlockRect.Height - 20);

            // Cell size in pixels: a 120 by 120 nextBlockRect gives a 100 by 100 drawing area and
            // 20-pixel cells, each filled 19 by 19 to leave a 1-pixel gap.
            int totalWidth = drawRect.Width / PreviewGridWidth;
            int totalHeight = drawRect.Height / PreviewGridHeight;

            int[,] shape = TetrisGrid.BlockTypeShapesNormal[(int)nextBlockType];
            for (int i = 0; i < PreviewGridWidth; i++)
            {
                for (int j = 0; j < PreviewGridHeight; j++)
                {
                    bool drawPiece = false;
                    if (!grid.player.activeAttacks.Contains(new ActiveAttack(TetrisGrid.BlockTypes.NoNextBlockVirus)))
                    {
                        // The shape is shifted one cell right and down, leaving the first column
                        // and row blank; cells past the shape's size stay empty, and the shape's
                        // first index runs horizontally.
                        drawPiece = i > 0 && j > 0 && i - 1 < shape.GetLength(0) && j - 1 < shape.GetLength(1) &&
                            shape[i - 1, j - 1] != 0;
                    }
                    
                    Color drawColor = TetrisGrid.BlockColor[drawPiece ? (int)nextBlockType : 0];
                    if (drawPiece)
                    {
                        grid.blockSprite.Render(new Rectangle(drawRect.X + (i * totalWidth), drawRect.Y + (j * totalHeight),
                            totalWidth - 1, totalHeight - 1), drawColor);
                    }
                }
            }
        }
    }
}
