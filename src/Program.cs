namespace MyGame
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // The using block disposes the game and its graphics resources when Run returns.
                using (Game1 game = new Game1())
                {
                    game.Run();
                }
            }
            catch (System.Exception e)
            {
                // The failed game is disposed by now; the crash screen shows what went wrong.
                using (CrashScreen crash = new CrashScreen(e))
                {
                    crash.Run();
                }
            }
        }
    }
}
