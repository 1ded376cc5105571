namespace MyGame
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game and its graphics resources when Run returns.
            using (Game1 game = new Game1())
            {
                try
                {
                    game.Run();
                }
                catch (System.Exception e)
                {
                    // The crash screen runs before the failed game is disposed: MonoGame cannot
                    // start a second game once the first one has shut its window system down.
                    using (CrashScreen crash = new CrashScreen(e))
                    {
                        crash.Run();
                    }
                }
            }
        }
    }
}
