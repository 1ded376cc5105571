using Microsoft.Xna.Framework;

namespace GameCore
{
    /// <summary>
    /// Base class of the game. Game1 sets the fixed 60 fps time step itself, so this adds nothing
    /// to Game.
    /// </summary>
    public class FixedTimestepGame : Game
    {
    }
}
