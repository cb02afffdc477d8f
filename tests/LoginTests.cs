using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The login chain through the client framework: the store login's record, Sugar.Parse, the
/// lobby service's list and join, and what a lost server does to the session.
/// </summary>
public class LoginTests
{
    readonly List<string> log = new List<string>();
    readonly List<string> heard = new List<string>();
    GameServer server;
    Caramel caramel;

    /// <summary>A fresh framework object and server; OnLogin lists, OnUpdateLobbies joins the first.</summary>
    void LogIn()
    {
        Runtime.Reset();
        Runtime.log = log.Add;
        server = GameServer.Start(() => Time.time);
        var go = new GameObject("caramel");
        go.AddComponent<CaramelController>();
        caramel = go.AddComponent<Caramel>();
        CaramelController controller = caramel.controller;
        caramel.OnLogin += ticket => { heard.Add("login " + ticket); controller.XLobbyList((uint)FriendListType.RankingList); };
        caramel.OnUpdateLobbies += () => {
            heard.Add("lobbies " + caramel.lobbies.Count);
            controller.XLobbyJoin(caramel.lobbies.Keys[0], CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_ClientLanguageToS),
                "userNo", (long)caramel.user._number, "langType", (sbyte)1));
        };
        caramel.OnJoinLobby += lobby => heard.Add("joined " + lobby._id);
        controller.LaunchLogin();
        for (int i = 0; i < 8; i++) Runtime.Frame();
    }

    [Fact]
    public void LoginListsAndJoinsALobby()
    {
        LogIn();
        string line = log.Find(l => l.StartsWith("store login: ticket "));
        string ticket = line.Substring(20, line.IndexOf(',') - 20);
        Assert.Equal(new[] { "login " + ticket, "lobbies " + server.state.lobbies.Count, "joined " + server.state.lobbies[0] }, heard);
        Assert.Same(caramel.lobbies[server.state.lobbies[0]], caramel.joinedLobby);
        var mainUI = Assert.IsType<XXP_LINEPANGPANG_V2_MainUIToC>(caramel.joinedLobby._extras[XXP_LINEPANGPANG_V2_MainUIToC.nMsgID]);
        Assert.Equal(server.state.playCount, mainUI.myInfo.playCount);
        Assert.Equal((ulong)server.state.userNo, caramel.user._number);
        Assert.Equal(server.state.level, caramel.user._level);
        Assert.False(caramel.HasFlavor("Logging.In"));
    }

    [Fact]
    public void ARelayToAStoppedServerLeavesTheLobby()
    {
        LogIn();
        XLO.Client.XLO.Listen(Platform.Settings.server, null);
        caramel.controller.XLobbyRelay(CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS),
            "userNo", (long)caramel.user._number, "rankingOffset", 0u));
        Assert.False(caramel.noError);
        Assert.Null(caramel.joinedLobby);
        Assert.True(caramel.HasFlavor("Disconnected.Lobby"));
    }
}
