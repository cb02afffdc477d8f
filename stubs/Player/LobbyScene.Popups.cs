// Part of the Player (stand-in for the Unity player): the Lobby scene's popups under "/popups" (the
// lobby deactivates them at its start and parks them there when they close), the result screen and
// its reports, and the prefabs the lobby loads from Resources.
using UnityEngine;

namespace Host
{
    public partial class LobbyScene
    {
        /// <summary>
        /// Builds every lobby popup as a child of the popups root and stores each one in a field of
        /// LobbyControl or of one of its boards. The shop, the gift board, the slot machine and the
        /// ranking list must already exist before this runs, because some popups are stored on them
        /// or, in the result screen's case, read from them. Buttons are wired by handler name. The
        /// result screen and its three report popups are built next, then the two welcome prefabs
        /// and the last-week ranking prefab, which go into templates for Build to link and finish.
        /// </summary>
        void Popups()
        {
            ItemShop();

            var refill = lc._heartRefill = Add<HeartRefill>("HeartRefill", popups);
            Buttons(refill.gameObject, refill, "Close", "Refill", "Request");

            var rare = lc._rareItemPopup = Add<RareItemPopup>("RareItemPopup", popups);
            rare._background = new Material();
            rare._materials = new[] { new Material(), new Material(), new Material(), new Material() };
            rare._freeDecorations = rare._paidDecorations = new SpriteRoot[0];
            rare._icon = Sprite("Icon", rare.gameObject, Anim("ColorSplash"), Anim("TimePlus"), Anim("Combination"), Anim("SpecialBonus"));
            rare._title = Sprite("Title", rare.gameObject, Anim("Titles", 8));
            rare._priceText = Text("Price", rare.gameObject);
            rare._description = Label("Description", rare.gameObject);
            Buttons(rare.gameObject, rare, "Buy:OnPurchasingButtonClicked", "Close");

            var notice = lc._noticePopup = Add<NoticePopup>("NoticePopup", popups);
            notice._scrollList = Add<UIScrollList>("List", notice.gameObject);
            notice._exposeCheck = Ctl<UIStateToggleBtn>("HideToday", notice.gameObject, notice, "OnExposeRadioClicked");
            notice._detailButton = Ctl<UIButton>("Detail", notice.gameObject, notice, "OnDetailButtonClicked");
            Add<GlobalSprite>("detail_label", notice._detailButton.gameObject);
            Buttons(notice.gameObject, notice, "Close");
            notice._noticeItem = Row<NoticeListItem>("NoticeItem");
            notice._noticeItem._message = Text("Message", notice._noticeItem.gameObject);

            var ev = lc._eventPopup = Add<EventPopup>("EventPopup", popups);
            ev._brown = Sprite("Brown", ev.gameObject, Anim("Event0"), Anim("Event1"));
            ev._message = Label("Message", ev.gameObject);
            Buttons(ev.gameObject, ev, "Close");

            var reward = lc._rewardPopup = Add<RewardPopup>("RewardPopup", popups);
            reward._brown = Sprite("Brown", reward.gameObject, Anim("Ruby"), Anim("Left"));
            Buttons(reward.gameObject, reward, "Close:OnCloseButtnClicked", "Confirm");

            var guide = lc._invitationGuide = Add<InvitationGuide>("InvitationGuide", popups);
            guide._materials = new[] { new Material(), new Material() };
            Buttons(guide.gameObject, guide, "Close");

            var gift = lc._giftControl._rubyGiftPopup = lc._shop._rubyGiftPopup = Add<RubyGiftPopup>("RubyGiftPopup", popups);
            gift._textMessage = Label("Message", gift.gameObject);
            gift._textMessage.globalization = new string[0];   // its text is the game's, set as it shows
            Buttons(gift.gameObject, gift, "Confirm", "Close:OnCloseButtnClicked");

            var bonus = lc._slotmachine._resultPopup = Add<DailyBonusResult>("DailyBonusResult", popups);
            bonus._icon = Sprite("Icon", bonus.gameObject, Anim("EasyCombo"), Anim("LastSpurt"), Anim("Multiplier"));
            bonus._plusCount = Text("Count", bonus.gameObject);
            Buttons(bonus.gameObject, bonus, "OK:OnOkayButtonClicked");

            var gacha = lc._slotmachine._gachaInfoPopup = Add<GachaInfoPopup>("GachaInfoPopup", popups);
            gacha._list = Add<UIScrollList>("List", gacha.gameObject);
            Buttons(gacha.gameObject, gacha, "Close");
            var gachaRow = Row<GachaInfoListItem>("GachaInfoItem");
            gacha._listItem_spin = gachaRow;
            gachaRow._icon = new[] { Sprite("Icon0", gachaRow.gameObject), Sprite("Icon1", gachaRow.gameObject), Sprite("Icon2", gachaRow.gameObject) };

            Result();
            WelcomePopup();
            WelcomePopup("Prefabs/complete_tutorial_Popup", "CompleteTutorial");
            LastWeekRanking();
        }

        /// <summary>The item panel: three boosts bought with rubies, three spin items from the
        /// inventory, a slot for each chosen one, the info popup and the back button.</summary>
        void ItemShop()
        {
            var shop = Add<ItemShop>("ItemShop", popups);
            GameObject g = shop.gameObject;
            string[] boosts = { "NewHyper", "PlusTime", "BonusScore" }, spins = { "LastSpurt", "MultipleScore", "EasyCombo" };
            shop._purchaseItem = new UIStateToggleBtn[3];
            shop._spinItem = new UIStateToggleBtn[3];
            shop._prices = new SpriteText[3];
            shop._spinItemCnt = new SpriteText[3];
            shop._level = new SpriteText[6];
            shop._buySlots = new UIButton[6];
            for (int i = 0; i < 3; i++)
            {
                shop._purchaseItem[i] = Ctl<UIStateToggleBtn>(boosts[i], g, shop, "On" + boosts[i] + "ItemClicked");
                shop._prices[i] = Text(boosts[i] + "Price", g);
                shop._spinItem[i] = Ctl<UIStateToggleBtn>(spins[i], g, shop, "On" + spins[i] + "ItemClicked");
                shop._spinItemCnt[i] = Text(spins[i] + "Count", g);
            }
            for (int i = 0; i < 6; i++)
            {
                var name = i < 3 ? boosts[i] : spins[i - 3];
                shop._level[i] = Text(name + "Level", g);
                shop._buySlots[i] = Ctl<UIButton>(name + "Slot", g, shop, "On" + name + "SlotClicked");
            }
            shop._totalPrice = Text("TotalPrice", g, "0");
            shop._description = Label("Description", g);
            shop._itemInfoPopup = Obj("ItemInfo", popups);
            Buttons(shop._itemInfoPopup, shop, "Close:OnCloseInfoClicked");
            Buttons(g, shop, "Info:OnItemInfoButtonClicked");
            Buttons(g, lc, "Back");
        }

        /// <summary>The result screen and its reports (new record, level up, ranking up).</summary>
        void Result()
        {
            var r = lc._result = Add<Result>("Result", popups);
            GameObject g = r.gameObject;
            r._gameScore = Text("GameScore", g);
            r._levelBonus = Text("LevelBonus", g);
            r._itemBonus = Text("ItemBonus", g);
            r._totalScore = Add<Counter>("TotalScore", g);
            r._bestScore = Add<Counter>("BestScore", g);
            r._starCount = Add<Counter>("Stars", g);
            r._restartButton = Ctl<UIButton>("Restart", g, r, "OnRestartButtonClicked");
            r._closeButton = Ctl<UIButton>("Close", g, r, "OnCloseButtonClicked");
            r._rankingList = lc._rankingList.gameObject;
            r._glowingStar = Clip(Obj("GlowingStar", g), 0.5f).transform;
            r._glowingStar.gameObject.AddComponent<Renderer>().sharedMaterial = new Material();
            r._brown = Sprite("Brown", g, Anim("Cheer", 4, 10, -1));
            r._expEffect = Sprite("ExpEffect", g, Anim("Exp"));
            Clip(r._expEffect.gameObject, 0.5f);

            var up = r._levelup = Add<Levelup>("Levelup", popups);
            up._level = Text("Level", up.gameObject);
            up._bonus = Text("Bonus", up.gameObject);
            up._rubies = Text("Rubies", up.gameObject);
            Buttons(up.gameObject, up, "Close", "Share");

            var record = r._newRecord = Add<NewRecord>("NewRecord", popups);
            record._score = Text("Score", record.gameObject);
            Buttons(record.gameObject, record, "Close", "Share");

            var rank = r._rankingup = Add<RankingUp>("RankingUp", popups);
            GameObject k = rank.gameObject;
            rank._myNick = Add<DynamicText>("MyNick", k);
            rank._myRank = Text("MyRank", k);
            rank._myScore = Text("MyScore", k);
            rank._opponentNick = Add<DynamicText>("OpponentNick", k);
            rank._opponentRank = Text("OpponentRank", k);
            rank._opponentScore = Text("OpponentScore", k);
            rank._myCookie = Clip(Obj("MyCookie", k), 0.5f).gameObject;
            rank._opponentCookie = Clip(Obj("OpponentCookie", k), 0.5f).gameObject;
            Buttons(k, rank, "Close", "Share");
        }

        /// <summary>"Prefabs/YesNoDialog": the message, the okay style (OK) and the yes/no style.</summary>
        static GameObject YesNoDialog()
        {
            var root = Prefab("Prefabs/YesNoDialog", "YesNoDialog");
            var d = root.AddComponent<YesNoDialog>();
            d.message = Text("Message", root);
            d._okayStyle = Obj("OkayStyle", root).transform;
            d._yesNoStyle = Obj("YesNoStyle", root).transform;
            Buttons(d._okayStyle.gameObject, d, "Okay:OnOkay");
            Buttons(d._yesNoStyle.gameObject, d, "Yes:OnOkay", "No:OnDeny");
            return root;
        }

        /// <summary>"Prefabs/welcome_popup", shown to a player who has not played yet, and
        /// "Prefabs/complete_tutorial_Popup" at the end of the help it leads to (its buttons close it).</summary>
        void WelcomePopup(string path = "Prefabs/welcome_popup", string name = "WelcomePopup")
        {
            var root = Prefab(path, name);
            Buttons(root, root.AddComponent<WelcomePopup>(), "Close", "Tutorial", "Start");
            templates.Add(root);
        }

        /// <summary>"Prefabs/LastWeekRanking": the board with its list (rows from a template) and OK.</summary>
        void LastWeekRanking()
        {
            var root = Prefab("Prefabs/LastWeekRanking", "LastWeekRanking");
            var board = root.AddComponent<LastWeekRankingList>();
            board._list = Add<UIScrollList>("List", root);
            Buttons(root, board, "OK:OkButtonClicked");
            templates.Add(root);
            var row = board._listItem = Row<LastWeekRankingListItem>("LastWeekItem");
            row._nickname = Add<DynamicText>("Nick", row.gameObject);
            row._score = Text("Score", row.gameObject);
            row._rank = Text("Rank", row.gameObject);
            row._medal = Sprite("Medal", row.gameObject, Anim("Gold"), Anim("Silver"), Anim("Bronze"));
        }
    }
}
