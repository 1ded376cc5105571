using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace MyGame
{
    public class TileScreen : GameScreen
    {
        /// <summary>
        /// Width and height of the map in tiles. Read from the map file.
        /// </summary>
        public int MapW;
        /// <summary>
        /// MapW and MapH are in tiles; TileW and TileH are in pixels.
        /// </summary>
        public int MapH;
        public int TileW;
        public int TileH;
        public int ViewX, ViewY;        // map coords of view upper left
        private int ViewMaxX, ViewMaxY;
        private int Cols, Rows;

        private ContentManager content;
        public Texture2D tileTexture;
        private byte[,] mapArray;       // store map background tiles

        public override void LoadContent()
        {
            // Create a content manager to load content. Cannot use screen manager because
            // it loads the currently active screen only
            content = new ContentManager(game.Services, "Content");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public void CloseLevel()
        {
            ScreenState = ScreenState.Disabled;
            content.Unload();
        }

        public void NewTileSet(string filename, int tileW, int tileH)
        {
            tileTexture = content.Load<Texture2D>(filename);
            this.TileW = tileW;
            this.TileH = tileH;
        }

        /// <summary>
        /// DayCode is not read here.
        /// </summary>
        public void LoadMap(int World, int SubWorld, int DayCode)
        {
            string FileName;
            if (game.mainScreen.OldWorld == true)
                FileName = "Content/Maps/OMap_" + World + "_" + SubWorld + ".bin";
            else
                FileName = "Content/Maps/Map_" + World + "_" + SubWorld + ".bin";

            // If the map file is missing the method returns and the previous map and view limits
            // stay in place.
            if (!File.Exists(FileName)) return;

            Stream stream = TitleContainer.OpenStream(FileName);

            byte bl, bh;

            // Header: width and then height, each a little-endian 16-bit value; the tile bytes
            // follow row by row. A short file makes ReadByte return -1, which is cast to 255.
            bl = (byte)stream.ReadByte();
            bh = (byte)stream.ReadByte();
            this.MapW = bh * 256 + bl;

            bl = (byte)stream.ReadByte();
            bh = (byte)stream.ReadByte();
            this.MapH = bh * 256 + bl;

            mapArray = new byte[MapW, MapH];
            for (int i = 0; i < MapH; i++)
                for (int j = 0; j < MapW; j++)
                    mapArray[j, i] = (byte)stream.ReadByte();

            stream.Close();

            // assumes tiles are same size as BG tiles
            // only scrolls at left and bottom edges
            // A map smaller than the screen gets 0, so its view stays at its top-left corner.
            ViewMaxX = Math.Max(MapW * TileW - ScreenManager.GraphicsDevice.Viewport.Width, 0);
            ViewMaxY = Math.Max(MapH * TileH - ScreenManager.GraphicsDevice.Viewport.Height, 0);
            // One extra column and row cover a tile that is only partly in view when scrolled.
            Cols = ScreenManager.GraphicsDevice.Viewport.Width / TileW + 1;       // always room at bottom
            Rows = ScreenManager.GraphicsDevice.Viewport.Height / TileH + 1;
            ScreenState = ScreenState.Visible;
        }

        public void SetView(int ViewX, int ViewY)
        {
            int NewX = 0, NewY = 0;

            if (ViewX < 0)
                ViewX = 0;
            else if (ViewX > ViewMaxX)
                ViewX = ViewMaxX;
            if (ViewY < 0)
                ViewY = 0;
            else if (ViewY > ViewMaxY)
                ViewY = ViewMaxY;
            this.ViewX = ViewX;
            this.ViewY = ViewY;

            // View position as 0..10000 of the scroll range, e.g. halfway gives 5000, passed to
            // both background layers for parallax.
            if (ViewMaxX > 0) NewX = ViewX * 10000 / ViewMaxX;
            if (ViewMaxY > 0) NewY = ViewY * 10000 / ViewMaxY;
            game.backgroundScreen.SetView(0, NewX, NewY);
            game.backgroundScreen.SetView(1, NewX, NewY);
        }

        public int GetTile(int x, int y)
        {
            // Integer division rounds toward zero, so x from -1 to -TileW+1 maps to column 0; that
            // is why x < 0 and y < 0 are checked separately.
            int mapX = x / TileW;
            int mapY = y / TileH;

            // Left of the map and past its right edge read as solid wall; above and below read as
            // empty (0), so the clown can fall out.
            if (x < 0 || mapX >= MapW) return Cfg.Solid;
            else if (y < 0 || mapY >= MapH) return 0;

            return mapArray[mapX, mapY];
        }

        public int GetTileBottom(int x, int y)
        {
            int mapY = y / TileH;
            return (mapY + 1) * TileH;
        }

        public int GetTileTop(int x, int y)
        {
            int mapY = y / TileH;
            // Returns the last pixel above the tile, not the first pixel of the tile.
            return mapY * TileH - 1;
        }

        public int GetTileLeft(int x, int y)
        {
            int mapX = x / TileW;
            // Likewise returns the last pixel left of the tile.
            return mapX * TileW - 1;
        }
        public int GetTileRight(int x, int y)
        {
            if (x < 0) return 0;
            int mapX = x / TileW;
            return (mapX + 1) * TileW;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Rectangle DestRect = new Rectangle();
            Rectangle TileRect = new Rectangle();
            DestRect.Width = TileW;
            DestRect.Height = TileH;
            TileRect.Width = TileW;
            TileRect.Height = TileH;

            int xstart = ViewX / TileW;
            int ystart = ViewY / TileH;
            int xend = xstart + Cols;
            int yend = ystart + Rows;
            // The clamp assumes the view never goes past the map, which SetView keeps.
            if (xend >= MapW) xend = MapW - 1;
            if (yend >= MapH) yend = MapH - 1;

            int left = ViewX % TileW;
            int top = ViewY % TileH;

            // Iterate through the rows and columns of the window
            int x, y, tile;
            for (x = xstart; x <= xend; x++)
            {
                for (y = ystart; y <= yend; y++)
                {
                    tile = mapArray[x, y];
                    // Tile 0 is empty and is not drawn.
                    if (tile != 0)
                    {
                        // Determine the source rectangle in the texture
                        TileRect.X = (tile & 15) * TileW;
                        TileRect.Y = tile / 16 * TileH;
                        // Where on the screen it will be drawn
                        DestRect.X = (x - xstart) * TileW - left;
                        DestRect.Y = (y - ystart) * TileH - top;

                        // Draw the tile
                        spriteBatch.Draw(tileTexture, DestRect, TileRect, Color.White);
                    }
                }
            }
        }
    }
}
