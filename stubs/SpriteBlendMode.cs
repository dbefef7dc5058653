// Stand-in for the XNA 3.1 sprite blend modes and SpriteBatch.Begin forms, which MonoGame
// (the XNA 4 API) lacks. Each Begin hands on to MonoGame's Begin(SpriteSortMode, BlendState).
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public static class SpriteBlendModeExtensions
    {
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            BlendState blendState = BlendState.Opaque;
            if (blendMode == SpriteBlendMode.AlphaBlend)
                blendState = BlendState.AlphaBlend;
            else if (blendMode == SpriteBlendMode.Additive)
                blendState = BlendState.Additive;
            spriteBatch.Begin(sortMode, blendState);
        }
    }
}
