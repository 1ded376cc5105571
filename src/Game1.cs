/*
 * Sets up the game host and its screens. The constructor asks for a 1280x720 back buffer and a
 * fixed 60 fps step with vsync, then registers the gamer services component and a ScreenManager,
 * created with 5, as components. Initialize then builds the five screens, adds them to the manager
 * and starts attract mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyGame
{
    //===================================================================
    // Game1
    public class Game1 : Game
    {
        //======================== Data Members ========================
        GraphicsDeviceManager graphics;

        public PlayerIndex ActiveIndex;
        public bool HaveActiveIndex;
        public ScreenManager screenManager;
        public BackgroundScreen backgroundScreen;
        public TileScreen tileScreen;
        public MainScreen mainScreen;
        public MainMenuScreen mainMenuScreen;
        public MessageBoxScreen messageBoxScreen;

        //=================== Constructor & Initialize ==================

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Frame buffer is 1280 x 720
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Fixed 60 fps time step with vsync on
            IsFixedTimeStep = true;
            // 1000 / 60 gives a step of about 16.67 ms per update.
            TargetElapsedTime = TimeSpan.FromMilliseconds(1000.0 / 60);
            graphics.SynchronizeWithVerticalRetrace = true;

            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            screenManager = new ScreenManager(this, 5);
            Components.Add(screenManager);
        }

        //---------------- Initialize -----------------------------------
        // Creates the screens and starts the attract mode
        protected override void Initialize()
        {
            // The base call runs first, so the registered components, including the screen
            // manager, are initialized before any screen is added.
            base.Initialize();

            // Init Screens
            backgroundScreen = new BackgroundScreen();
            // The background and tile screens start disabled; BackgroundScreen.LoadMap switches
            // the background to Visible once a map has been read.
            backgroundScreen.ScreenState = ScreenState.Disabled;
            screenManager.AddScreen(backgroundScreen);

            tileScreen = new TileScreen();
            tileScreen.ScreenState = ScreenState.Disabled;
            screenManager.AddScreen(tileScreen);

            mainScreen = new MainScreen();
            screenManager.AddScreen(mainScreen);

            mainMenuScreen = new MainMenuScreen();
            screenManager.AddScreen(mainMenuScreen);

            // The message box also starts disabled, while the main screen and the main menu are
            // added in their default state.
            messageBoxScreen = new MessageBoxScreen();
            messageBoxScreen.ScreenState = ScreenState.Disabled;
            screenManager.AddScreen(messageBoxScreen);

            // Attract mode is started only after every screen field is set, since it runs through
            // mainScreen and may reach the other screens.
            mainScreen.AttractMode(false);
        }
    }
}
