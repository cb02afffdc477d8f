/*
 * Holds LobbyRun, the helpers the lobby tests share, and the tests for login, ranking, hearts,
 * rounds, results and lobby choice. LobbyRun reads the live LobbyControl and server state, starts
 * a fresh Lobby scene per login, applies any requested change to the server data before tapping
 * Enter, and waits for the ranking; its extension methods read texts and dialogs and play rounds.
 * Some tests stop the server by listening with null at the settings address, then listen again
 * with LobbyScene.server.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The Player's Lobby scene as the lobby tests drive it: typed taps, game time.</summary>
static class LobbyRun
{
    /// <summary>
    /// Both read the current instances on every call, so they follow each new login.
    /// </summary>
    public static LobbyControl lc { get { return LobbyControl.instance; } }
    public static GameServer.State data { get { return LobbyScene.server.state; } }

    /// <summary>A fresh Lobby scene, the server's data changed first if asked; then the enter
    /// button, and frames until the ranking has come.</summary>
    public static Player LogIn(Action<GameServer.State> change = null)
    {
        // Clears the item choice kept in ItemShop between logins.
        ItemShop.items = CalvirixItem.None;
        var p = Player.Start("Lobby", TextWriter.Null);
        // The change lands after Start and before Enter, so the login reads the changed data.
        change?.Invoke(data);
        Assert.True(p.Tap("Enter"));
        // A filled ranking list marks the end of login; up to five seconds of frames.
        Assert.True(p.Until(() => lc._rankingList.Count > 0, 5));
        return p;
    }

    /// <summary>
    /// Null when no SpriteText is at the path.
    /// </summary>
    public static string Text(this Player p, string path) { return p.Get<SpriteText>(path)?.Text; }

    /// <summary>The open dialog's message, or null.</summary>
    public static string Dialog(this Player p) { return p.Text("/YesNoDialog/Message"); }

    /// <summary>
    /// Null when the row is not a RankingListItem.
    /// </summary>
    public static RankingListItem Row(int i) { return lc._rankingList.GetItem(i) as RankingListItem; }

    /// <summary>Play, then Play again on the item panel.</summary>
    public static void Play(this Player p)
    {
        p.Tap("/Lobby/Main/Play");
        // A short wait lets the item panel come up before the second tap.
        p.Wait(0.3f);
        p.Tap("/Lobby/Main/Play");
    }

    /// <summary>Frames until the round's timer runs on a settled board; the tutorial's OK is
    /// tapped if it comes.</summary>
    public static bool Round(this Player p)
    {
        const string ok = "/HelpTip(Clone)/OK";
        // This wait ends at the timer or at the tutorial, whichever comes first; its result is
        // ignored because the second wait decides.
        p.Until(() => StageControl.instance.updatingTimer || Player.Control(ok) != null, 10);
        if (Player.Control(ok) != null) p.Tap(ok);
        return p.Until(() => StageControl.instance.updatingTimer && Level.Settled(), 10);
    }

    /// <summary>A UI text of the game's string table (internal to the game).</summary>
    public static string Desc(string name) { return (string)typeof(LobbyControl).Assembly.GetType("desc").GetProperty(name).GetValue(null); }

    /// <summary>The UI text filled in with the arguments.</summary>
    public static string F(string name, params object[] args) { return string.Format(Desc(name), args); }
}

/// <summary>The lobby's jobs J8-J12, J17, J21, J25, through the Lobby scene as a player runs them.</summary>
public class LobbyTests
{
    [Fact]
    public void J8_EnterLogsInAndTheMainBoardShowsThePlayersNumbers()
    {
        var p = LobbyRun.LogIn();
        var s = LobbyRun.data;
        Assert.Equal(LobbyState.Main, LobbyRun.lc.state);
        Assert.Null(Player.Control("Enter"));
        Assert.Equal(s.level.ToString(), p.Text("/Lobby/Main/Level"));
        // Experience percent in integer math: with exp 50, expPerLevel 100 and level 2 it is
        // 50*100/200 = 25%.
        Assert.Equal(s.exp * 100 / (s.expPerLevel * s.level) + "%", p.Text("/Lobby/Main/Experience"));
        Assert.Equal(s.cash.ToString(), p.Text("/Lobby/Main/Rubies"));
        Assert.Equal(s.mail.Count.ToString(), p.Text("/Lobby/Main/Message/Badge/MailCount"));
        // Three hearts at animation index 0, then two at 1.
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Array.ConvertAll(LobbyRun.lc._hearts._sprites, h => h.CurAnimIndex));
        p.Wait(2);
        // Two seconds after login the heart timer must read 4 minutes and some fifty seconds.
        Assert.Matches(@"^4:5\d$", p.Text("/Lobby/Main/Hearts/HeartTimer"));
        Level.NoFault();
    }

    [Fact]
    public void J8_WithNoServerTheLoginAsksToRetry()
    {
        var p = Player.Start("Lobby", TextWriter.Null);
        // Null stops the server at that address, so Connect fails and the login offers a retry.
        XLO.Client.XLO.Listen(Platform.Settings.server, null);
        p.Tap("Enter");
        Assert.True(p.Until(() => p.Dialog() == LobbyRun.Desc("FailedToAccess"), 2));
        // Listening again before Yes lets the retry reach the server.
        XLO.Client.XLO.Listen(Platform.Settings.server, LobbyScene.server);
        p.Tap("Yes");
        Assert.True(p.Until(() => LobbyRun.lc._rankingList.Count > 0, 5));
        Assert.Equal(LobbyState.Main, LobbyRun.lc.state);
    }

    [Fact]
    public void J8_ARelayToAStoppedServerLeavesTheLobby()
    {
        LobbyRun.LogIn();
        var caramel = Caramel.instance;
        XLO.Client.XLO.Listen(Platform.Settings.server, null);
        // The relay finds no server: the test expects an error, no joined lobby and the
        // Disconnected.Lobby flavor.
        caramel.controller.XLobbyRelay(CaramelBehaviour.MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS),
            "userNo", (long)caramel.user._number, "rankingOffset", 0u));
        Assert.False(caramel.noError);
        Assert.Null(caramel.joinedLobby);
        Assert.True(caramel.HasFlavor("Disconnected.Lobby"));
    }

    [Fact]
    public void J9_RankingWithResetGuide_LastWeeksRankingPopsUpUntilOk()
    {
        var p = LobbyRun.LogIn(s => s.lastWeek = true);
        // lastWeek adds last week's board; this week's rows are checked by position, the player
        // third.
        string[] nicks = { "Cony", "Moon", "Me", "Sally" };
        for (int i = 0; i < 4; i++) Assert.Equal(nicks[i], LobbyRun.Row(i)._nickname.Text);
        Assert.Equal("150,000", LobbyRun.Row(0)._score.Text);
        Assert.Equal(1, LobbyRun.Row(1)._medal.CurAnimIndex);
        Assert.Equal("4", LobbyRun.Row(3)._rank.Text);
        // The player's own row has no gift button, and the second row's starts disabled.
        Assert.Null(LobbyRun.Row(2)._giftButton);
        Assert.False(LobbyRun.Row(1)._giftButton.controlIsEnabled);
        // Turns each reset-time format into a pattern by putting \d+ for {0} and {1}, so either
        // text matches with any numbers.
        Func<string, string> format = f => LobbyRun.Desc(f).Replace("{0}", @"\d+").Replace("{1}", @"\d+");
        Assert.Matches("^(" + format("WeeklyResetTime_DayHour") + "|" + format("WeeklyResetTime_HourMinute") + ")$", LobbyRun.lc._resetGuide.Text);

        Assert.Equal(LobbyState.LastRanking, LobbyRun.lc.state);
        var last = GameObject.Find("/Lobby/LastRanking/LastWeekRanking(Clone)").GetComponent<LastWeekRankingList>();
        Assert.Equal(4, last._list.Count);
        Assert.Equal("Cony", (last._list.GetItem(0) as LastWeekRankingListItem)._nickname.Text);
        Assert.Equal("80,000", (last._list.GetItem(1) as LastWeekRankingListItem)._score.Text);
        Assert.True(p.Tap("LastWeekRanking(Clone)/OK"));
        Assert.Equal(LobbyState.Main, LobbyRun.lc.state);
        Assert.Null(GameObject.Find("LastWeekRanking(Clone)"));

        var ranking = LobbyRun.lc._rankingList;   // scrolled to about the player's own row; a double tap on Top goes to the top
        Assert.True(ranking.ScrollPosition > 0);
        p.Tap("/Lobby/Main/Top");
        Assert.True(ranking.ScrollPosition > 0);
        p.Tap("/Lobby/Main/Top");
        Assert.Equal(0, ranking.ScrollPosition);
        Level.NoFault();
    }

    [Fact]
    public void J10_AHeartFromARankingRowTurnsItsButtonOff_ASecondOneIsRefused()
    {
        var p = LobbyRun.LogIn();
        // The fourth ranking row.
        const string sally = "RankingItem(Clone)[3]/Gift";
        p.Tap(sally);
        Assert.Equal(LobbyRun.Desc("OnHeartButtonClicked"), p.Dialog());
        p.Tap("Okay");
        p.Tap(sally);  // a second tap before the answer came
        // Only that row's button turns off; the top row's stays on.
        Assert.False(LobbyRun.Row(3)._giftButton.controlIsEnabled);
        Assert.True(LobbyRun.Row(0)._giftButton.controlIsEnabled);
        p.Tap("Okay");
        // The second send is refused with WarningSendHeart.
        Assert.True(p.Until(() => p.Dialog() == LobbyRun.Desc("WarningSendHeart"), 1));
        p.Tap("Okay");
        Assert.Null(p.Dialog());
        Level.NoFault();
    }

    [Fact]
    public void J11_RequestHearts_TheRowGoes_OverTheLimitAWarning()
    {
        // A request limit of 1 allows one heart request, so the second gets a warning.
        var p = LobbyRun.LogIn(s => s.reqHPLimit = 1);
        p.Tap("/Lobby/Main/HeartPlus");
        p.Tap("RequestHeartRow(Clone)/Request");
        var list = LobbyRun.lc._friendList._list;
        // Three friends to ask; after a request the asked one leaves the list, from 3 rows to 2.
        Assert.True(p.Until(() => list.Count == 3, 1));
        Assert.Equal("Cony", (list.GetItem(0) as FriendListItem)._nickname.Text);
        p.Tap("RequestRow(Clone)/Request");
        Assert.Equal(LobbyRun.Desc("OnRequestHeartClicked"), p.Dialog());
        p.Tap("Okay");
        Assert.True(p.Until(() => list.Count == 2, 1));
        Assert.Equal("Moon", (list.GetItem(0) as FriendListItem)._nickname.Text);
        p.Tap("RequestRow(Clone)/Request");
        p.Tap("Okay");
        Assert.True(p.Until(() => p.Dialog() == LobbyRun.Desc("WarningRequestHeart"), 1));
        // The refused request removes no row.
        Assert.Equal(2, list.Count);
        Level.NoFault();
    }

    [Fact]
    public void J12_AtZeroTheHeartTimerAsksForAHeart()
    {
        var p = LobbyRun.LogIn();
        Assert.Equal(3, LobbyRun.lc._hearts.count);
        // A heart within 301 seconds of game time; the server's hp must follow to 4 and the fourth
        // sprite show index 0.
        Assert.True(p.Until(() => LobbyRun.lc._hearts.count == 4, 301));
        Assert.Equal(4, LobbyRun.data.hp);
        Assert.Equal(0, LobbyRun.lc._hearts._sprites[3].CurAnimIndex);
        p.Wait(1.5f);
        // The timer restarts for the next heart and reads 7 minutes and some fifty seconds.
        Assert.Matches(@"^7:5\d$", p.Text("/Lobby/Main/Hearts/HeartTimer"));
        Level.NoFault();
    }

    [Fact]
    public void J17_PlayShowsTheItemPanel_TheRoundStartsOnTheStageAndRuns()
    {
        var p = LobbyRun.LogIn();
        p.Tap("/Lobby/Main/Play");
        Assert.True(p.Until(() => Player.Control("ItemShop/NewHyper") != null, 1));
        // NewHyper costs 2; BonusScore stays off, with its level shown as Lv.8.
        Assert.Equal("2", p.Text("/Lobby/Main/ItemShop/NewHyperPrice"));
        Assert.Equal("Lv.8", p.Text("/Lobby/Main/ItemShop/BonusScoreLevel"));
        Assert.False(Player.Control("ItemShop/BonusScore").controlIsEnabled);
        p.Tap("ItemShop/NewHyper");
        Assert.Equal("2", p.Text("/Lobby/Main/ItemShop/TotalPrice"));
        // None owned: the daily bonus is offered, and its OK opens the level limit's dialog. With a UI
        // camera that leaves out the Default layer, each dialog adds it only while it is open.
        var camera = UIManager.instance.uiCameras[0];
        // The camera leaves out layer 0; the dialogs must restore this mask when they close.
        camera.mask = ~1;
        p.Tap("ItemShop/MultipleScore");
        Assert.Equal(LobbyRun.Desc("MoveToDailyBonus"), p.Dialog());
        p.Tap("Okay");
        Assert.Equal(LobbyRun.F("DailyBonusLevelLimit", 7), p.Dialog());
        p.Tap("Okay");
        Assert.Equal(~1, (int)camera.mask);
        p.Tap("/Lobby/Main/Play");
        // After Play the stage starts and board[0, 0] is set; 3 hearts - 1 = 2 and 30 - 2 = 28
        // rubies.
        Assert.True(p.Until(() => StageControl.instance._stage.started && Jewel.board[0, 0], 5));
        Assert.False(LobbyRun.lc.gameObject.active);
        Assert.Equal(2, LobbyRun.data.hp);
        Assert.Equal(28u, LobbyRun.data.cash);
        Assert.Equal(CalvirixItem.NewHypers, StageControl.instance._items);
        Assert.True(p.Round());
        // Sets three cells and drags one, after which the test expects a score of at least 200
        // within two seconds.
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        p.Drag(2, 4, 2, 3);
        Assert.True(p.Until(() => Scoreboard.instance.score >= 200, 2));
        Level.NoFault();
    }

    [Fact]
    public void J17_WithNoHeartsPlayOffersTheRefill()
    {
        // With hp 0 Play offers the refill instead of starting the stage; Refill opens the shop's
        // heart row of five.
        var p = LobbyRun.LogIn(s => s.hp = 0);
        p.Play();
        Assert.True(p.Until(() => Player.Control("HeartRefill/Refill") != null, 1));
        Assert.False(StageControl.instance.gameObject.active);
        p.Tap("HeartRefill/Refill");
        Assert.Equal(LobbyState.Shop, LobbyRun.lc.state);
        Assert.Equal("x5", p.Text("/Lobby/Shop/List/HeartRow(Clone)/Quantity"));
    }

    [Fact]
    public void J21_TheResultThenNewRecordLevelUpAndRankingUpInTurn_ShareToAFriend()
    {
        // Six plays, a best score of 0 and 599 experience, so the round brings a new record and a
        // level up; the third friend, at score 100, is the one passed.
        var p = LobbyRun.LogIn(s => { s.playCount = 6; s.bestScore = 0; s.score = 0; s.exp = 599; s.friends[2].score = 100; });
        p.Play();
        Assert.True(p.Round());
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        p.Drag(2, 4, 2, 3);
        Assert.True(p.Until(() => LobbyRun.lc._result.gameObject.active, 70));
        // A 6% level bonus in integer math: a score of 1,250 gives 75 and a total of 1,325.
        int score = Scoreboard.instance.score, total = score + score * 6 / 100;
        Assert.Equal(score.ToString("N0"), p.Text("/Lobby/Main/Result/GameScore"));
        Assert.Equal((score * 6 / 100).ToString("N0") + "(6%)", p.Text("/Lobby/Main/Result/LevelBonus"));
        p.Wait(2);
        Assert.Equal(total.ToString("N0"), p.Text("/Lobby/Main/Result/TotalScore"));
        Assert.Equal("7", p.Text("/Lobby/Main/Level"));

        // Closing the result shows New record, Level up and Ranking up in that order.
        p.Tap("Result/Close");
        Assert.Equal(total.ToString("N0"), p.Text("/Lobby/NewRecord/Score"));
        p.Tap("NewRecord/Share");
        var list = LobbyRun.lc._friendList._list;
        Assert.True(p.Until(() => list.Count == 3, 1));
        p.Tap("ShareRow(Clone)/Share");
        Assert.Equal(LobbyRun.Desc("ShareBestScore"), p.Dialog());
        p.Tap("Okay");
        // The friend shared with leaves the list, leaving two rows.
        Assert.True(p.Until(() => list.Count == 2 && (list.GetItem(0) as FriendListItem)._nickname.Text == "Moon", 1));
        p.Tap("/Lobby/Friends/Close");
        p.Tap("NewRecord/Close");
        Assert.Equal("7", p.Text("/Lobby/Levelup/Level"));
        p.Tap("Levelup/Close");
        // Passing the friend at score 100 moves the player to third, as row 2 of the ranking
        // confirms.
        Assert.Equal("3", p.Text("/Lobby/RankingUp/MyRank"));
        Assert.Equal("Sally", LobbyRun.lc._result._rankingup._opponentNick.Text);
        p.Tap("RankingUp/Close");
        Assert.True(p.Until(() => LobbyRun.lc._rankingList.Count > 0, 1));
        Assert.Equal("Me", LobbyRun.Row(2)._nickname.Text);
        Level.NoFault();
    }

    [Fact]
    public void J21_RestartFromTheResultPlaysAgain()
    {
        var p = LobbyRun.LogIn(s => s.playCount = 6);
        p.Play();
        Assert.True(p.Round());
        Assert.True(p.Until(() => LobbyRun.lc._result.gameObject.active, 70));
        // Restart returns to the item panel; the second Play takes a heart, leaving 1 of 3 after
        // two rounds.
        p.Tap("Result/Restart");
        Assert.True(p.Until(() => Player.Control("ItemShop/NewHyper") != null, 1));
        Assert.False(LobbyRun.lc._result.gameObject.active);
        p.Tap("/Lobby/Main/Play");
        Assert.True(p.Until(() => StageControl.instance.updatingTimer, 10));
        Assert.Equal(1, LobbyRun.data.hp);
        Level.NoFault();
    }

    [Fact]
    public void J25_TheLobbyOfTheLastRoundIsJoinedNext()
    {
        var p = LobbyRun.LogIn();
        p.Play();
        Assert.True(p.Until(() => StageControl.instance.gameObject.active, 5));
        // The lobby the first round was played in.
        uint joined = Caramel.instance.joinedLobby._id;
        LobbyRun.LogIn(s => {   // seeded so that a random choice would take another lobby
            int seed = 0;
            // Tries seeds 1, 2 and on until Random.Range would pick a lobby other than joined,
            // then sets that seed again because the tries moved the generator on; if seed 1 picks
            // joined and seed 2 another, the seed ends at 2.
            do UnityEngine.Random.seed = ++seed; while (s.lobbies[UnityEngine.Random.Range(0, s.lobbies.Count)] == joined);
            UnityEngine.Random.seed = seed;
        });
        // The login must keep the last lobby rather than the random pick.
        Assert.Equal(joined, Caramel.instance.joinedLobby._id);

        // that lobby is no longer served: the join is refused, and the retry joins a served one
        p = Player.Start("Lobby", TextWriter.Null);
        // Removing the lobby from the server's list before Enter makes the join fail.
        LobbyRun.data.lobbies.Remove(joined);
        p.Tap("Enter");
        Assert.True(p.Until(() => p.Dialog() == LobbyRun.Desc("FailedToAccess"), 2));
        p.Tap("Yes");
        Assert.True(p.Until(() => LobbyRun.lc._rankingList.Count > 0, 5));
        Assert.NotEqual(joined, Caramel.instance.joinedLobby._id);
        Level.NoFault();
    }
}
