using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MyGame
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Fixed-size stack: index 0 is drawn first (bottom) and the highest index is updated first
        /// and gets input first.
        /// </summary>
        GameScreen[] screens;
        /// <summary>
        /// Count of slots in use; screens beyond this index are unset.
        /// </summary>
        int numScreens = 0;
        int maxScreens;

        // Texture used when filling the back buffer with a solid color.
        public Texture2D textureBlank;

        // Input state (including gamepad state).
        private InputState input = null;

        private IGraphicsDeviceService graphicsDeviceService = null;
        private ContentManager content = null;
        private SpriteBatch spriteBatch = null;
        public SpriteFont menuFont = null;
        private AudioEngine audioEngine = null;
        private AudioCategory defaultCategory;
        private SoundBank soundBank = null;
        private WaveBank waveBank = null;
        private ContentManager contentSong = null;
        private Song CurrentSong = null;
        /// <summary>
        /// Stored on MediaPlayer's 0..1 scale; the Get/Set methods convert from a 0..100 slider
        /// value.
        /// </summary>
        private float songVolume = 0.15f;
        /// <summary>
        /// Stored on the audio category's scale; 0.6 reads back as 33.3 through GetSoundVolume.
        /// </summary>
        private float soundVolume = 0.6f;
        private bool songIsMuted = false;
        private bool soundIsMuted = false;

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        #region System Accessors
        public GraphicsDevice GraphicsDevice
        {
            get { return base.GraphicsDevice; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SoundBank SoundBank
        {
            get { return soundBank; }
        }

        public GameScreen GetScreen(int index)
        {
            return screens[index];
        }
        #endregion

        /// <summary>
        /// Constructs a new game component which manages the specified screen
        /// stack. Typically only one such component will be created during
        /// game initialization.
        /// </summary>
        public ScreenManager(Game game, int maxScreens)
            : base(game)
        {
            screens = new GameScreen[maxScreens];
            this.maxScreens = maxScreens;
            // The cast throws unless the game passed in is a Game1.
            input = new InputState((Game1)game);

            content = new ContentManager(game.Services, "Content");
            // A separate content manager for songs so PlaySong can unload the previous song
            // without unloading fonts and other shared content.
            contentSong = new ContentManager(game.Services, "Content");

            graphicsDeviceService = game.Services.GetService(typeof(IGraphicsDeviceService))
                                                    as IGraphicsDeviceService;
            // Screens and LoadContent need a graphics device, so construction fails early without
            // one.
            if (graphicsDeviceService == null)
                throw new InvalidOperationException("No graphics device service.");
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            // When the stack is full the screen is dropped without an error or a LoadContent call.
            if (numScreens == maxScreens)
                return;

            screen.ScreenManager = this;
            screen.game = (Game1)base.Game;

            // If the device already exists the screen loads now; otherwise LoadContent below loads
            // it once the device is ready.
            if (graphicsDeviceService != null)
            {
                if (graphicsDeviceService.GraphicsDevice != null)
                    screen.LoadContent();
            }

            screens[numScreens++] = screen;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Loads the font from the shared content manager, so it is unloaded together with
            // other shared content in UnloadContent.
            menuFont = content.Load<SpriteFont>("Fonts/MenuFont");
            // Create a texture for rendering various effects
            textureBlank = new Texture2D(GraphicsDevice, 1, 1);
            textureBlank.SetData(new Color[] { Color.White });
            // Load audio
            audioEngine = new AudioEngine("Content\\Audio\\BalloonQuest.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");
            // Sound effects are assumed to be in the "Default" category; volume and mute work only
            // on that category.
            defaultCategory = audioEngine.GetCategory("Default");
            defaultCategory.SetVolume(soundVolume);
            // Load all screens
            for (int i = 0; i < numScreens; i++)
                screens[i].LoadContent();
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unload content
            content.Unload();
            // Also releases whatever song is currently loaded.
            contentSong.Unload();
            // What LoadContent made itself is released here too; a LoadContent that failed part way
            // has left the rest null.
            spriteBatch?.Dispose();
            textureBlank?.Dispose();
            soundBank?.Dispose();
            waveBank?.Dispose();
            audioEngine?.Dispose();
            // Unload all screens
            for (int i = 0; i < numScreens; i++)
                    screens[i].UnloadContent();
        }

        public void PlaySong(string songName)
        {
            // The player is stopped before unloading, because the song it is playing is owned by
            // contentSong.
            MediaPlayer.Stop();
            contentSong.Unload();

            CurrentSong = contentSong.Load<Song>(songName);
            // Songs always loop until the next PlaySong call.
            MediaPlayer.IsRepeating = true;
            // While muted the volume is left at zero; the stored songVolume is applied again when
            // unmuted.
            if (!songIsMuted)
                MediaPlayer.Volume = songVolume;
            MediaPlayer.Play(CurrentSong);
        }

        public void SetSongVolume(float vol)
        {
            // Maps a 0..100 slider to a volume of 0..0.45, e.g. 50 gives 0.225. While muted only
            // the stored value changes.
            songVolume = vol * 0.45f / 100f;
            if (!songIsMuted)
                MediaPlayer.Volume = songVolume;
        }

        public float GetSongVolume()
        {
            // Inverse of SetSongVolume: 0.15 reads back as about 33.3.
            return songVolume * 100f / 0.45f;
        }

        public void MuteSong(bool Mute)
        {
            // Repeated calls with the same state are ignored, so the volume is not pushed again.
            if (songIsMuted == Mute) return;

            songIsMuted = Mute;
            if (!songIsMuted)
                MediaPlayer.Volume = songVolume;
            else
                MediaPlayer.Volume = 0.0f;
        }

        public void SetSoundVolume(float vol)
        {
            // Maps 0..100 to 0..1.8, e.g. 50 gives 0.9; the category volume scale allows values
            // above 1.
            soundVolume = vol * 1.8f / 100f;
            if (!soundIsMuted)
                defaultCategory.SetVolume(soundVolume);
        }

        public float GetSoundVolume()
        {
            return soundVolume * 100f / 1.8f;
        }

        public void MuteSound(bool Mute)
        {
            // Same pattern as MuteSong: muting sets the category to zero and keeps soundVolume for
            // unmuting.
            if (soundIsMuted == Mute) return;

            soundIsMuted = Mute;
            if (!soundIsMuted)
                defaultCategory.SetVolume(soundVolume);
            else
                defaultCategory.SetVolume(0.0f);
        }

        /// <summary>
        /// Update all screens, read input state, check if input is captured.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            input.Update();
            // The XACT engine must be updated every frame for cues to keep playing.
            audioEngine.Update();
            // When the window is inactive this starts as true, so no screen receives input.
            bool screenHasFocus = !base.Game.IsActive;

            // Walks top to bottom so that only the topmost visible screen handles input; every
            // screen lower down is updated with focus set to true.
            for (int i = numScreens - 1; i >= 0; i--)
            {
                GameScreen screen = screens[i];

                // Update the screen.
                screen.Update(gameTime, screenHasFocus);

                if (!screenHasFocus && screen.IsVisible)
                {
                    // If this is the active screen, let it handle input.
                    screen.HandleInput(input);
                    screenHasFocus = true;
                }
            }
        }

        /// <summary>
        /// Draw all screens.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // All screens share one Begin/End pair, so they must not call Begin themselves.
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();

            // Draw all visible screens.
            for (int i = 0; i < numScreens; i++)
                if (screens[i].IsVisible)
                    screens[i].Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Helper draws a filled rectangle.
        /// </summary>
        public void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color)
        {
            spriteBatch.Draw(textureBlank, rectangle, color);
        }

        public void DrawFrameRectangle(SpriteBatch spriteBatch, Rectangle rect,
                    Color fcolor, Color bcolor)
        {
            // Despite its name, rectinner is the outer rectangle, 1 pixel bigger on each side; the
            // fill drawn next leaves a 1-pixel frame.
            Rectangle rectinner = new Rectangle(rect.X - 1, rect.Y - 1, rect.Width + 2, rect.Height + 2);
            spriteBatch.Draw(textureBlank, rectinner, fcolor);
            spriteBatch.Draw(textureBlank, rect, bcolor);
        }

        /// <summary>
        /// Helper fades the whole screen towards black.
        /// </summary>
        public void FadeBackBufferToBlack(SpriteBatch spriteBatch, int alpha)
        {
            // Maps alpha from 0..255 to a 0..1 premultiplied tint, e.g. 128 gives about 0.5.
            float a = (float)alpha / 255;
            spriteBatch.Draw(textureBlank,
                new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
                Color.Black * a);
        }

        /// <summary>
        /// Helper fades the whole screen towards white.
        /// </summary>
        public void FadeBackBufferToWhite(SpriteBatch spriteBatch, int alpha)
        {
            float a = (float)alpha / 255;
            spriteBatch.Draw(textureBlank,
                new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
                Color.White * a);
        }
    }
}
