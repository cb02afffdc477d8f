// Stand-in for the game server (the lobby server that the client reaches through the XLO transport). It is not
// the real server: it keeps one player's state, read from player.json beside this assembly, and computes the
// reply to each request from the request and that state. Times run on `clock` (seconds; the host hands in
// game time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using XDR;
using XLO.Client;

public class GameServer : IServer {
	public class Friend { public long userNo; public string nick, photo; public uint score, bestScore, lastScore; public double giveHPSec; public bool plays; }
	public class Mail { public long mailID, from; public sbyte type; public uint cash; }
	public class Notice { public long seq; public int type; public string title, content, url; }
	public class Reward { public int type; public ushort hp; public uint cash; public List<ushort> inventory; public string message; public bool afterRound; }
	public class Bonus { public byte level; public uint price; public double freeSec, interval; public int maxItems; public bool atLogin; }
	public class PlayReward { public uint playCount; public ushort hp; public uint cash; public string desc; }
	public class CashProduct { public byte shop; public string itemCode, usd; public uint count, bonus, jpy; }
	public class HeartProduct { public long itemCode; public uint count, price; }
	public class GameItem { public long itemCode; public byte type, lvLimit; public uint price, bonusRate; }
	public class SpinItem { public byte index, lvLimit; }

	/// <summary>The data file's contents; the server changes it as requests come in.</summary>
	public class State {
		public List<uint> lobbies;
		public long userNo; public string nick, photo; public int photoRev;
		public int level; public uint exp, expPerLevel, scorePerExp, levelBonusRate, levelUpCash;
		public int hp; public double heartSec, heartInterval;
		public uint cash, playCount, bestScore, score, lastScore;
		public List<ushort> inventory;
		public List<Friend> friends;
		public double giveHPInterval; public int reqHPLimit, inviteLimit; public ushort inviteRewardHP; public bool lastWeek;
		public List<Mail> mail, rubyGifts;
		public List<Notice> notices;
		public Reward eventReward;
		public Bonus dailyBonus;
		public List<PlayReward> playCountRewards;
		public List<CashProduct> cashShop;
		public List<HeartProduct> heartShop;
		public List<GameItem> gameItems;
		public List<SpinItem> spinItems;
		public GameItem rareItem;
	}

	const int MaxFreeHP = 5, MaxHP = 999, MaxCash = 99999;
	static readonly Type errors = typeof(IMessage).Assembly.GetType("LINEPANGPANG_ERROR_CODE");
	/// <summary>A LINEPANGPANG_ERROR_CODE value by name (the enum is internal to the game).</summary>
	static int E(string name) { return (int)Enum.Parse(errors, name); }

	public readonly State state;
	readonly Func<double> clock;
	readonly DateTime epoch;
	readonly Random random;
	double heartAt, freeAt;
	readonly Dictionary<long, double> giveAt = new Dictionary<long, double>();
	readonly HashSet<long> requested = new HashSet<long>(), invited = new HashSet<long>();
	uint seq, itemRate, rareRate;
	bool playing;
	GameItem offered;

	/// <summary>Reads the data file, player.json beside this assembly.</summary>
	public GameServer(Func<double> clock) {
		this.clock = clock;
		state = JsonSerializer.Deserialize<State>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json")),
			new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		var s = state;
		double now = Now;
		epoch = DateTime.Now.AddSeconds(-now);
		heartAt = now + s.heartSec;
		freeAt = now + s.dailyBonus.freeSec;
		foreach (var f in s.friends) giveAt[f.userNo] = now + f.giveHPSec;
		random = new Random((int)s.userNo);
	}

	double Now { get { return clock(); } }
	uint Need { get { return state.expPerLevel * (uint)state.level; } }
	ushort RemainSec { get { return state.hp >= MaxFreeHP ? (ushort)0 : (ushort)Math.Max(0, Math.Ceiling(heartAt - Now)); } }
	uint FreeSec { get { return (uint)Math.Max(0, Math.Ceiling(freeAt - Now)); } }
	uint GiveSec(long userNo) { return (uint)Math.Max(0, Math.Ceiling(giveAt[userNo] - Now)); }
	Friend F(long userNo) { return state.friends.Find(f => f.userNo == userNo); }
	int RankOf(uint score, long except = 0) {
		return 1 + state.friends.Count(f => f.plays && f.userNo != except && f.score > score) + (except != 0 && state.score > score ? 1 : 0);
	}

	/// <summary>Hearts come back one per heartInterval while there are fewer than five.</summary>
	int Refill() {
		int before = state.hp;
		while (state.hp < MaxFreeHP && Now >= heartAt) { state.hp++; heartAt += state.heartInterval; }
		return state.hp - before;
	}

	void AddHearts(int n) {
		if (state.hp >= MaxFreeHP && state.hp + n < MaxFreeHP) heartAt = Now + state.heartInterval;
		state.hp += n;
	}

	/// <summary>A file beside the data file as a file:// URL with the revision query the portrait loader reads; the user's
	/// number makes it that user's own URL (the loader queues downloads by URL).</summary>
	string Photo(string file, long userNo) {
		return string.IsNullOrEmpty(file) ? string.Empty : new Uri(Path.Combine(AppContext.BaseDirectory, file)).AbsoluteUri + "?r=" + state.photoRev + "&size=s&user=" + userNo;
	}

	XXP_LINEPANGPANG_MyInfo MyInfo() {
		var s = state;
		return new XXP_LINEPANGPANG_MyInfo { lv = s.level, expRate = s.exp * 100 / Need, playCount = s.playCount, hp = (ushort)s.hp,
			remainSec = RemainSec, cash = s.cash, newMailCount = s.mail.Count };
	}

	List<XXP_LINEPANGPANG_FriendRankingInfo> Ranking(bool lastWeek) {
		var s = state;
		var rows = new List<XXP_LINEPANGPANG_FriendRankingInfo> { new XXP_LINEPANGPANG_FriendRankingInfo { userNo = s.userNo, nick = s.nick,
			photoURL = Photo(s.photo, s.userNo), rankingScore = lastWeek ? s.lastScore : s.score, bestScore = s.bestScore } };
		rows.AddRange(s.friends.Where(f => f.plays).Select(f => new XXP_LINEPANGPANG_FriendRankingInfo { userNo = f.userNo, nick = f.nick,
			photoURL = Photo(f.photo, f.userNo), rankingScore = lastWeek ? f.lastScore : f.score, bestScore = f.bestScore, remainGiveHPSec = GiveSec(f.userNo) }));
		rows = rows.OrderByDescending(r => r.rankingScore).ToList();
		foreach (var r in rows) r.rank = 1 + rows.Count(o => o.rankingScore > r.rankingScore);
		return rows;
	}

	/// <summary>Seconds to the weekly ranking reset, Monday 00:00 on this machine's calendar.</summary>
	int ResetSec() {
		var now = epoch.AddSeconds(Now);
		var next = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7);
		if (next <= now) next = next.AddDays(7);
		return (int)(next - now).TotalSeconds;
	}

	List<XXP_LINEPANGPANG_SimpleFriendInfo> Friends(Func<Friend, bool> which) {
		return state.friends.Where(which).Select(f => new XXP_LINEPANGPANG_SimpleFriendInfo { userNo = f.userNo, nick = f.nick, photoURL = Photo(f.photo, f.userNo) }).ToList();
	}

	int GiveHeart(long userNo) {
		var f = F(userNo);
		if (f == null || !f.plays) return E("ERR_CANNOT_GIVEHP");
		if (GiveSec(userNo) > 0) return E("ERR_EXCEED_GIVEHP_COUNT");
		giveAt[userNo] = Now + state.giveHPInterval;
		return 0;
	}

	/// <summary>Creates the server and has the transport reach it at the settings' lobby server address.</summary>
	public static GameServer Start(Func<double> clock) {
		var server = new GameServer(clock);
		XLO.Client.XLO.Listen(Platform.Settings.server, server);
		return server;
	}

	// The transport's side: bytes in, bytes out, one message each.
	static IMessage Load(byte[] b) { return Registry.Load(new BinaryReader(new MemoryStream(b))); }
	static byte[][] Save(IEnumerable<IMessage> messages) { return messages == null ? null : messages.Select(Registry.Save).ToArray(); }

	LobbyUser Me(params IMessage[] extras) {
		return new LobbyUser { userNo = (ulong)state.userNo, id = state.userNo.ToString(), nick = state.nick, extras = Save(extras) };
	}

	/// <summary>Any ticket the store login handed out is this player's.</summary>
	public LobbyUser Login(string ticket) { return string.IsNullOrEmpty(ticket) ? null : Me(); }

	public uint[] ListLobbies(ulong userNo, uint lobbyType) { return state.lobbies.ToArray(); }

	public byte[][] JoinLobby(ulong userNo, uint lobbyId, byte[][] extras, out LobbyUser member) {
		member = Me(new _LBBY_MemberInfo { strToday = string.Empty, strLevel = state.level.ToString(), nLevel = state.level, llRating = state.bestScore });
		return Save(Join(lobbyId, extras.Select(Load).ToArray()));
	}

	public byte[][] Relay(ulong userNo, uint lobbyId, byte[] message) { return Save(Handle(Load(message))); }

	/// <summary>A paid ruby product delivered: the rubies go to the player, or nowhere here when they are a gift to a friend.</summary>
	public byte[][] Deliver(ulong userNo, string itemCode, ulong recipient) {
		var p = state.cashShop.Find(c => c.itemCode == itemCode);
		if (p == null || recipient != 0) return new byte[0][];
		state.cash = Math.Min(MaxCash, state.cash + p.count + p.bonus);
		return Save(One(new XXP_LINEPANGPANG_BuyCashItemInShopToC { cash = state.cash, buyCount = p.count + p.bonus }));
	}

	public LobbyUser[] FriendList(ulong userNo, int offset, int count) {
		return state.friends.Skip(offset).Take(count).Select(f => new LobbyUser { userNo = (ulong)f.userNo, id = f.userNo.ToString(), nick = f.nick,
			extras = Save(new IMessage[] { new _COMM_FriendInfo { strNickName = f.nick, bOnline = f.plays, strTodayWord = string.Empty } }) }).ToArray();
	}

	/// <summary>The extras of a lobby join, read by LobbyControl.OnJoinLobby, ItemShop and ShopControl; null for an unknown lobby.</summary>
	public IMessage[] Join(uint lobbyId, params IMessage[] extras) {
		var s = state;
		if (!s.lobbies.Contains(lobbyId)) return null;
		Refill();
		var shop = extras.OfType<XXP_LINEPANGPANG_CashShopIDToS>().Select(m => m.cashShopID).FirstOrDefault();
		var r = new List<IMessage>();
		if (s.eventReward != null && !s.eventReward.afterRound) r.Add(EventReward());
		r.Add(new XXP_LINEPANGPANG_V2_MainUIToC { myInfo = MyInfo() });
		r.Add(new XXP_LINEPANGPANG_CashShopToC { saleCashItemList = s.cashShop.Where(p => p.shop == shop).Select(p => new XXP_LINEPANGPANG_CashItemInfo {
			itemCode = p.itemCode, count = p.count, bonusCount = p.bonus, priceJPY = p.jpy, priceUSD = p.usd }).ToList() });
		r.Add(new XXP_LINEPANGPANG_HPShopToC { saleHPItemList = s.heartShop.Select(p => new XXP_LINEPANGPANG_HPItemInfo {
			itemCode = p.itemCode, count = p.count, price_cash = p.price }).ToList() });
		r.Add(new XXP_LINEPANGPANG_GameItemShopToC { saleGameItemList = s.gameItems.Select(i => new XXP_LINEPANGPANG_GameItemInfo {
			itemCode = i.itemCode, itemType = i.type, lvLimit = i.lvLimit, price = i.price }).ToList() });
		r.Add(new XXP_LINEPANGPANG_V2_InventoryItemInfoToC { inventoryItemInfoList = s.spinItems.Select(i => new XXP_LINEPANGPANG_V2_InventoryItemInfo {
			inventoryIndex = i.index, lvLimit = i.lvLimit }).ToList() });
		if (s.notices.Count > 0) r.Add(new XXP_LINEPANGPANG_V3_NoticeListToC { noticeList = new LinkedList<XXP_LINEPANGPANG_V3_NoticeInfo>(s.notices.Select(
			(n, i) => new XXP_LINEPANGPANG_V3_NoticeInfo { llNoticeSeq = n.seq, nOrders = i, nNoticeType = n.type, strTitle = n.title, strContent = n.content, strUrl = n.url ?? "" })) });
		if (s.dailyBonus.atLogin && s.level >= s.dailyBonus.level && FreeSec == 0) r.Add(new XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC { remainFreeSec = 0 });
		return r.ToArray();
	}

	/// <summary>Grants the data file's event reward once and tells the client the new totals.</summary>
	IMessage EventReward() {
		var s = state;
		var e = s.eventReward;
		s.eventReward = null;
		AddHearts(e.hp);
		s.cash = Math.Min(MaxCash, s.cash + e.cash);
		for (int i = 0; e.inventory != null && i < e.inventory.Count && i < s.inventory.Count; i++) s.inventory[i] += e.inventory[i];
		return new XXP_LINEPANGPANG_V2_EventRewardNotiToC { type = e.type, hp = (ushort)s.hp, cash = s.cash, inventory = new List<ushort>(s.inventory), message = e.message };
	}

	/// <summary>The replies to one relayed request (none for a request the game expects no answer to).</summary>
	public IMessage[] Handle(IMessage request) {
		var s = state;
		int refilled = Refill();
		switch (request) {
		case XXP_LINEPANGPANG_FriendRankingToS _: {
			var r = new List<IMessage> { new XXP_LINEPANGPANG_FriendRankingToC { friendRankingList = Ranking(false), remainInitSec = ResetSec() },
				new XXP_LINEPANGPANG_V2_CashMailCountToC { mailCount = s.rubyGifts.Count } };
			if (s.lastWeek) { s.lastWeek = false; r.Add(new XXP_LINEPANGPANG_FriendPastRankingToC { friendRankingList = Ranking(true) }); }
			return r.ToArray();
		}
		case XXP_TELRERO_AddHPToS _:
			return One(new XXP_LINEPANGPANG_AddHPToC { errCode = refilled > 0 ? 0 : s.hp >= MaxFreeHP ? E("ERR_HP_IS_FULL") : E("ERR_NOT_HP_ADDTIME"),
				hp = (ushort)s.hp, remainHPSec = RemainSec });
		case XXP_LINEPANGPANG_V2_MainPlayStartToS _:
			return One(new XXP_LINEPANGPANG_V2_MainPlayStartToC { enableGameItem = s.gameItems.Any(i => i.lvLimit <= s.level) || s.spinItems.Any(i => i.lvLimit <= s.level),
				inventory = new List<ushort>(s.inventory) });
		case XXP_LINEPANGPANG_V3_SinglePlayStartToS m: return RoundStart(m);
		case XXP_LINEPANGPANG_BuyRareItemToS m: {
			if (offered != null && m.itemCode == offered.itemCode && offered.price <= s.cash) { s.cash -= offered.price; rareRate = offered.bonusRate; offered = null; }
			return One(new XXP_LINEPANGPANG_BuyRareItemToC { cash = s.cash });
		}
		case XXP_TELRERO_V3_SinglePlayResultToS m: return RoundResult(m);
		case XXP_LINEPANGPANG_FriendListToS m:
			return One(new XXP_LINEPANGPANG_FriendListToC { friendList = Friends(
				m.reqType == 1 ? f => f.plays : m.reqType == 3 ? f => f.plays && !requested.Contains(f.userNo) : m.reqType == 4 ? f => !f.plays && !invited.Contains(f.userNo) : f => false) });
		case XXP_LINEPANGPANG_ReqHPFriendToS m: {
			var f = F(m.friendUserNo);
			int e = f == null || !f.plays || requested.Contains(f.userNo) ? E("ERR_CANNOT_REQHP") : requested.Count >= s.reqHPLimit ? E("ERR_EXCEED_REQHP_COUNT") : 0;
			if (e == 0) requested.Add(f.userNo);
			return One(new XXP_LINEPANGPANG_ReqHPFriendToC { errCode = e, friendIndex = m.friendIndex });
		}
		case PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_GiveHPFirendToS m:
			return One(new XXP_LINEPANGPANG_GiveHPFirendToC { errCode = GiveHeart(m.friendUserNo), friendIndex = m.friendIndex });
		case XXP_LINEPANGPANG_V2_GiveHPFriendInMailBoxToS m:
			return One(new XXP_LINEPANGPANG_V2_GiveHPFriendInMailBoxToC { errCode = GiveHeart(m.friendUserNo), friendUserNo = m.friendUserNo });
		case XXP_LINEPANGPANG_InviteFriendToS m: {
			var f = F(m.friendUserNo);
			int e = f == null || f.plays || invited.Contains(f.userNo) ? E("ERR_INVITE_INVITE") : invited.Count >= s.inviteLimit ? E("ERR_EXCEED_INVITE_COUNT") : 0;
			if (e == 0) { invited.Add(f.userNo); AddHearts(Math.Min(s.inviteRewardHP, MaxHP - s.hp)); }
			return One(new XXP_LINEPANGPANG_InviteFriendToC { errCode = e, hp = (ushort)s.hp, friendIndex = m.friendIndex });
		}
		case XXP_LINEPANGPANG_ShareLevelUpToS m:
			return One(new XXP_LINEPANGPANG_ShareLevelUpToC { errCode = F(m.friendUserNo)?.plays == true ? 0 : E("ERR_CANNOT_FIND_USER"), friendIndex = m.friendIndex });
		case XXP_LINEPANGPANG_ShareNewRecordToS m:
			return One(new XXP_LINEPANGPANG_ShareNewRecordToC { errCode = F(m.friendUserNo)?.plays == true ? 0 : E("ERR_CANNOT_FIND_USER"), friendIndex = m.friendIndex });
		case XXP_LINEPANGPANG_LinkUpLineToS _:
			return One(new XXP_LINEPANGPANG_LinkUpLineToC());
		case XXP_LINEPANGPANG_V2_MailListToS _:
			return One(new XXP_LINEPANGPANG_V2_MailListToC { mailList = s.mail.Select(m => new PangYa_LINEPANGPANG_V2.PangYa_LINEPANGPANG_V2_MailInfo {
				mailID = m.mailID, mailType = m.type, friendUserNo = m.from, friendNick = F(m.from)?.nick ?? "", photoURL = Photo(F(m.from)?.photo, m.from) }).ToList() });
		case PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_UseHPInMailBoxToS_2 m: {
			var mail = s.mail.Find(x => x.mailID == m.mailID);
			int e = mail == null ? E("ERR_INVALID_MAIL_ID") : mail.type == 1 ? E("ERR_INVALID_MAIL_TYPE") : s.hp >= MaxHP ? E("ERR_EXCEED_MAX_HPCOUNT") : 0;
			if (e == 0) { s.mail.Remove(mail); AddHearts(1); }
			return One(new XXP_LINEPANGPANG_UseHPInMailBoxToC_2 { errCode = e, mailIndex = m.mailIndex, newMailCount = (uint)s.mail.Count, hp = (ushort)s.hp });
		}
		case PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_GiveHPInMailBoxToS_2 m: {
			var mail = s.mail.Find(x => x.mailID == m.mailID);
			int e = mail == null ? E("ERR_INVALID_MAIL_ID") : mail.type != 1 ? E("ERR_INVALID_MAIL_TYPE") : 0;
			if (e == 0) s.mail.Remove(mail);
			return One(new XXP_LINEPANGPANG_GiveHPInMailBoxToC_2 { errCode = e, mailIndex = m.mailIndex, newMailCount = (uint)s.mail.Count, hp = (ushort)s.hp });
		}
		case PangYa_LINEPANGPANG_V3.PangYa_LINEPANGPANG_AcceptAllMailToS _: {
			// All or nothing, as the client clears every row: heart requests are answered and hearts taken, unless they pass the cap.
			int n = s.mail.Count(x => x.type != 1);
			int e = n > 0 && s.hp + n > MaxHP ? E("ERR_EXCEED_MAX_HPCOUNT") : 0;
			if (e == 0) { s.mail.Clear(); AddHearts(n); }
			return One(new XXP_LINEPANGPANG_AcceptAllMailToC { errCode = e, hp = (ushort)s.hp });
		}
		case XXP_LINEPANGPANG_V2_CashMailListToS _:
			return One(new XXP_LINEPANGPANG_V2_CashMailListToC { mailList = s.rubyGifts.Select(g => new XXP_LINEPANGPANG_V2_CashMailInfo {
				mailID = g.mailID, friendUserNo = g.from, friendNick = F(g.from)?.nick ?? "", photoURL = Photo(F(g.from)?.photo, g.from), cash = g.cash }).ToList() });
		case XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS m: {
			var gift = s.rubyGifts.Find(g => g.mailID == m.mailID);
			// The reply carries no error: a gift is always taken, the rubies capped.
			if (gift != null) { s.rubyGifts.Remove(gift); s.cash = Math.Min(MaxCash, s.cash + gift.cash); }
			return One(new XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC { mailIndex = m.mailIndex, newMailCount = (uint)s.rubyGifts.Count, cash = s.cash });
		}
		case XXP_LINEPANGPANG_BuyHPItemInShopToS m: {
			var p = s.heartShop.Find(h => h.itemCode == m.itemCode);
			int e = p == null ? E("ERR_INVALID_HPITEMCODE") : p.price > s.cash ? E("ERR_NOT_ENOUGH_CASH") : s.hp + p.count > MaxHP ? E("ERR_EXCEED_MAX_HPCOUNT") : 0;
			if (e == 0) { s.cash -= p.price; AddHearts((int)p.count); }
			return One(new XXP_LINEPANGPANG_BuyHPItemInShopToC { errCode = e, hp = (ushort)s.hp, cash = s.cash, buyCount = p == null ? 0 : p.count });
		}
		case XXP_LINEPANGPANG_V3_DailyBonusInfoToS _:
			return One(new XXP_LINEPANGPANG_V3_DailyBonusInfoToC { errCode = s.level < s.dailyBonus.level ? E("ERR_DAILYBONUS_NOT_ENOUGH_LEVEL") : 0,
				remainFreeSec = FreeSec, price = s.dailyBonus.price, limitLV = s.dailyBonus.level });
		case XXP_LINEPANGPANG_V3_DailyBonusSpinToS _: return Spin();
		}
		return new IMessage[0];
	}

	static IMessage[] One(IMessage reply) { return new IMessage[] { reply }; }

	/// <summary>A round start takes a heart, the bought items' prices and the spin items used, and opens a new game sequence.</summary>
	IMessage[] RoundStart(XXP_LINEPANGPANG_V3_SinglePlayStartToS m) {
		var s = state;
		var items = m.buyGameItemCodeList.Select(c => s.gameItems.Find(i => i.itemCode == c)).ToList();
		var spins = m.useInventoryItemList;
		uint price = (uint)items.Where(i => i != null).Sum(i => i.price);
		int e = s.hp <= 0 ? E("ERR_FAILED")
			: items.Contains(null) ? E("ERR_INVALID_GAMEITEMCODE")
			: items.Any(i => i.lvLimit > s.level) || spins.Any(x => s.spinItems.Any(i => i.index == x && i.lvLimit > s.level)) ? E("ERR_NOT_ENOUGH_ITEM_LEVEL")
			: price > s.cash ? E("ERR_NOT_ENOUGH_CASH")
			: spins.Any(x => x >= s.inventory.Count || s.inventory[x] < spins.Count(y => y == x)) ? E("ERR_NOT_ENOUGH_INVENITEM") : 0;
		var reply = new XXP_LINEPANGPANG_V3_SinglePlayStartToC { errCode = e, isEnoughHP = s.hp > 0 };
		if (e == 0) {
			AddHearts(-1);
			s.cash -= price;
			foreach (var x in spins) s.inventory[x]--;
			reply.gameSeq = seq = seq + 1;
			playing = true;
			itemRate = (uint)items.Sum(i => i.bonusRate);
			rareRate = 0;
			offered = s.rareItem;
			if (offered != null) {
				reply.enableRareItem = true;
				reply.rareItemInfo = new XXP_LINEPANGPANG_RareItemInfo { itemCode = offered.itemCode, itemType = offered.type, price = offered.price };
			}
		}
		reply.hp = (ushort)s.hp;
		reply.remainSec = RemainSec;
		reply.cash = s.cash;
		return One(reply);
	}

	/// <summary>
	/// A round result: the play count rises, the bonuses and experience are added, the score is compared with the
	/// best and with the friends' scores, and the level-up, new-record, ranking-up, unlock and play-count replies
	/// follow the result where they apply.
	/// </summary>
	IMessage[] RoundResult(XXP_TELRERO_V3_SinglePlayResultToS m) {
		var s = state;
		if (!playing || m.gameSeq != seq) {
			return One(new XXP_LINEPANGPANG_V3_SinglePlayResultToC { errCode = E("ERR_UPDATE_SCORE_FAILED"), bestScore = s.bestScore, doRestart = s.hp > 0, myInfo = MyInfo() });
		}
		playing = false;
		s.playCount++;
		uint rate = (uint)s.level * s.levelBonusRate;
		var res = new XXP_LINEPANGPANG_V3_SinglePlayResultToC { score = m.score, bonusScore = m.score * rate / 100, bonusScoreRate = (byte)Math.Min(rate, 255),
			itemBonusScore = m.score * itemRate / 100, itemBonusScoreRate = itemRate, rareItemBonusScore = m.score * rareRate / 100, rareItemBonusScoreRate = rareRate };
		uint total = res.score + res.bonusScore + res.itemBonusScore + res.rareItemBonusScore;
		res.rewardExp = Math.Max(1, total / s.scorePerExp);

		int oldLevel = s.level;
		s.exp += res.rewardExp;
		while (s.exp >= Need) { s.exp -= Need; s.level++; }
		uint levelCash = (uint)(s.level - oldLevel) * s.levelUpCash;
		s.cash = Math.Min(MaxCash, s.cash + levelCash);

		bool record = total > s.bestScore;
		if (record) s.bestScore = total;
		uint oldScore = s.score;
		int oldRank = RankOf(oldScore);
		if (total > s.score) s.score = total;
		int rank = RankOf(s.score);

		var reward = s.playCountRewards.Find(p => p.playCount == s.playCount);
		if (reward != null) { AddHearts(Math.Min(reward.hp, MaxHP - s.hp)); s.cash = Math.Min(MaxCash, s.cash + reward.cash); }

		res.bestScore = s.bestScore;
		res.doRestart = s.hp > 0;
		res.myInfo = MyInfo();
		var r = new List<IMessage> { res };
		if (s.level > oldLevel) {
			r.Add(new XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC { lv = (uint)s.level, lvUpBonusRate = (uint)s.level * s.levelBonusRate, lvUpRewardCash = levelCash,
				unlockDailyBonus = oldLevel < s.dailyBonus.level && s.level >= s.dailyBonus.level });
		}
		if (record) r.Add(new XXP_LINEPANGPANG_SinglePlayNewRecordResultToC { bestScore = s.bestScore });
		if (rank < oldRank) {
			var other = s.friends.Where(f => f.plays && f.score > oldScore && f.score <= s.score).OrderByDescending(f => f.score).First();
			r.Add(new XXP_LINEPANGPANG_SinglePlayRankingResultToC { rank = (uint)rank, score = s.score, nick = s.nick, photoURL = Photo(s.photo, s.userNo),
				otherUserNo = other.userNo, otherUserNick = other.nick, otherUserPhotoURL = Photo(other.photo, other.userNo), otherUserRank = (uint)RankOf(other.score, other.userNo),
				otherUserScore = other.score });
		}
		if (s.gameItems.Any(i => i.lvLimit > oldLevel && i.lvLimit <= s.level) || s.spinItems.Any(i => i.lvLimit > oldLevel && i.lvLimit <= s.level)) {
			r.Add(new XXP_LINEPANGPANG_SinglePlayItemUnLockResultToC());
		}
		if (reward != null) r.Add(new XXP_LINEPANGPANG_PlayCountEventToC { hp = (ushort)s.hp, remainHPSec = RemainSec, cash = s.cash, desc = reward.desc });
		if (s.eventReward != null && s.eventReward.afterRound) r.Add(EventReward());
		return r.ToArray();
	}

	/// <summary>
	/// A daily spin: free once per interval, else it costs the price; it picks a slot result (DailyBonusResultType_V3:
	/// 0 nothing, 11..16 three or one of each spin item) and grants it.
	/// </summary>
	IMessage[] Spin() {
		var s = state;
		var b = s.dailyBonus;
		bool free = FreeSec == 0;
		int e = s.level < b.level ? E("ERR_DAILYBONUS_NOT_ENOUGH_LEVEL")
			: !free && s.cash < b.price ? E("ERR_NOT_ENOUGH_CASH")
			: s.inventory.Take(3).Any(c => c + 3 > b.maxItems) ? E("ERR_DAILYBONUS_EXCEED_ITEM") : 0;
		byte result = 0;
		if (e == 0) {
			if (free) freeAt = Now + b.interval; else s.cash -= b.price;
			int pick = random.Next(7);
			if (pick > 0) {
				result = (byte)(10 + pick);
				s.inventory[(pick - 1) / 2] += (ushort)(pick % 2 == 1 ? 3 : 1);
			}
		}
		return One(new XXP_LINEPANGPANG_V3_DailyBonusSpinToC { errCode = e, result = result, cash = s.cash, hp = (ushort)s.hp,
			inventory = new List<ushort>(s.inventory), limitLv = b.level });
	}
}
