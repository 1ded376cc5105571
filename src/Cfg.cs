using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    public class Cfg
    {
        public const Int32 MaxBalloons = 32;
        /// <summary>
        /// This leaves slots of MaxBalloons free for the key, the moving platform and the floaters.
        /// </summary>
        public const Int32 MaxSpawnBalloons = 26;     // Not including key, moving platform and floaters

        // floating objects
        public const Int32 MaxFloaters = 3;     // One of each among the three possible kinds

        /// <summary>
        /// Tile codes run as follows: 192 and up solid; of those, 224 to 239 are thorns and 240 and
        /// up ice.
        /// </summary>
        public const Int32 Solid = 192;     // Tile integers from Solid up are solid tiles
        public const Int32 Thorns = 224;    // ThornS from 224 to 239
        public const Int32 Ice = 240;
        public const Int32 Snowflakes = 128;     // Flakes in each snow layer, FlakeSpacing pixels apart
        public const Int32 FlakeSpacing = 10;
    }
}
