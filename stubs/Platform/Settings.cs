// Settings of the platform stand-ins: where this machine's lobby server listens.
using System;

namespace Platform
{
    public static class Settings
    {
        /// <summary>"host:port" of the lobby server that the store login hands to the game and the
        /// server stand-in listens at: LOBBY_SERVER from the environment, else this machine.</summary>
        public static string server = Environment.GetEnvironmentVariable("LOBBY_SERVER") ?? "localhost:9700";
    }
}
