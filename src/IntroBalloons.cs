/*
 * An intro balloon sprite, 80 by 160 pixels, that falls, bounces back up and settles at a fixed
 * height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGame
{
    public class IntroBalloons
    {
        Rectangle src;
        Rectangle pos;
        int vel;
        Color color;
        Texture2D texture;

        public IntroBalloons(int x, int y, int vel, Color color, int srcX, Texture2D texture) 
        {
            pos = new Rectangle(x, y, 80, 160);
            // Frames sit side by side in the texture, so srcX 2 selects x 160.
            src = new Rectangle(srcX * 80, 0, 80, 160);
            this.vel = vel;
            this.color = color;
            this.texture = texture;
        }

        public void Update() 
        {
            pos.Y += vel;
            if (pos.Y > 240 && vel > 0)
            {
                vel = -3;
            }
            else if (pos.Y < 180 && vel < 0)
            {
                // Rising balloons stop at 180: each Update moves up 3, then snaps back.
                pos.Y = 180;
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, pos, src, color);
        }
    }
}
