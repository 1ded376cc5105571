/*
 * Lists four animation states, Idle through Falling, with Idle fixed at zero and the rest numbered
 * upward in order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MyGame
{
    public enum Animation
    {
        Idle = 0,
        Walking,
        Jumping,
        Falling,
    }
}
