/*
 * Runs the title screen, which scatters randomly chosen, randomly placed block shapes over a
 * background image. Update adds ten new shapes per call until there are 1000. The shape types and
 * positions are kept in two parallel lists that Draw walks together, and Initialize empties both.
 * Escape, Back, Enter or Start all re-initialize the main menu and switch to it.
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
using BatLBlocks.Helpers;

namespace BatLBlocks
{
    public class TitleScreen : GameState
    {
        TetrisGrid grid;
        SpriteHelper backgroundImage;

        List<Point> positionsList = new List<Point>();
        List<int> blockTypeList = new List<int>();

        public TitleScreen(CombaTris game)
            : base(game)
        { 
            Microsoft.Xna.Framework.Content.ContentManager gamecontent = game.Services.GetService(typeof(ContentManager)) as ContentManager;
            // Borrows the Playing state's first player grid only for its block sprite, so the
            // Playing state must already be registered with the manager when this screen is
            // constructed.
            grid = ((PlayingGameState)Manager.GameStates[TetrisGameState.Playing]).playerGrids[0].grid;

            backgroundImage = new SpriteHelper(gamecontent.Load<Texture2D>("Background Images\\BlocksBackground"), null);
        }
        public void Initialize()
        {
            positionsList.Clear();
            blockTypeList.Clear();
        }

        public override void Update(GameTime gameTime)
        {
            if (InputHelper.IsNewKeyPress(Keys.Escape) || InputHelper.IsNewButtonPressAnyController(Buttons.Back))
            {
                ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                Manager.CurrentState = TetrisGameState.MainMenu;
            }
            else if (InputHelper.IsNewKeyPress(Keys.Enter) || InputHelper.IsNewButtonPressAnyController(Buttons.Start))
            {
                ((MainMenuGameState)Manager.GameStates[TetrisGameState.MainMenu]).Initialize();
                Manager.CurrentState = TetrisGameState.MainMenu;
            }

            // Starting from empty, ten shapes per call reach exactly 1000 after 100 calls, after
            // which the lists stop growing until Initialize clears them; shapes are still added in
            // a frame that switches to the main menu.
            if (positionsList.Count < 1000)
            {
                for (int i = 0; i < 10; i++)
                {
                    int blockType = RandomHelper.GetRandomInt(TetrisGrid.BlockTypeShapesNormal.GetLength(0) - 1);
                    // The type and position lists are appended together, so index i in both
                    // describes the same shape.
                    blockTypeList.Add(blockType);

                    Point pos = new Point();
                    // Positions span the whole relative screen, so shapes placed near the right or
                    // bottom edge can extend past it.
                    pos.X = RandomHelper.GetRandomInt(RelativeSpriteBatch.fullWidth);
                    pos.Y = RandomHelper.GetRandomInt(RelativeSpriteBatch.fullHeight);

                    positionsList.Add(pos);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (backgroundImage != null)
                backgroundImage.Render(new Rectangle(0, 0, RelativeSpriteBatch.fullWidth, RelativeSpriteBatch.fullHeight), Color.White);

            int vertSpace = 20;
            int horizSpace = vertSpace;

            for (int i = 0; i < positionsList.Count; i++)
            {
                int[,] shape = TetrisGrid.BlockTypeShapesNormal[blockTypeList[i]];
                Point pos = positionsList[i];

                // The loops run one past each dimension and read cell [x-1, y-1], so each shape is
                // drawn one cell (20 pixels) right of and below its position; the first index is
                // horizontal.
                for (int x = 0; x <= shape.GetLength(0); x++)
                {
                    for (int y = 0; y <= shape.GetLength(1); y++)
                    {
                        bool canDraw = (x > 0 && y > 0 && x - 1 < shape.GetLength(0) && y - 1 < shape.GetLength(1) && shape[x-1, y - 1] != 0);
                        // Cells are 19 pixels square on a 20-pixel pitch, which leaves a one-pixel
                        // gap, and they take the colour of their block type.
                        if (canDraw)
                            grid.blockSprite.Render(new Rectangle(pos.X + x * horizSpace, pos.Y + y * vertSpace, horizSpace - 1, vertSpace - 1), TetrisGrid.BlockColor[blockTypeList[i]]);

                    }
                }
            }
        }
        
    }
}
