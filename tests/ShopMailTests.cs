/*
 * Logs in through LobbyRun, letting each test edit the server state first, then taps lobby
 * controls by path and polls with Until for the dialog, list count or label it expects. Each test
 * checks both what the lobby shows and the server record it changed (data.mail, data.hp,
 * data.cash), and ends on Level.NoFault. Billing.paid is a static flag shared by every test, so
 * the two tests that set it reset it in finally and the unpaid answer holds again afterwards.
 */
using System.Linq;
using Host;
using Xunit;
using static LobbyRun;

/// <summary>The mailbox, ruby gifts and the shops (J13-J16), through the Lobby scene as a player runs them.</summary>
public class ShopMailTests
{
    static ShopListItem Shop(int i) { return lc._shop._shopList.GetItem(i) as ShopListItem; }

    [Fact]
    public void J13_Mailbox_AcceptAndSendBack_SendOnRequest_AcceptAll_ThenEmpty()
    {
        // Adds a fourth mail to the server's mailbox before login; the heart-cap test below sees
        // three without it, so the list here reaches four.
        var p = LogIn(s => s.mail.Add(new GameServer.Mail { mailID = 4, type = 1, from = 200003 }));
        var m = lc._messages;
        p.Tap("/Lobby/Main/Message");
        Assert.True(p.Until(() => m._messageList.Count == 4, 1));
        Assert.Equal("Moon" + Desc("RequestHeart"), (m._messageList.GetItem(1) as MsgListItem)._mailDesc.Text);
        p.Tap("AcceptMail(Clone)/Accept");
        Assert.True(p.Until(() => p.Dialog() == Desc("SuccessUseHPRequest"), 1));
        Assert.Equal(4, lc._hearts.count);
        // Accepting the first row removes it, so the heart request that sat in row 1 moves up to
        // row 0.
        Assert.Equal("Moon" + Desc("RequestHeart"), (m._messageList.GetItem(0) as MsgListItem)._mailDesc.Text);
        p.Tap("Yes");   // a heart back to Cony: her ranking row's gift button goes off
        Assert.True(p.Until(() => !Row(0)._giftButton.controlIsEnabled, 1));

        p.Tap("SendMail(Clone)/Send");
        Assert.True(p.Until(() => p.Dialog() == Desc("SuccessGiveHPRequest"), 1));
        // Sending on the request removes that mail too: four rows less the accepted one and the
        // answered one leaves two, matching the unread label.
        Assert.Equal(2, m._messageList.Count);
        Assert.Equal("2", m._unreadCount.Text);
        p.Tap("Okay");
        // The all-accepted dialog is there at once, before the list and hearts update, which is
        // why only the checks after it poll.
        p.Tap("AcceptAll");
        Assert.Equal(Desc("AllAccepted"), p.Dialog());
        Assert.True(p.Until(() => m._messageList.Count == 0 && lc._hearts.count == 5, 1));
        Assert.Empty(data.mail);
        Assert.False(m._unreadCountBack.gameObject.active);

        p.Tap("Okay");
        p.Tap("/Lobby/Messages/Close");
        p.Tap("/Lobby/Main/Message");
        Assert.True(p.Until(() => !m._loading.active, 1));
        Assert.False(m._noMessages.IsHidden());
        Assert.Null(Player.Control("AcceptAll"));
        Level.NoFault();
    }

    [Fact]
    public void J13_AcceptAllAtTheHeartCapIsRefusedAndKeepsTheMail()
    {
        // Hearts at 999 sit at the cap, so the whole AcceptAll is refused and all three mails
        // stay, both in the list and on the server.
        var p = LogIn(s => s.hp = 999);
        p.Tap("/Lobby/Main/Message");
        Assert.True(p.Until(() => lc._messages._messageList.Count == 3, 1));
        p.Tap("AcceptAll");
        Assert.True(p.Until(() => p.Dialog() == Desc("RequestFail"), 1));
        Assert.Equal(3, lc._messages._messageList.Count);
        Assert.Equal(3, data.mail.Count);
        Level.NoFault();
    }

    [Fact]
    public void J14_RubyGifts_AcceptOne_TheSendTabLeadsToTheShopInGiftMode()
    {
        var p = LogIn();
        var list = lc._giftControl._friendList;
        p.Tap("/Lobby/Main/RubyGift");
        Assert.Equal(new[] { "Cony", "Moon", "Sally" }, new[] { 0, 1, 2 }.Select(i => (list.GetItem(i) as GiftRubyListItem)._msgLabel.Text));
        Assert.Equal("1", p.Text("/Lobby/Gift/Unreads"));
        p.Tap("AcceptTab");
        Assert.True(p.Until(() => list.Count == 1, 1));
        Assert.Equal(F("MyGiftMgs", "Cony", 10), (list.GetItem(0) as GiftRubyListItem)._msgLabel.Text);
        // Polls until the sender's picture has loaded, seen as a texture width of 16; the ?. keeps
        // the check false while no texture is set yet.
        Assert.True(p.Until(() => (list.GetItem(0) as GiftRubyListItem)._profile.renderer.material.mainTexture?.width == 16, 1));
        p.Tap("GiftAcceptRow(Clone)/Accept");
        Assert.True(p.Until(() => p.Text("/popups/RubyGiftPopup/Message") == F("OnGiftAccepted", 40), 1));
        Assert.Equal(0, list.Count);
        Assert.Equal("40", lc._rubyCount.Text);
        Assert.Equal(0, RubyGiftButton.unreads);
        Assert.Equal(40u, data.cash);

        p.Tap("RubyGiftPopup/Confirm");
        p.Tap("SendTab");
        p.Tap("GiftSendRow(Clone)[2]/Send");   // Sally
        Assert.Equal(LobbyState.Shop, lc.state);
        Assert.True(Shop(0).isGift);
        Assert.Equal(200003, Shop(0).userNo);
        try
        {
            XInAppGoogle.Billing.paid = true;   // this test's own call
            p.Tap("RubyRow(Clone)/Buy");
            p.Tap("Okay");
            Assert.True(p.Until(() => p.Text("/popups/RubyGiftPopup/Message") == Desc("OnGiftSent"), 1));
        }
        finally { XInAppGoogle.Billing.paid = false; }
        // The paid ruby gift goes to the friend, so the buyer's own rubies stay at 40.
        Assert.Equal(40u, data.cash);
        Level.NoFault();
    }

    [Fact]
    public void J15_HeartShop_CapWarning_BuyTakesRubies_NotEnoughLeadsToTheRubyShop()
    {
        // Hearts at 995, 24 rubies, and heart row 1 set to one heart, which that row shows as x1
        // for 20 rubies.
        var p = LogIn(s => { s.hp = 995; s.cash = 24; s.heartShop[1].count = 1; });
        p.Tap("/Lobby/Main/HeartPlus");
        Assert.Equal(("x1", "20"), (Shop(1)._quantity.Text, Shop(1)._price.Text));
        p.Tap("HeartRow(Clone)/Buy");   // 995 + 5 > 999
        Assert.Equal(Desc("WarningExceedHearts"), p.Dialog());
        p.Tap("Okay");
        // Row 1's single heart fits under the cap: 995 + 1 = 996, and 24 - 20 leaves 4 rubies.
        p.Tap("HeartRow(Clone)[1]/Buy");
        Assert.Equal(F("HeartPurchasingQuestion", "x1"), p.Dialog());
        p.Tap("Okay");
        Assert.True(p.Until(() => p.Dialog() == F("HeartPurchasingNotice", 1), 1));
        Assert.Equal(996, lc._hearts.count);
        Assert.Equal("4", lc._rubyCount.Text);
        Assert.Equal((996, 4u), (data.hp, data.cash));

        p.Tap("Okay");
        // A second buy needs 20 rubies but only 4 remain, so it is refused with hearts unchanged,
        // and Okay then moves to the ruby shop.
        p.Tap("HeartRow(Clone)[1]/Buy");
        p.Tap("Okay");
        Assert.True(p.Until(() => p.Dialog() == Desc("NeedMoreRubies"), 1));
        Assert.Equal(996, data.hp);
        p.Tap("Okay");
        Assert.Equal(ShopListItem.Category.Ruby, Shop(0).category);
        Level.NoFault();
    }

    [Fact]
    public void J16_RubyShop_BillingAnswersUnpaid_PaidGoodsAreDelivered()
    {
        var p = LogIn();
        p.Tap("/Lobby/Main/RubyPlus");
        // Row 1 sells 50 rubies at $4.99 with a bonus of 5, which arrive together as the 55
        // checked below.
        Assert.Equal(("50", "$4.99", "BONUS[#FEE975]+5"), (Shop(1)._quantity.Text, Shop(1)._price.Text, Shop(1)._bonus.Text));
        Assert.Null(Player.Control("GoodsLaw"));   // the legal notices show for Japanese only
        p.Tap("RubyRow(Clone)[1]/Buy");
        Assert.Equal(F("RubyPurchasingQuestion", "50", "$4.99"), p.Dialog());
        p.Tap("Okay");
        // With billing answering unpaid, the purchase fails, the log names the product, and cash
        // stays at the starting 30.
        Assert.True(p.Until(() => p.Dialog() == Desc("PurchaseFailed"), 1));
        Assert.Contains("billing: ruby_55 unpaid", p.log);
        Assert.Equal(30u, data.cash);
        Assert.Null(Player.Control("RubyGiftPopup/Confirm"));
        try
        {
            XInAppGoogle.Billing.paid = true;   // this test's own call
            p.Tap("Okay");
            p.Tap("RubyRow(Clone)[1]/Buy");
            p.Tap("Okay");
            Assert.True(p.Until(() => p.Dialog() == F("RubyPurchasingNotice", 55), 1));
        }
        finally { XInAppGoogle.Billing.paid = false; }
        // 30 + 55 = 85, both on the label and on the server.
        Assert.Equal("85", lc._rubyCount.Text);
        Assert.Equal(85u, data.cash);
        Assert.Null(Player.Control("RubyGiftPopup/Confirm"));
        Level.NoFault();
    }
}
