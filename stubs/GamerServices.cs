// Stand-in for XNA's GamerServices (Xbox Live sign-in and marketplace), which no package serves
// on this platform. Nobody is ever signed in, the guide is never shown, and the game is never
// bought: IsTrialMode stays true for the program. Only a test's own call may change it.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace to open; nobody can be signed in to reach this call.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public class SignedInGamer
    {
        public static readonly SignedInGamer[] SignedInGamers = new SignedInGamer[0];

        public bool IsSignedInToLive { get; }
        public PlayerIndex PlayerIndex { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }
}
