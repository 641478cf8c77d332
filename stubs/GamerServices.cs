// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in and marketplace), which MonoGame does not have.
// Nobody is signed in, and the game runs as the unpaid trial: only a test's own call may change IsTrialMode.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TheDefender2.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool isTrialMode = true;

        /// <summary>True while the game has not been bought; there is no marketplace here to buy it.</summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }
    }

    public class Gamer
    {
        /// <summary>The signed-in profiles: nobody signs in here.</summary>
        public static IEnumerable<SignedInGamer> SignedInGamers
        {
            get { return new SignedInGamer[0]; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
    }

    /// <summary>Would pump the LIVE services; there are none to pump.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
