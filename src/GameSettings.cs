namespace BatLBlocks
{

    /// <summary>
    /// Match rules; several fields are indexes into the string arrays shown beside them.
    /// </summary>
    public class GameSettings
    {
        /// <summary>
        /// How many wins before you're done?
        /// </summary>        
        public int numRounds = 5;

        public bool useClassicBlocks = true;

        public bool useNewBlocks = true;

        public bool useAdvancedBlocks = false;


        /// <summary>
        /// Index for SetBlockTypes; the default 1 matches the initial flags, classic and new
        /// without advanced. Assigning it directly does not update the flags.
        /// </summary>
        public int blockTypes = 1;


        /// <summary>
        /// What happens to medkits at the end of the round?
        /// </summary>
        public bool keepMedKitsBetweenRounds = false;

        /// <summary>
        /// Do all users get the same starting blocks?
        /// </summary>
        public bool blocksAreSameForAllUsers = true;

        /// <summary>
        /// Should these all be the same distribution?
        /// </summary>
        public bool equalChanceForAllBlockTypes = true;

        public bool useAttacks = true;

        public int numGameTypes = 6;
        public enum GameTypes
        {
            gameTypeFreeForAll,
            gameTypeCoop,
            gameType2v2,
            /// <summary>
            /// gameTypeNames lists the same four modes in the same order.
            /// </summary>
            gameTypeTwoGrids  // every player has two grids
        };

        /// <summary>
        /// Which game mode to use?
        /// </summary>
        public GameTypes gameType;

        /// <summary>
        /// How long do the attack effects last in ms.
        /// </summary>
        public int attacksLastMS = 20000;

        /// <summary>
        /// Sets how long all active attacks will last (in ms). -1 will cause active attacks to wear off at the same
        /// time as the regular attack. Some attacks are effected more than others.
        /// </summary>
        public int activeAttacksLastMS = -1;

        /// <summary>
        /// How often do we add new blocks?
        /// </summary>
        public int msBetweenSpeedUps = 10000;

        /// <summary>
        /// msBetweenSpeedUps follows this only when the setter runs; until then it keeps its own
        /// initial 10000 although GameSpeed starts at 2.
        /// </summary>
        private int GameSpeed = 2;
        /// <summary>
        /// One label for each gameSpeed value from 0 to 3.
        /// </summary>
        public string[] gameSpeedStrings = {"Never", "Slowly", "Moderately", "Quickly"};

        public int gameSpeed
        {
            get { return GameSpeed; }
            set
            {
                // Values outside 0 to 3 are stored but leave msBetweenSpeedUps unchanged.
                GameSpeed = value;
                switch (GameSpeed)
                {
                    case 0:
                        {
                            // 0 goes with the "Never" label.
                            msBetweenSpeedUps = 0;                        
                        } break;
                    case 1:
                        {
                            // Larger values mean rarer speed-ups: Slowly waits 50 s, Quickly 5 s.
                            msBetweenSpeedUps = 50000;                            
                        } break;
                    case 2:
                        {
                            msBetweenSpeedUps = 20000;
                        }
                        break;
                    case 3:
                        {
                            msBetweenSpeedUps = 5000;
                        }
                        break;

                }

            }
        }

        /// <summary>
        /// How many med kits do people start with?
        /// </summary>
        public int startingMedKits = 1;

        /// <summary>
        /// Width of the grid for each player.
        /// </summary>
        public int gridWidth = 8;

        /// <summary>
        /// Height of each players grid.
        /// </summary>
        public int gridHeight = 20;

        /// <summary>
        /// 25 means a line is 1.25 times more likely.
        /// </summary>
        public int extraChanceOfLine = 25;

        /// <summary>
        /// What this does:
        /// 0 = round timer is never used, the round ends when all players die.
        /// 1 = the round ends when the timer runs out for all players.
        /// 2 = the round ends when one player is active
        /// 3 = the round ends when 2 players are left
        /// </summary>
        public int roundTimerUsed;
        /// <summary>
        /// Indexed by roundTimerUsed 0 to 3, in the order described above.
        /// </summary>
        public string[] roundTimerUses = {"Never (round ends when all players are dead)" , "For all players (rounds last as long as the timer)",
            "When one player is left", "When two players are left"};

        /// <summary>
        /// What the setting is. In seconds.
        /// </summary>
        public int roundTimer = 60;

        /// <summary>
        /// One entry per player, four at most.
        /// </summary>
        public int[] playerType = new int[CombaTris.maxNumPlayers];

        public void InitGameType(int mode)
        {
        }

        /// <summary>
        /// Indexed by gameType, in enum order.
        /// </summary>
        public string[] gameTypeNames = { "Standard Free for All","Co-op","Left vs Right (2v2)", "Left vs Right two grids per player"};

        /// <summary>
        /// If this is true, the game is over as soon as one partner in a 2v2 game
        /// dies.
        /// </summary>
        public bool endGameWhen2v2PartnerDies = true;


        /// <summary>
        /// If this is true, the round ends when one player in a coop game dies
        /// </summary>
        public bool endGameWhenAnyoneInCoopDies = true;


        /// <summary>
        /// How many lines the heal attack clears
        /// </summary>
        public int healClearsNumLines = 1;


        /// <summary>
        /// If this is true, then the other player might never get hit with the round
        /// ending attack.
        /// </summary>
        public bool AllowNoneVictim = true;

        /// <summary>
        /// Values outside 0 to 5 store blockTypes but leave the three flags as they were. Every
        /// case enables at least one block set.
        /// </summary>
        public void SetBlockTypes(int toSet)
        {
            blockTypes = toSet;
            switch (blockTypes)
            {
                case 0:
                    this.useClassicBlocks = true;
                    this.useNewBlocks = false;
                    this.useAdvancedBlocks = false;
                    break;
                case 1:
                    this.useClassicBlocks = true;
                    this.useNewBlocks = true;
                    this.useAdvancedBlocks = false;
                    break;
                case 2:
                    this.useClassicBlocks = true;
                    this.useNewBlocks = true;
                    this.useAdvancedBlocks = true;
                    break;
                case 3:
                    this.useClassicBlocks = false;
                    this.useNewBlocks = true;
                    this.useAdvancedBlocks = false;
                    break;
                case 4:
                    this.useClassicBlocks = false;
                    this.useNewBlocks = true;
                    this.useAdvancedBlocks = true;
                    break;
                case 5:
                    this.useClassicBlocks = false;
                    this.useNewBlocks = false;
                    this.useAdvancedBlocks = true;
                    break;
            }
        }


    }
}
