// Part of the Player (stand-in for the Unity player): the scene "Lobby", the game's main scene.
// Roots: the camera, "UI Manager", the framework object, the Scoreboard, the game root "/Game" (the
// stage, as in LevelScene), "loading" (the walking figure), the scene's YesNoDialog, "/popups" (the
// popups the lobby parks there, ItemShop among them) and the lobby root "/Lobby" with LobbyControl and
// its thirteen state boards. Row templates and the Resources prefabs are prefabs (not in the scene).
// Buttons call the handlers their names give. The game server stand-in listens before the login.
// Art is blank; sprites carry a renderer as in the engine. Everything is built inactive and switched on
// at the end, popups first, so each Awake sees its fields and every Start runs in the first frame, as
// at a scene's load.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public partial class LobbyScene : SceneBuilder
    {
        /// <summary>The game server stand-in of the running scene (tests read and change its state).</summary>
        public static GameServer server;

        GameObject popups, lobby;
        readonly List<GameObject> templates = new List<GameObject>();
        LobbyControl lc;
        UIButton blocker;

        public override void Build(Player player)
        {
            server = GameServer.Start(() => Time.time);
            var camera = LevelScene.MainCamera();
            var ui = Obj("UI Manager").AddComponent<LPUIManager>();
            ui._fontAssets = new[] { new TextAsset(new byte[0]), new TextAsset(new byte[0]) };
            ui._fontMaterials = new[] { new Material(), new Material() };
            LevelScene.Framework().controller._clientVersion = typeof(Caramel).Assembly.GetName().Version.ToString(3);   // the build's version
            var game = LevelScene.Game(camera, Obj("Scoreboard")).gameObject;
            // The game root goes inactive at once, as the scene's initializer does: its Starts (the
            // pools' filling) wait for the first switch to the game.
            var init = Obj("Initializer");
            init.active = false;
            init.AddComponent<LobbyInitializer>()._inactive = game;
            init.active = true;
            Prefabs.HelpTip();
            Sprite("loading", null, Anim("Walk", 4, 10, -1));
            var dialog = YesNoDialog();
            Finish(dialog);
            UnityEngine.Object.Instantiate(dialog).name = "YesNoDialog";

            popups = Obj("popups");
            lobby = Obj("Lobby");
            popups.active = lobby.active = false;
            lc = lobby.AddComponent<LobbyControl>();
            lc._mainCamera = camera;
            lc._popups = popups.transform;
            lc._inputblocker = blocker = Add<UIButton>("InputBlocker", popups);
            lc._background = Sprite("Background", lobby);
            lc._heartRadiation = Obj("HeartRadiation", lobby).transform;
            Boards();
            Popups();
            templates.AddRange(new[] { popups, lobby });
            foreach (var root in templates)
            {
                foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Link(c);
                Placeholders.Fill(root, t => t == typeof(GlobalText) || t == typeof(GlobalSprite) || t == typeof(DynamicText) || t == typeof(Counter));
                Finish(root);
            }
            popups.active = true;
            lobby.active = true;
        }

        /// <summary>The thirteen boards in LobbyState order; Item is the main board (the item panel
        /// goes onto it) and the friend list serves Friends, both shares and RequestHeart.</summary>
        void Boards()
        {
            GameObject title = Obj("Title", lobby), main = Obj("Main", lobby), friends = Obj("Friends", lobby);
            GameObject shop = Obj("Shop", lobby), mail = Obj("Messages", lobby), settings = Obj("Settings", lobby);
            GameObject last = Obj("LastRanking", lobby), bonus = Obj("DailyBonus", lobby), gift = Obj("Gift", lobby);
            lc._states = new List<GameObject> {
                title, main, friends, shop, mail, settings, main, friends, friends, friends, last, bonus, gift };

            // Title: the splash, one object per LoginState, the enter button.
            lc._splash = Add<SimpleSprite>("Splash", title);
            lc._login = new List<GameObject> { Text("NotLoggedIn", title).gameObject,
                Text("LoggingIn", title, "Logging in...").gameObject, Text("LoggedIn", title).gameObject };
            lc._loginButton = Ctl<UIButton>("Enter", title, lc, "OnEnterButtonClicked");

            // Main: the player's numbers, the ranking, the buttons.
            lc._mainBoard = main.transform;
            lc._level = Text("Level", main);
            lc._experience = Text("Experience", main);
            lc._experienceProgress = Add<UIProgressBar>("ExperienceBar", main);
            lc._rubyCount = Text("Rubies", main);
            lc._resetGuide = Text("ResetGuide", main);
            lc._loading = Text("Loading", main, "Loading...").gameObject;
            lc._rankingList = Add<UIScrollList>("RankingList", main);
            Buttons(main, lc, "Play", "HeartPlus", "RubyPlus", "Message", "Setting", "RubyGift", "Friends", "DailyBonus",
                "Top:OnTopButtonDoubleClicked");
            var hearts = lc._hearts = Add<Hearts>("Hearts", main);
            hearts._sprites = new PackedSprite[5];
            hearts._fallingClips = new AnimationClip[5];
            for (int i = 0; i < 5; i++)
            {
                Clip((hearts._sprites[i] = Sprite("Heart" + i, hearts.gameObject, Anim("Red", 1), Anim("Empty", 1))).gameObject, 0.3f);
                hearts._fallingClips[i] = new AnimationClip { name = "Fall" + i, length = 0.5f };
            }
            hearts._heartPlusInfo = Text("HeartTimer", hearts.gameObject);
            hearts._radiation = Clip(Obj("Radiation", hearts.gameObject), 0.5f).transform;
            Clip(Obj("Burst", hearts._radiation.gameObject), 0.5f);
            RankingTemplates();

            // The mail badge sits on the main board's mail button; the mailbox is its own board.
            var messages = lc._messages = mail.AddComponent<Messages>();
            messages._unreadCountBack = Sprite("Badge", main.transform.Find("Message").gameObject);
            messages._unreadCount = Text("MailCount", messages._unreadCountBack.gameObject);
            messages._messageList = Add<UIScrollList>("List", mail);
            messages._acceptButton = Ctl<UIButton>("AcceptAll", mail, messages, "OnAcceptAllButoonClicked");
            messages._loading = Text("Loading", mail, "Loading...").gameObject;
            Buttons(mail, lc, "Close:OnCloseMessageButtonClicked");
            messages._sendItem = MailRow("SendMail", true);
            messages._acceptItem = MailRow("AcceptMail", false);

            var list = lc._friendList = friends.AddComponent<FriendList>();
            list._list = Add<UIScrollList>("List", friends);
            list._emptyListLabel = Text("EmptyList", friends);
            Buttons(friends, lc, "Close:OnCloseFriendsButtonClicked");
            list._friendItem = Row<FriendListItem>("InviteRow", "Invite:OnInviteButtonClicked");
            list._shareMsgItem = Row<FriendListItem>("ShareRow", "Share:OnShareButtonClicked");
            list._requestItem = Row<FriendListItem>("RequestRow", "Request:OnRequestHeartClicked");

            var sc = lc._shop = shop.AddComponent<ShopControl>();
            sc._shopList = Add<UIScrollList>("List", shop);
            Buttons(shop, sc, "HeartTab:OnHeartTabClicked", "RubyTab:OnRubyTabClicked");
            Buttons(shop, lc, "Close:OnCloseShopButtonClicked");
            sc._cashItemNotice = new[] { Ctl<UIButton>("GoodsLaw", shop, sc, "OnSpecificGoodsLawGuide"),
                Ctl<UIButton>("FundingLaw", shop, sc, "OnFundingLawGuide") };
            sc._candyItem = ShopRow("RubyRow");
            sc._heartItem = ShopRow("HeartRow");
            sc._requestItem = Row<ShopListItem>("RequestHeartRow", "Request:OnRequestHeartClicked");

            var st = lc._settings = settings.AddComponent<Settings>();
            st._musicVolume = Add<UISlider>("Music", settings);
            st._effectVolume = Add<UISlider>("Effect", settings);
            st._clientVersion = Label("ClientVersion", settings);
            st._clientVersion.globalization = new string[0];   // the game's text, set at the board's start
            st._sno = Text("UserNumber", settings);
            Buttons(settings, st, "Commerce", "Cs", "Help", "HowToPlay", "Notice", "UserNo", "Policy");
            Buttons(settings, lc, "Close:OnCloseSettingButtonClicked");

            SlotMachine(bonus);

            var gc = lc._giftControl = gift.AddComponent<GiftControl>();
            gc._radioSendButton = Ctl<UIRadioBtn>("SendTab", gift, gc, "OpenSendPannel");
            gc._radioAcceptButton = Ctl<UIRadioBtn>("AcceptTab", gift, gc, "OpenAcceptPannel");
            gc._friendList = Add<UIScrollList>("List", gift);
            gc._unreads = Text("Unreads", gift);
            Buttons(gift, gc, "Close");
            gc._sendItem = Row<GiftRubyListItem>("GiftSendRow", "Send:OnSendButtonClicked");
            gc._acceptItem = Row<GiftRubyListItem>("GiftAcceptRow", "Accept:OnAcceptButtonClicked");
        }

        /// <summary>The ranking rows: a friend's (gift button: SendGift), the add-friend row and the
        /// two placeholder rows shown when not signed in.</summary>
        void RankingTemplates()
        {
            var row = Row<RankingListItem>("RankingItem", "Detail:OnDetailButtonClicked");
            row._nickname = Add<DynamicText>("Nick", row.gameObject);
            row._score = Text("Score", row.gameObject);
            row._rank = Text("Rank", row.gameObject);
            row._medal = Sprite("Medal", row.gameObject, Anim("Gold"), Anim("Silver"), Anim("Bronze"));
            row._giftButton = Ctl<UIStateToggleBtn>("Gift", row.gameObject, row, "SendGift");
            lc._rankingItem = row;
            var add = lc._rankingItem_AddFriend = Row<RankingListItem_AddFriend>("AddFriendItem", "Plus:OnPlusButtonClicked");
            add._profile = Sprite("Profile", add.gameObject, Anim("Line"), Anim("Guest"));
            lc._rankingItem_Cony = Row<UIListItemContainer>("ConyItem");
            lc._rankingItem_Moon = Row<UIListItemContainer>("MoonItem");
        }

        /// <summary>The slot machine board: the slot with its first item, the fragments, the lights.</summary>
        void SlotMachine(GameObject board)
        {
            var sm = lc._slotmachine = board.AddComponent<SlotMachine>();
            sm._slot = Obj("Slot", board).transform;
            var item = sm._gatchaItem = Add<GatchaItem>("Item", sm._slot.gameObject);
            item._itemCount = Sprite("Count", item.gameObject, Anim("x1", 1), Anim("x3", 1));
            item._spinItemIcon = Sprite("Icon", item.gameObject, Anim("LastSpurt", 1), Anim("Multiplier", 1), Anim("EasyCombo", 1));
            sm._fragments = new PackedSprite[3];
            for (int i = 0; i < 3; i++) sm._fragments[i] = Sprite("Fragment" + i, board, Anim("Pop", 6, 20));
            sm._topStars = Sprite("TopStars", board, Anim("Twinkle", 4, 10, -1));
            sm._halo = Clip(Obj("Halo", board), 1, WrapMode.Loop).transform;
            sm._lightballs = new[] { Add<SimpleSprite>("Lightball0", board), Add<SimpleSprite>("Lightball1", board) };
            sm._blurMaterial = new Material();
            sm._spinButton = Ctl<UIButton>("Spin", board, sm, "OnSpinButtonClicked");
            sm._footText = Label("FootText", board);
            Buttons(board, sm, "Close", "Info:OnInfoButtonClicked");
        }

        // ---- helpers -----------------------------------------------------------------------------

        /// <summary>Buttons by name: "Name" calls On{Name}ButtonClicked, "Name:Method" calls Method.</summary>
        static void Buttons(GameObject parent, MonoBehaviour target, params string[] specs)
        {
            foreach (var s in specs)
            {
                var p = s.Split(':');
                Ctl<UIButton>(p[0], parent, target, p.Length > 1 ? p[1] : "On" + p[0] + "ButtonClicked");
            }
        }

        /// <summary>A localised label: both languages show the text.</summary>
        static GlobalText Label(string name, GameObject parent, string text = "")
        {
            var t = Add<GlobalText>(name, parent);
            t.text = text;
            t.globalization = new[] { text, text };
            return t;
        }

        /// <summary>A row template (a prefab) with its buttons wired to the row.</summary>
        T Row<T>(string name, params string[] buttons) where T : UIListItemContainer
        {
            var row = Prefab("Player/" + name, name).AddComponent<T>();
            Buttons(row.gameObject, row, buttons);
            templates.Add(row.gameObject);
            return row;
        }

        /// <summary>A mail row: a request row has only the send button, a gift row only the accept one.</summary>
        MsgListItem MailRow(string name, bool request)
        {
            var row = Row<MsgListItem>(name);
            templates.Remove(row.gameObject);
            row._profile = Add<SimpleSprite>("Profile", row.gameObject);
            row._mailDesc = Add<DynamicText>("Text", row.gameObject);
            if (request) row._sendButton = Ctl<UIButton>("Send", row.gameObject, row, "OnSendButtonClicked");
            else row._acceptButton = Ctl<UIButton>("Accept", row.gameObject, row, "OnAcceptButtonClicked");
            Finish(row.gameObject);
            return row;
        }

        ShopListItem ShopRow(string name)
        {
            var row = Row<ShopListItem>(name, "Buy:OnBuyButtonClicked");
            row._icon = Sprite("Icon", row.gameObject, Anim("Small"), Anim("Medium"), Anim("Large"));
            row._quantity = Text("Quantity", row.gameObject);
            row._price = Text("Price", row.gameObject);
            (row._bonus = Add<GlobalText>("Bonus", row.gameObject)).globalization = new string[0];   // the game's text
            return row;
        }

        /// <summary>Sprites get a renderer with its material, as the engine gives them; localised
        /// labels keep their text; language sprites resize.</summary>
        static void Finish(GameObject root)
        {
            foreach (var s in root.GetComponentsInChildren<SpriteRoot>(true))
                if (!s.renderer) s.gameObject.AddComponent<Renderer>().sharedMaterial = new Material();
            foreach (var t in root.GetComponentsInChildren<GlobalText>(true))
                if (t.globalization == null) t.globalization = new[] { t.text, t.text };
            foreach (var g in root.GetComponentsInChildren<GlobalSprite>(true)) g.autoResize = true;
        }

        /// <summary>Fields every popup shares: "_popups" (the popups root), "_inputblocker" (the
        /// lobby's), "_main" (the lobby root, where the result's popups show).</summary>
        void Link(MonoBehaviour c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    var name = f.Name.ToLowerInvariant();
                    if (name == "_popups" && f.FieldType == typeof(Transform)) f.SetValue(c, popups.transform);
                    else if (name == "_inputblocker" && f.FieldType == typeof(UIButton)) f.SetValue(c, blocker);
                    else if (name == "_main" && f.FieldType == typeof(Transform)) f.SetValue(c, lobby.transform);
                }
        }
    }
}
