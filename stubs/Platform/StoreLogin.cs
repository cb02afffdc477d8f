// Stand-in for the store login service: logs the device's account in and answers a login record
// in the format the game's Sugar.Parse reads, with a fresh ticket and the lobby server address
// from Settings.
using System;
using UnityEngine;

namespace Platform
{
    public static class StoreLogin
    {
        /// <summary>Fields, each followed by '|': tag '1' and one skipped character, no error word,
        /// error code 0, ticket (hex length, text), no description, server address, no LCS, photo
        /// address; then the social character 'G' (logged in with the first SNS, not signed in)
        /// and the lock character '0' (lock kept).</summary>
        public static string Login()
        {
            string ticket = Guid.NewGuid().ToString("N");
            string server = Settings.server;
            string photo = server + "/photo";
            Debug.Log("store login: ticket " + ticket + ", server " + server);
            return string.Format("1||0|{0:X}|{1}|0|{2:X}|{3}|0|{4:X}|{5}|G0",
                ticket.Length, ticket, server.Length, server, photo.Length, photo);
        }
    }
}
