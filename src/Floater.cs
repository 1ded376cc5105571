/*
 * A temporary sprite that moves vertically by vel each update and disappears after life updates.
 * InitFloater arms it, Update moves it and counts down, and Draw converts its world position to
 * screen space using the tile screen's view offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MyGame
{ 
    public class Floater
    {
        Game1 game;
        Rectangle src;
        Rectangle pos;
        int vel;
        int life;

        int x;
        int y;

        public bool Alive;
        Color color;
        Texture2D texture;


        public void InitFloater(Game1 game, int x, int y, int vel, int life, Color color, Rectangle src, Texture2D texture)
        {
            this.game = game;
            // Drawn size is always 48 by 48, scaling src to fit.
            this.pos.Width = 48;
            this.pos.Height = 48;
            this.x = x;
            this.y = y;
            this.vel = vel;
            this.life = life;
            this.color = color;
            this.src = src;
            this.texture = texture;
            Alive = true;
        }

        public void Update()
        {
            if (Alive)
            {
                y += vel;
                life--;
                // With life 3, the third Update clears Alive; Update and Draw then skip it.
                if (life <= 0)
                {
                    Alive = false;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Alive)
            {

                pos.X = x - game.tileScreen.ViewX;
                pos.Y = y - game.tileScreen.ViewY;
                spriteBatch.Draw(texture, pos, src, color);
            }
        }
    }
}
