namespace BatLBlocks.Helpers
{
    public static class RandomHelper
    {
        /// <summary>
        /// From 0 to max - 1, drawn from the one shared generator, CombaTris.Random.
        /// </summary>
        public static int GetRandomInt(int max)
        {
            return CombaTris.Random.Next(max);
        }
    }
}
