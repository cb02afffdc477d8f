// Stand-in for the lobby transport SDK (XLO.Client): the client's connection to the lobby service.
// It moves bytes only: the game saves its messages to bytes and loads the answers. A server (the
// server stand-in) listens under an address "host:port"; the client connects to it with its login
// ticket. Each call reaches the server at once, and its answer waits in a queue until the game
// polls on a later frame.
using System;
using System.Collections.Generic;

namespace XLO.Client
{
    public interface ILobbyUser
    {
        ulong GetUserNo();
        string GetId();
        string GetNick();
        int GetGender();
        int GetAge();
    }

    public interface IRoomUser
    {
        ulong GetUserNo();
        string GetId();
        string GetNick();
        int GetGender();
        int GetAge();
    }

    /// <summary>A user as the service describes one. Gender 1 is male, 2 female; extras are
    /// member-info messages (bytes), such as the lobby member info or the friend info.</summary>
    public class LobbyUser : ILobbyUser
    {
        public ulong userNo;
        public string id = string.Empty;
        public string nick = string.Empty;
        public int gender;
        public int age;
        public byte[][] extras = new byte[0][];

        public ulong GetUserNo() { return userNo; }
        public string GetId() { return id; }
        public string GetNick() { return nick; }
        public int GetGender() { return gender; }
        public int GetAge() { return age; }
    }

    /// <summary>What a lobby server does for its clients; userNo is the one its Login answered.
    /// Messages are bytes, each one message with its ID first.</summary>
    public interface IServer
    {
        /// <summary>The user the ticket belongs to, or null to refuse it.</summary>
        LobbyUser Login(string ticket);
        /// <summary>The ids of the lobbies of that type.</summary>
        uint[] ListLobbies(ulong userNo, uint lobbyType);
        /// <summary>The lobby's extra messages and the member's own info (with its member-info
        /// extras), or null when there is no such lobby.</summary>
        byte[][] JoinLobby(ulong userNo, uint lobbyId, byte[][] extras, out LobbyUser member);
        /// <summary>The replies to the message, and any pushes; zero or more.</summary>
        byte[][] Relay(ulong userNo, uint lobbyId, byte[] message);
        /// <summary>Paid goods for the recipient (0: the user); the messages telling what was
        /// delivered.</summary>
        byte[][] Deliver(ulong userNo, string itemCode, ulong recipient);
        /// <summary>The user's friends, from offset, at most count.</summary>
        LobbyUser[] FriendList(ulong userNo, int offset, int count);
    }

    public class XLO
    {
        static readonly Dictionary<string, IServer> servers = new Dictionary<string, IServer>();

        /// <summary>The server answers at the address ("host:port") from now on; null stops it.</summary>
        public static void Listen(string address, IServer server)
        {
            if (server == null) servers.Remove(address);
            else servers[address] = server;
        }

        IServer server;
        string address;
        ulong userNo;
        readonly Queue<Action> answers = new Queue<Action>();

        /// <summary>The service's lock, which a login record may disable; this stand-in only keeps
        /// the flag.</summary>
        public bool locked = true;

        public void DisableLock() { locked = false; }

        /// <summary>False when nothing listens there. A refused ticket is answered with null.</summary>
        public bool Connect(string host, int port, string ticket, Action<LobbyUser> done)
        {
            address = host + ":" + port;
            servers.TryGetValue(address, out server);
            if (server == null) return false;
            LobbyUser user = server.Login(ticket);
            if (user == null) server = null;
            else userNo = user.userNo;
            answers.Enqueue(() => done(user));
            return true;
        }

        /// <summary>Still connected, as long as the server listens where it did.</summary>
        bool connected
        {
            get { IServer s; return server != null && servers.TryGetValue(address, out s) && s == server; }
        }

        public bool List(uint lobbyType, Action<uint[]> done)
        {
            if (!connected) return false;
            uint[] ids = server.ListLobbies(userNo, lobbyType);
            answers.Enqueue(() => done(ids));
            return true;
        }

        public bool Join(uint lobbyId, byte[][] extras, Action<byte[][], LobbyUser> done)
        {
            if (!connected) return false;
            LobbyUser member;
            byte[][] lobbyExtras = server.JoinLobby(userNo, lobbyId, extras, out member);
            answers.Enqueue(() => done(lobbyExtras, member));
            return true;
        }

        public bool Relay(uint lobbyId, byte[] message, Action<byte[][]> done)
        {
            if (!connected) return false;
            byte[][] replies = server.Relay(userNo, lobbyId, message);
            answers.Enqueue(() => done(replies));
            return true;
        }

        public bool Deliver(string itemCode, ulong recipient, Action<byte[][]> done)
        {
            if (!connected) return false;
            byte[][] replies = server.Deliver(userNo, itemCode, recipient);
            answers.Enqueue(() => done(replies));
            return true;
        }

        public bool FriendList(int offset, int count, Action<LobbyUser[]> done)
        {
            if (!connected) return false;
            LobbyUser[] friends = server.FriendList(userNo, offset, count);
            answers.Enqueue(() => done(friends));
            return true;
        }

        /// <summary>Hands over the answers queued before this call; answers to calls made meanwhile
        /// wait for the next poll.</summary>
        public void Poll()
        {
            for (int n = answers.Count; n > 0; --n) answers.Dequeue()();
        }
    }
}
