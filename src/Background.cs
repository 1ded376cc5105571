using System;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace MyGame
{
    /// <summary>
    /// One starfield dot. rect holds its position and size, and color holds its grey brightness.
    /// </summary>
    public class Star
    {
        public Rectangle rect;
        public Color color;
    }

//===================================================================
// BackgroundScreen: Draws the sky, the starfield and two overlapping
// background tile layers. Each layer has its own map and view
// position, so the farther layer can be panned at a slower rate
public class BackgroundScreen : GameScreen
    {
        private const int NumStars = 450;
        private Star[] stars = new Star[NumStars];

        private ContentManager content;
        private Rectangle ScreenRect;

        private Texture2D textureDay;
        private Texture2D textureDusk;
        private Texture2D textureSky;

        public int[] MapW = new int[2];
        public int[] MapH = new int[2];
        public int[] ViewX = new int[2];
        public int[] ViewY = new int[2];
        public int[] ViewMaxX = new int[2];
        public int[] ViewMaxY = new int[2];

        private int Cols;
        private int Rows;
        private int DayCode;
        private byte[][,] mapArray = new byte[2][,];
        //----------------------------------------------------------------
        // LoadContent
        public override void LoadContent()
        {
            content = new ContentManager(game.Services, "Content");
            ScreenRect = new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width,
                ScreenManager.GraphicsDevice.Viewport.Height);

            textureDay = ScreenManager.Content.Load<Texture2D>(@"Textures\Sky");
            textureDusk = ScreenManager.Content.Load<Texture2D>(@"Textures\SkyDusk");

            // A fixed seed gives the same starfield on every run.
            Random random = new Random(126);
            for (int i = 0; i < NumStars; i++)
            {
                stars[i] = new Star();
                // value is in 128..287. The 32 values above 255 make a larger two-pixel star
                // clamped to full white. For example, 270 is even, so it becomes a 1x2 star of
                // brightness 255.
                int value = random.Next(160) + 128;
                if (value > 255)
                {
                    // Odd values lie horizontally (2x1) and even values lie vertically (1x2).
                    if ((value & 1) == 1)
                    {
                        stars[i].rect.Width = 2;
                        stars[i].rect.Height = 1;
                    }
                    else
                    {
                        stars[i].rect.Width = 1;
                        stars[i].rect.Height = 2;
                    }
                    value = 255;    // extra bright
                }
                else
                {
                    stars[i].rect.Width = 1;
                    stars[i].rect.Height = 1;
                }
                // Each star gets its own row, 0..449. X spans the 1280-pixel frame width.
                stars[i].rect.Y = i;
                stars[i].rect.X = random.Next(1280);
                stars[i].color = new Color(value, value, value);
            }
        }

        // UnloadContent
        public override void UnloadContent()
        {
            content.Unload();
        }

        //----------------------------------------------------------------
        // CloseLevel: stop updating and clear this screen
        public void CloseLevel()
        {
            // Only assets loaded through this screen's own content manager are released. The sky
            // textures come from ScreenManager.Content, so they stay loaded.
            ScreenState = ScreenState.Disabled;
            content.Unload();
        }

        //----------------------------------------------------------------
        // NewTileSet
        public Texture2D tileTextureB;  // texture map the background tiles
        // are drawn from
        public int TileW;
        public int TileH;
        /// <summary>
        /// Call this before LoadMap, because the view limits and column count are computed from
        /// TileW and TileH. A zero size would divide by zero there.
        /// </summary>
        public void NewTileSet(string filename, int tileW, int tileH)
        {
            tileTextureB = content.Load<Texture2D>(filename);
            TileW = tileW;
            TileH = tileH;
        }

        //----------------------------------------------------------------
        // LoadMap: Load Tile Map
        public void LoadMap(int BackLevel, int World, int SubWorld, int DayCode)
        {
            string filename;

            // BackLevel 1 selects layer 0 and BackLevel 2 selects layer 1. Any other value is out
            // of range for the per-layer arrays.
            int idx = BackLevel - 1;

            // Worlds 1 to 3 have only one sub-world map file each.
            if(World == 1 || World == 2 || World == 3)
            {
                SubWorld = 1;
            }

            // For example, BackLevel 2, World 4, SubWorld 3 gives "Content/Maps/Mapb2_4_3.bin".
            filename = "Content/Maps/" + "Mapb" + BackLevel.ToString() +
                "_" + World.ToString() + "_" + SubWorld.ToString() + ".bin";

            // When the file is missing, the previous map, view limits, sky and screen state are
            // all left as they were.
            if (!File.Exists(filename))
            {
                return;
            }

            Stream fileStream = TitleContainer.OpenStream(filename);

            Int32 readByte1, readByte2;

            // load map size
            readByte1 = (byte)fileStream.ReadByte();
            readByte2 = (byte)fileStream.ReadByte();
            // Sizes are 16-bit little-endian. For example, bytes 0x40 0x01 give 1*256 + 64 = 320
            // tiles.
            MapW[idx] = readByte2 * 256 + readByte1;

            readByte1 = (byte)fileStream.ReadByte();
            readByte2 = (byte)fileStream.ReadByte();
            MapH[idx] = readByte2 * 256 + readByte1;

            // load data into array from file
            mapArray[idx] = new byte[MapW[idx], MapH[idx]];

            // Tiles are stored row by row, one byte each, with x varying fastest.
            for (int y = 0; y < MapH[idx]; ++y)
            {
                for (int x = 0; x < MapW[idx]; ++x)
                {
                    mapArray[idx][x, y] = (byte)fileStream.ReadByte();
                }
            }

            // close file to clear memory
            fileStream.Close();

            // This is the largest view offset that keeps the screen inside the map. For example,
            // 80 tiles of 32 px on a 1280-wide viewport gives 2560 - 1280 = 1280. A map smaller
            // than the screen gets 0, so its view stays at its top-left corner.
            ViewMaxX[idx] = Math.Max(MapW[idx] * TileW - ScreenManager.GraphicsDevice.Viewport.Width, 0);
            ViewMaxY[idx] = Math.Max(MapH[idx] * TileH - ScreenManager.GraphicsDevice.Viewport.Height, 0);

            // The extra column covers the partly visible tile when the view is not tile-aligned.
            Cols = ScreenManager.GraphicsDevice.Viewport.Width / TileW + 1;
            Rows = ScreenManager.GraphicsDevice.Viewport.Width / TileH + 1;

            this.DayCode = DayCode;
            // Code 0 is day, and codes 1 and 3 are dusk. Code 2 is drawn as a flat clear colour
            // instead. Any other code keeps the previous sky texture.
            if (DayCode == 0)
            {
                textureSky = textureDay;
            }
            else if (DayCode == 1 || DayCode == 3)
            {
                textureSky = textureDusk;
            }

            // The screen is shown only after a map has loaded.
            ScreenState = ScreenState.Visible;
        }

        /// <summary>
        /// The incoming positions are fractions of the scroll range, from 0 to 10000. For example,
        /// 5000 with ViewMaxX 1280 gives 640. Multiplying before dividing keeps precision in
        /// integer maths.
        /// </summary>
        public void SetView(int mapidx, int ViewX, int ViewY)
        {
            ViewX = ViewX * ViewMaxX[mapidx] / 10000;
            ViewY = ViewY * ViewMaxY[mapidx] / 10000;
            this.ViewX[mapidx] = ViewX;
            this.ViewY[mapidx] = ViewY;
        }

        // Draws the sky, the stars and both background tile layers
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw Sky Gradient texture
            if (DayCode == 2)
            {
                // Night uses a solid colour and no sky texture.
                game.GraphicsDevice.Clear(new Color(0, 12 , 48));
            }
            else
            {
                spriteBatch.Draw(textureSky, ScreenRect, Color.White);
            }

            // Twinkling Stars
            if (DayCode == 2 || DayCode == 3)
            {
                // Stars show at night (2) and on code 3.
                for (int i = 0; i < NumStars; i++)
                {
                    spriteBatch.Draw(ScreenManager.textureBlank, stars[i].rect, stars[i].color);
                }
            }

            //---------------------------------------
            // Draw Farther Clouds Background Layer

            DrawBackground(1, spriteBatch);

            // Fade background layer under foreground layer
            if (DayCode != 2)
            {
                // The farther layer is faded here and faded again after the closer layer is drawn,
                // so it ends up paler and looks more distant. No fading is done at night.
                ScreenManager.FadeBackBufferToWhite(spriteBatch, 18);
            }

            //---------------------------------------
            // Draw Closer Clouds Background Layer
            DrawBackground(0, spriteBatch);

            // Fade background layer under foreground layer
            if (DayCode != 2)
            {
                ScreenManager.FadeBackBufferToWhite(spriteBatch, 10);
            }

            // Snow falls on the backdrop while it is snowing
            if (game.mainScreen.Snowing)
            {
                game.mainScreen.DrawSnowBG(spriteBatch);
            }
        }


        // Draws one background tile layer
        public void DrawBackground(int mapidx, SpriteBatch spriteBatch)
        {
            Rectangle screenRect = new Rectangle();
            Rectangle srcRect = new Rectangle();

            // firstX and firstY are the map tiles under the top-left screen corner.
            int firstX = ViewX[mapidx] / TileW;
            int firstY = ViewY[mapidx] / TileH;
            int lastX = firstX + Cols;
            int lastY = firstY + Rows;

            // Clamp to the last map tile so the loops never index past the array.
            if (lastX >= MapW[mapidx]) lastX = MapW[mapidx] - 1;
            if (lastY >= MapH[mapidx]) lastY = MapH[mapidx] - 1;

            // Calculate starting x,y location on texturemap
            screenRect.Width = TileW;
            screenRect.Height = TileH;
            srcRect.Width = TileW;
            srcRect.Height = TileH;
            // This is the pixel offset into the first tile. For example, ViewX 100 with TileW 32
            // gives firstX 3 and shiftX 4, so tile 3 is drawn at x = -4.
            int shiftX = ViewX[mapidx] % TileW;
            int shiftY = ViewY[mapidx] % TileH;

            for (int x = firstX; x <= lastX; x++)
            {
                for (int y = firstY; y <= lastY; y++)
                {
                    // Copy the tile INT into a temp variable.
                    int pos = mapArray[mapidx][x, y];


                    // Tile 0 is empty and is skipped.
                    if (pos != 0)
                    {

                        // The tile sheet is 16 tiles wide. The low 4 bits give the column and the
                        // rest give the row. For example, 35 gives column 3, row 2.
                        srcRect.X = (pos & 0xF) * TileW;
                        srcRect.Y = (pos / 16) * TileH;
                        screenRect.X = (x - firstX) * TileW - shiftX;
                        screenRect.Y = (y - firstY) * TileH - shiftY;
                        spriteBatch.Draw(tileTextureB, screenRect, srcRect, Color.White);
                    }
                }
            }
        }
    }
}
