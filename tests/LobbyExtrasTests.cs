/*
 * Drives the Lobby scene through LobbyRun as a player would: the rare item offer, the daily bonus
 * slot machine, notices and event rewards, friend invitations, settings and portrait caching. Each
 * test logs in afresh, often changing the server state first, then taps controls, waits with Until
 * and checks the scene, the server data and the player's log. Level.NoFault closes most tests. The
 * numbers rest on the login data: the player starts with 30 rubies and three hearts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;
using static LobbyRun;

/// <summary>The lobby's jobs J18-J20, J22-J24, through the Lobby scene as a player runs them.</summary>
public class LobbyExtrasTests
{
    /// <summary>Play, Play: the rare item offer pops up at the round start.</summary>
    static Player Offer(int type, uint price)
    {
        // The offered item's type and price come from the arguments; the item code and bonus rate
        // stay fixed.
        var p = LobbyRun.LogIn(s => s.rareItem = new GameServer.GameItem { itemCode = 501, type = (byte)type, price = price, bonusRate = 20 });
        p.Play();
        Assert.True(p.Until(() => Player.Control("RareItemPopup/Buy") != null, 1));
        Assert.Equal(price.ToString(), p.Text("/Lobby/Main/RareItemPopup/Price"));
        return p;
    }

    [Fact]
    public void J18_TheRareItemBoughtGoesIntoTheRound_ShortOfRubiesTheRoundStartsWithout()
    {
        // Type 4 at 3 rubies: the test expects the SpecialBonus description and, after buying, 30
        // - 3 = 27 rubies both on the server and on the counter.
        var p = Offer(4, 3);
        Assert.Equal(Desc("RareItemSpecialBonus"), p.Text("/Lobby/Main/RareItemPopup/Description"));
        p.Tap("RareItemPopup/Buy");
        Assert.True(p.Round());
        Assert.Equal(CalvirixItem.SpecialBonus, StageControl.instance._items);
        Assert.Equal(27u, LobbyRun.data.cash);
        Assert.Equal("27", lc._rubyCount.Text);

        // A price of 31 is one more than the 30 rubies held, so buying opens the NeedMoreRubies
        // dialog and then the shop.
        p = Offer(2, 31);
        p.Tap("RareItemPopup/Buy");
        Assert.Equal(Desc("NeedMoreRubies"), p.Dialog());
        p.Tap("Okay");
        Assert.Equal(LobbyState.Shop, lc.state);
        p.Tap("/Lobby/Shop/Close");
        p.Tap("RareItemPopup/Close");
        // Closing both leaves the offer unbought: the round starts with no item and the 30 rubies
        // are untouched.
        Assert.True(p.Round());
        Assert.Equal(CalvirixItem.None, StageControl.instance._items);
        Assert.Equal(30u, LobbyRun.data.cash);
        Level.NoFault();
    }

    [Fact]
    public void J19_DailyBonus_BelowLevel7ALimit_AFreeSpinThenAPaidOne()
    {
        var p = LobbyRun.LogIn();
        p.Tap("/Lobby/Main/DailyBonus");
        // The default login player is below level 7, so the button only explains the limit.
        Assert.Equal(F("DailyBonusLevelLimit", 7), p.Dialog());

        // At level 7 the machine opens and offers a free spin.
        p = LobbyRun.LogIn(s => s.level = 7);
        var sm = lc._slotmachine;
        p.Tap("/Lobby/Main/DailyBonus");
        Assert.True(p.Until(() => lc.state == LobbyState.DailyBonus, 1));
        Assert.True(sm.free);
        Assert.False(sm._freeSpinLabel.IsHidden());
        p.Tap("DailyBonus/Info");
        // A row for each of the nine rewards; only the first two keep their rare animation.
        var rows = sm._gachaInfoPopup._list;
        Assert.Equal(9, rows.Count);
        // Checks by index which rows hold a child named _rareAni; only rows 0 and 1 may.
        Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 9).Where(i => ((GachaInfoListItem)rows.GetItem(i)).GetComponentsInChildren<Transform>().Any(t => t.name == "_rareAni")));
        Assert.True(p.Tap("GachaInfoPopup/Close"));
        // Sum of all inventory counts before the spin; the result board's +N must equal the
        // difference after it.
        int before = LobbyRun.data.inventory.Sum(n => n);
        p.Tap("DailyBonus/Spin");
        Assert.True(p.Until(() => sm.spinning, 1));
        Assert.True(p.Until(() => Player.Control("DailyBonusResult/OK") != null, 5));
        // the reels stopped on three alike, the result's count went to the inventory
        Assert.All(sm._columns, c => Assert.Contains(c, i => i.transform.localPosition.y == 0 && i.category == sm._slotAlignment[0]));
        Assert.Equal("+" + (LobbyRun.data.inventory.Sum(n => n) - before), p.Text("/Lobby/DailyBonus/DailyBonusResult/Count"));
        // After the free spin the footer counts down to the next one from 23:59, and the paid
        // label replaces the free one while the rubies stay at 30.
        Assert.True(p.Until(() => p.Text("/Lobby/DailyBonus/FootText") == F("NextFreeSpin", 23, 59), 1));
        Assert.True(sm._freeSpinLabel.IsHidden());
        Assert.False(sm._rubySpinLabel.IsHidden());
        Assert.Equal(30u, LobbyRun.data.cash);
        p.Tap("DailyBonusResult/OK");
        p.Tap("DailyBonus/Spin");
        // The second spin is paid: 30 - 3 = 27 rubies, with the hearts left at 3.
        Assert.True(p.Until(() => lc._rubyCount.Text == "27", 1));
        Assert.Equal(27, lc.rubies);
        Assert.Equal(3, lc._hearts.count);
        Assert.True(p.Until(() => Player.Control("DailyBonusResult/OK") != null, 5));
        p.Tap("DailyBonusResult/OK");
        p.Wait(0.5f);   // the free-spin info the machine asks for after a result (its answer shows the board)
        p.Tap("DailyBonus/Close");
        Assert.Equal(LobbyState.Main, lc.state);
        Level.NoFault();
    }

    [Fact]
    public void J20_NoticesAtJoin_OneHiddenForToday_TheEventAndPlayCountRewards_ItemUnlock()
    {
        // A file URI of a local image; the notice carries it as content, and the list item's
        // texture is expected 16 pixels wide once loaded.
        string image = new Uri(Path.Combine(AppContext.BaseDirectory, "photo.png")).AbsoluteUri;
        Action<GameServer.State> notices = s => s.notices.Insert(0, new GameServer.Notice { seq = 7, type = 8192, title = "Sale", content = image, url = "http://localhost/sale" });
        // Clears the stored hide-for-today choice so the notice shows on this first join.
        PlayerPrefs.DeleteKey("Notice");
        var p = LobbyRun.LogIn(s => {
            notices(s);
            // The event reward gives 5 rubies and 1 heart, so the board shows 30 + 5 = 35 and 3 +
            // 1 = 4 hearts.
            s.eventReward = new GameServer.Reward { type = 1, hp = 1, cash = 5, inventory = new List<ushort> { 0, 1, 0 }, message = "A gift" };
        });
        Assert.Equal("A gift", p.Text("/Lobby/Main/EventPopup/Message"));
        Assert.Equal("35", p.Text("/Lobby/Main/Rubies"));
        Assert.Equal(4, lc._hearts.count);
        p.Tap("EventPopup/Close");

        var list = lc._noticePopup._scrollList;
        Assert.True(p.Until(() => list.Count == 1 && (list.GetItem(0) as NoticeListItem)._image.renderer.sharedMaterial.mainTexture?.width == 16, 1));
        p.Tap("NoticePopup/Detail");
        // Detail opens the notice's url, which the player logs as a web line with the title.
        Assert.Contains("web: Sale http://localhost/sale", p.log);
        // After HideToday and Close the popup moves on to the remaining notice, which has no
        // Detail button.
        p.Tap("NoticePopup/HideToday");
        p.Tap("NoticePopup/Close");
        Assert.Equal("Welcome back!", p.Text("/Lobby/Main/NoticePopup/List/NoticeItem(Clone)/Message"));
        Assert.Null(Player.Control("NoticePopup/Detail"));
        p.Tap("NoticePopup/Close");
        Assert.Null(Player.Control("NoticePopup/Close"));

        // the next join skips the hidden one; a round that levels up, makes the fifth play and brings an event reward
        p = LobbyRun.LogIn(s => {
            notices(s);
            // At 599 experience the round levels the player up; the test expects the ItemUnlock
            // dialog and a welcome-heart reward.
            s.exp = 599;
            s.eventReward = new GameServer.Reward { type = 0, cash = 2, message = "After the round", afterRound = true };
        });
        // An afterRound reward stays hidden at join, and the notice hidden for today is skipped.
        Assert.False(lc._eventPopup.gameObject.active);
        Assert.Equal("Welcome back!", p.Text("/Lobby/Main/NoticePopup/List/NoticeItem(Clone)/Message"));
        p.Tap("NoticePopup/Close");
        p.Play();
        Assert.True(p.Round());
        Assert.True(p.Until(() => lc._result.gameObject.active, 70));
        Assert.Equal(Desc("ItemUnlock"), p.Dialog());
        Assert.True(lc._rewardPopup.gameObject.active);
        Assert.Equal(RewardPopup.Category.WelcomeHeart, lc._rewardPopup.category);
        Assert.Equal(3, lc._hearts.count);
        p.Tap("RewardPopup/Confirm");
        Assert.False(lc._rewardPopup.gameObject.active);
        Assert.True(p.Until(() => lc._eventPopup.gameObject.active, 3));   // once the result board has landed
        Assert.Equal("After the round", p.Text("/Lobby/Main/EventPopup/Message"));
        Level.NoFault();
    }

    [Fact]
    public void J22_InviteSignsInAndLinksUpFirst_AnInvitationGivesAHeart_OverTheLimitAWarning()
    {
        var p = LobbyRun.LogIn(s => {
            // With an invite limit of 1 the first invitation succeeds and the second gets the
            // warning.
            s.inviteLimit = 1;
            s.friends.Add(new GameServer.Friend { userNo = 200005, nick = "Brown", photo = "" });
        });
        Assert.Equal(7, lc._rankingList.Count);   // with the two rows shown when not signed in
        p.Tap("AddFriendItem(Clone)/Plus");
        Assert.True(p.Until(() => p.Dialog() == Desc("SyncLineFriend"), 1));
        Assert.True(Caramel.instance.SignedinAs(Caramel.SNS.Line));
        // Once the SNS sign-in links up, the ranking drops to five rows.
        Assert.True(p.Until(() => lc._rankingList.Count == 5, 1));
        p.Tap("Okay");

        p.Tap("/Lobby/Main/Friends");
        var list = lc._friendList._list;
        // Two invite rows; after the invitation the test expects another friend at the top.
        Assert.True(p.Until(() => list.Count == 2, 1));
        Assert.Equal("James", (list.GetItem(0) as FriendListItem)._nickname.Text);
        p.Tap("InviteRow(Clone)/Invite");
        Assert.Equal(Desc("OnInviteButtonClicked"), p.Dialog());
        p.Tap("Okay");
        Assert.True(p.Until(() => p.Dialog() == Desc("SuccessInviteReward"), 1));
        // One heart for the invitation: 3 + 1 = 4.
        Assert.Equal(4, lc._hearts.count);
        Assert.Equal("Brown", (list.GetItem(0) as FriendListItem)._nickname.Text);
        p.Tap("Okay");
        p.Tap("InviteRow(Clone)/Invite");
        p.Tap("Okay");
        Assert.True(p.Until(() => p.Dialog() == Desc("WarningInviteFriend"), 1));
        Assert.Equal(1, list.Count);
        Level.NoFault();
    }

    [Fact]
    public void J23_VolumesAreKeptForTheNextStart_TheVersion_LinksOpenTheWeb_HowToPlay()
    {
        var p = LobbyRun.LogIn();
        p.Tap("/Lobby/Main/Setting");
        // The version must be non-empty, so the text check below proves it is shown after the
        // ClientVersion label.
        Assert.NotEmpty(CaramelBehaviour.controller._clientVersion);
        Assert.Equal(Desc("ClientVersion") + CaramelBehaviour.controller._clientVersion, p.Text("/Lobby/Settings/ClientVersion"));
        Assert.True(p.Slide("Settings/Music", 0.2f));
        Assert.True(p.Slide("Settings/Effect", 0.9f));
        Assert.Equal(0.2f, Speaker.instance.MusicVolume);
        // Each entry holds the button name, the title string and the URL string; a tap logs web:
        // followed by both.
        string[][] links = { new[] { "Commerce", "Commerce", "CommerceUrl" }, new[] { "Cs", "CS", "CsCenterUrl" },
            new[] { "Help", "HELP", "HelpUrl_IOS" }, new[] { "Notice", "Notice", "NoticeUrl" } };
        foreach (var l in links)
        {
            p.Tap("Settings/" + l[0]);
            Assert.Equal("web: " + Desc(l[1]) + " " + Desc(l[2]), p.log.Last());
        }
        p.Tap("Settings/Policy");
        // Policy logs an empty title, hence the two spaces.
        Assert.Equal("web:  " + Desc("PolicyUrl"), p.log.Last());
        p.Tap("Settings/UserNo");
        p.Tap("Settings/UserNo");
        Assert.True(lc._settings._sno.IsHidden());
        p.Tap("Settings/UserNo");   // the third tap in a row shows the user number
        Assert.False(lc._settings._sno.IsHidden());
        Assert.Equal("user : 100001", p.Text("/Lobby/Settings/UserNumber"));
        p.Tap("/Lobby/Settings/Close");

        // A new login must restore 0.2 and 0.9 from what was kept, both in the speaker and on the
        // sliders.
        p = LobbyRun.LogIn();
        Assert.True(p.Until(() => Speaker.instance.MusicVolume == 0.2f && Speaker.instance.EffectVolume == 0.9f, 2));
        p.Tap("/Lobby/Main/Setting");
        Assert.Equal(0.2f, lc._settings._musicVolume.Value);
        Assert.Equal(0.9f, lc._settings._effectVolume.Value);
        p.Tap("Settings/HowToPlay");
        Assert.Equal("1/7", p.Text("/HelpTip(Clone)/Number"));
        Level.NoFault();
    }

    [Fact]
    public void J24_PortraitsAreDownloadedAndCached_ADayOldOneIsDroppedAtLogin()
    {
        // Versioning takes its file's path once: the portraits go to the same folder.
        var xml = (string)typeof(LobbyControl).Assembly.GetType("Versioning").GetField("_path", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Application.temporaryCachePath = Path.GetDirectoryName(xml);
        // Each portrait is a file named by its user number.
        Func<long, string> file = u => Path.Combine(Application.temporaryCachePath, u.ToString());
        // The three ranking friends and the player; deleting them first makes the login download
        // all four.
        long[] users = { 200001, 200002, 100001, 200003 };
        foreach (var u in users) File.Delete(file(u));
        var p = LobbyRun.LogIn();
        Assert.True(p.Until(() => users.All(u => File.Exists(file(u))), 2));
        for (int i = 0; i < 4; i++) Assert.Equal(16, LobbyRun.Row(i)._profile.renderer.material.mainTexture.width);
        var text = File.ReadAllText(xml);
        // Each download leaves an entry for its user number in versions.xml.
        foreach (var u in users) Assert.Contains("number=\"" + u + "\"", text);

        // Moves only 200001's date back a day: the lazy match stops at that entry's own date
        // attribute, and [^"]* takes the old value.
        File.WriteAllText(xml, Regex.Replace(text, "(number=\"200001\".*?date=\")[^\"]*", "${1}" + DateTime.Now.AddDays(-1)));
        var old = DateTime.Now.AddHours(-1);
        // All portraits are set an hour old, so a re-downloaded file is the one with a newer write
        // time.
        foreach (var u in users) File.SetLastWriteTime(file(u), old);
        p = LobbyRun.LogIn();
        // The login drops the day-old portrait and fetches it again; 200002, only an hour old,
        // keeps its write time.
        Assert.Contains("CheckRevisionPhoto photo path : " + file(200001), p.log);
        Assert.True(p.Until(() => File.Exists(file(200001)) && LobbyRun.Row(0)._profile.renderer.material.mainTexture?.width == 16, 2));
        Assert.True(File.GetLastWriteTime(file(200001)) > old);
        Assert.Equal(old, File.GetLastWriteTime(file(200002)));
        Assert.Equal(16, LobbyRun.Row(1)._profile.renderer.material.mainTexture.width);

        // An empty versions.xml starts an empty list, which the new downloads fill.
        File.WriteAllText(xml, "");
        p = LobbyRun.LogIn();
        Assert.True(p.Until(() => File.ReadAllText(xml).Contains("number=\"200001\""), 2));
        Level.NoFault();
    }
}
