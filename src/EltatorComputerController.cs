using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BatLBlocks.Helpers;

namespace BatLBlocks
{
    /// <summary>
    /// Computer player that tries the current block in every rotation and column on the live grid,
    /// rates each landing, then returns one move toward the best.
    /// </summary>
    class EltatorComputerController : ComputerController
    {
        int elapsedGameMs = 0;
        /// <summary>
        /// Decisions come about every 750 ms; the frames in between return None.
        /// </summary>
        int timeBetweenDecisions = 750;
        int nextAIDecision = 0;
        public bool simpleAI;

        public EltatorComputerController(CombaTris parentGame, Player owningPlayer, TetrisGrid gridToControl) :
            base(parentGame, owningPlayer, gridToControl)
        {

        }

        /// <summary>
        /// Copies both grids cell by cell into arrays the caller has already allocated at grid
        /// size; the arrays are reused, not replaced.
        /// </summary>
        private void BackupState(ref TetrisGrid.BlockTypes[,] gridBackup, ref bool[,] floatingGridBackup, ref Point pointPosBackup)
        {
            for (int i = 0; i < grid.GridWidth; i++)
                for (int j = 0; j < grid.GridHeight; j++)
                {
                    gridBackup[i, j] = grid.grid[i, j];
                    floatingGridBackup[i, j] = grid.floatingGrid[i, j];
                }

            pointPosBackup = grid.currentBlockPos;
        }

        private void RestoreState(TetrisGrid.BlockTypes[,] gridBackup, bool[,] floatingGridBackup, Point pointPosBackup)
        {
            for (int i = 0; i < grid.GridWidth; i++)
                for (int j = 0; j < grid.GridHeight; j++)
                {
                    grid.grid[i, j] = gridBackup[i, j];
                    grid.floatingGrid[i, j] = floatingGridBackup[i, j];
                }

            grid.currentBlockPos = pointPosBackup;
        }

        public override TetrisGrid.MoveTypes Update(GameTime gameTime)
        {
            int msDiff = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            elapsedGameMs += msDiff;

            TetrisGrid.MoveTypes moveToMake = TetrisGrid.MoveTypes.None;

            // Heal has priority over every move and is sent each frame while the player still has
            // med kits and the score is over 20.
            if (player.numMedKits > 0 && player.grid.score > 20)
                return TetrisGrid.MoveTypes.Heal;

            if (elapsedGameMs > nextAIDecision)
            {
                //backup the grid, and position information
                TetrisGrid.BlockTypes[,] gridBackup = new TetrisGrid.BlockTypes[grid.GridWidth, grid.GridHeight];
                bool[,] floatingGridBackup = new bool[grid.GridWidth, grid.GridHeight];
                Point pointPosBackup = grid.currentBlockPos;
                // Every trial below changes the live grid, so this snapshot has to be taken before
                // any trial and put back at the end of each rotation.
                BackupState(ref gridBackup, ref floatingGridBackup, ref pointPosBackup);

                //backups for each attempted position, and for the start of each rotation
                TetrisGrid.BlockTypes[,] initialLoopGridBackup = new TetrisGrid.BlockTypes[grid.GridWidth, grid.GridHeight];
                bool[,] initialLoopFloatingGridBackup = new bool[grid.GridWidth, grid.GridHeight];
                Point initialLoopPointPosBackup = grid.currentBlockPos;

                TetrisGrid.BlockTypes[,] initialBlockLoopGridBackup = new TetrisGrid.BlockTypes[grid.GridWidth, grid.GridHeight];
                bool[,] initialBlockLoopFloatingGridBackup = new bool[grid.GridWidth, grid.GridHeight];
                Point initialBlockLoopPointPosBackup = grid.currentBlockPos;

                int bestLeft = 0;
                int bestRight = 0;
                int bestRotated = 0;
                // bestLeft and bestRight rate only unrotated moves to the left and right; bestDrop
                // is the unrotated drop in place, and bestRotated is the best of all rotated trials.
                int bestDrop = 0;

                int scoreForPos = 0;

                //loop four times, once for each rotation
                for (int rLoop = 0; rLoop < 4; rLoop++)
                {
                    //rotate the block into this loop's orientation
                    for (int rotationLoop = 0; rotationLoop < rLoop; rotationLoop++)
                        grid.MoveBlock(TetrisGrid.MoveTypes.Rotate);

                    //backup current stuff for initial loop
                    BackupState(ref initialBlockLoopGridBackup, ref initialBlockLoopFloatingGridBackup, ref initialBlockLoopPointPosBackup);

                    //first scan all the way left, then restore for the right scan
                    while (grid.currentBlockPos.X >= 0)
                    {
                        if (!grid.MoveBlock(TetrisGrid.MoveTypes.Left))
                            break;

                        //backup our attempt
                        BackupState(ref initialLoopGridBackup, ref initialLoopFloatingGridBackup, ref initialLoopPointPosBackup);

                        //drop it where we moved it
                        grid.MoveBlock(TetrisGrid.MoveTypes.Drop);

                        scoreForPos = GetScoreForCurrentPosition();
                        // Only the unrotated trials can be reached by one left or right move, so
                        // only they feed bestLeft.
                        if (rLoop == 0)//for the first rotation we're zoomin' left for real
                        {
                            if (scoreForPos > bestLeft)
                            {
                                bestLeft = scoreForPos;
                                System.Console.WriteLine("Best left X pos: " + grid.currentBlockPos.X + " = " + bestLeft);
                            }
                        }
                        else//for the remaining we're just priming bestRotated
                        {
                            if (scoreForPos > bestRotated)
                                bestRotated = scoreForPos;
                        }

                        //overwrite the grid, and position information with our backups
                        RestoreState(initialLoopGridBackup, initialLoopFloatingGridBackup, initialLoopPointPosBackup);
                    }
                    //now we need to restore the grid, and position information to the next loop's corner
                    RestoreState(initialBlockLoopGridBackup, initialBlockLoopFloatingGridBackup, initialBlockLoopPointPosBackup);

                    //now scan from the initial drop to the right
                    while (grid.currentBlockPos.X < grid.GridWidth)
                    {
                        if (!grid.MoveBlock(TetrisGrid.MoveTypes.Right))
                            break;

                        BackupState(ref initialLoopGridBackup, ref initialLoopFloatingGridBackup, ref initialLoopPointPosBackup);

                        //drop it where we moved it
                        grid.MoveBlock(TetrisGrid.MoveTypes.Drop);

                        scoreForPos = GetScoreForCurrentPosition();
                        if (rLoop == 0) //for the first rotation we're zoomin' right for real
                        {
                            if (scoreForPos > bestRight)
                                bestRight = scoreForPos;
                        }
                        else//for the remaining we're just priming bestRotated
                        {
                            if (scoreForPos > bestRotated)
                                bestRotated = scoreForPos;
                        }

                        //overwrite the grid, and position information with our backups
                        RestoreState(initialLoopGridBackup, initialLoopFloatingGridBackup, initialLoopPointPosBackup);
                    }

                    //now we need to restore the grid, and position information to the next loop's corner
                    RestoreState(initialBlockLoopGridBackup, initialBlockLoopFloatingGridBackup, initialBlockLoopPointPosBackup);

                    //right on top, so drop and see if there's a score
                    grid.MoveBlock(TetrisGrid.MoveTypes.Drop);
                    scoreForPos = GetScoreForCurrentPosition();
                    if (rLoop == 0)//for the first rotation this is the drop in place
                        bestDrop = scoreForPos;
                    else if (scoreForPos > bestRotated)//for the remaining we're just priming bestRotated
                        bestRotated = scoreForPos;

                    //now we need to restore the grid, and position information to original for next rotation
                    RestoreState(gridBackup, floatingGridBackup, pointPosBackup);
                }

                // The trial drops may leave this flag set on the grid and block the real next
                // move.
                grid.movingDownWasBlocked = false;

                System.Console.WriteLine("Rot:" + bestRotated + "L:" + bestLeft + ",R: " + bestRight + ", drop: " + bestDrop);
                // Ties lean toward drop, then left, then right; rotate wins only when it is
                // strictly the best. Down is chosen only if none of the checks match.
                if (bestRotated > bestLeft && bestRotated > bestDrop && bestRotated > bestRight)
                    moveToMake = TetrisGrid.MoveTypes.Rotate;
                else if (bestDrop >= bestLeft && bestDrop >= bestRotated && bestDrop >= bestRight)
                    moveToMake = TetrisGrid.MoveTypes.Drop;
                else if ((bestLeft >= bestRight && bestLeft >= bestRotated && bestLeft >= bestDrop))
                    moveToMake = TetrisGrid.MoveTypes.Left;
                else if (bestRight >= bestLeft && bestRight >= bestRotated && bestRight >= bestDrop)
                    moveToMake = TetrisGrid.MoveTypes.Right;
                else
                    moveToMake = TetrisGrid.MoveTypes.Down;

                System.Console.WriteLine("AI wanted to move: " + moveToMake);

                //update the time of next state and exit
                if (moveToMake == TetrisGrid.MoveTypes.Rotate)
                    nextAIDecision = elapsedGameMs + (int)(timeBetweenDecisions * 0.5f) + RandomHelper.GetRandomInt(10);
                else
                    nextAIDecision = elapsedGameMs + timeBetweenDecisions + RandomHelper.GetRandomInt(10);
            }
            return moveToMake;
        }

        /// <summary>
        /// The higher the score, the better. The normal score counts how many sides of the landed
        /// block touch settled cells or the walls, with contact below counting 1.5 so flat landings
        /// score higher.
        /// </summary>
        protected int GetScoreForCurrentPosition()
        {
            if (simpleAI)
            {
                grid.ClearFloatingGrid();
                // In the simple mode the score is whatever GetTopMostFilledRow returns after the
                // floating grid is cleared.
                return grid.GetTopMostFilledRow();
            }
            double margin = 0;

            for (int i = 0; i < grid.GridWidth; i++)
            {
                for (int j = 0; j < grid.GridHeight; j++)
                {
                    if (grid.floatingGrid[i, j])
                    {
                        // left
                        if ((i - 1) < 0 || grid.grid[i - 1, j] != TetrisGrid.BlockTypes.None && !grid.floatingGrid[i - 1, j])
                            margin++;

                        // right
                        if ((i + 1) >= grid.GridWidth || grid.grid[i + 1, j] != TetrisGrid.BlockTypes.None && !grid.floatingGrid[i + 1, j])
                            margin++;

                        // up
                        if ((j - 1) < 0 || grid.grid[i, j - 1] != TetrisGrid.BlockTypes.None && !grid.floatingGrid[i, j - 1])
                            margin++;

                        // down
                        if ((j + 1) >= grid.GridHeight || grid.grid[i, j + 1] != TetrisGrid.BlockTypes.None && !grid.floatingGrid[i, j + 1])
                            margin += 1.5;
                    }

                }
            }
            return (int)margin;
        }

        public override void ReverseKeys()
        {
        }
    }
}
