using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    /// <summary>
    /// Still sun, made and drawn like a planet. Gravity and collision file it by its type name
    /// under suns, so it pulls harder and burns the shields of the ships that touch it.
    /// </summary>
    class SunComponent : PlanetComponent
    {
        public SunComponent(Game game, Texture2D sprite, int x, int y)
            : base(game, sprite, x, y)
        { }
    }
}
