/*
 * English wording for what the game shows: dialogs, notices, shop questions, item help and the web
 * pages' titles and addresses. Each entry is a plain static string. Some are shown as they stand,
 * some are set beside a nickname or a number, and those holding {0} and {1} are format patterns.
 */
namespace Multilingual
{
	/// <summary>
	/// The English UI text. desc.SetLanguage copies each public static field into the desc property
	/// of the same name, so every field here has one, and no other public static field may be added.
	/// </summary>
	internal static class English
	{
		/// <summary>
		/// Web page addresses come in plain and Alpha pairs, and for help one pair per device
		/// family. They are only data, and nothing here chooses among them.
		/// </summary>
		public static string CommerceUrl = "http://legal.example/commerce/";
		public static string TermsUrl = "http://legal.example/terms/";
		public static string CsCenterUrl = "http://help.example/cs/";
		public static string CsCenterUrlAlpha = "http://alpha-help.example/cs/";
		public static string HelpUrl_Android = "http://help.example/help/android/";
		public static string HelpUrlAlpha_Android = "http://alpha-help.example/help/android/";
		public static string HelpUrl_IOS = "http://help.example/help/ios/";
		public static string HelpUrlAlpha_IOS = "http://alpha-help.example/help/ios/";
		public static string PolicyUrl = "http://legal.example/privacy/";
		public static string NoticeUrlAlpha = "http://alpha-help.example/notice/";
		public static string NoticeUrl = "http://help.example/notice/";
		/// <summary>
		/// ShowRetryConnectQuestion puts this text in a Yes/No dialog whose Yes calls RetryConnect,
		/// so the wording sits above a choice to retry now.
		/// </summary>
		public static string FailedToAccess = "Unable to connect to the server. Please try again later.";
		public static string MaintenanceTitle = "Maintenance";
		/// <summary>
		/// In the patterns below, {0} and {1} take the arguments in order: 3 and 12 make the weekly
		/// reset text read "Weekly reset in 3d 12h". A literal brace in a pattern has to be
		/// doubled, and a pattern asking for more arguments than it gets fails when formatted.
		/// </summary>
		public static string NowInMaintenance = "The server is under maintenance. Please try again later.";
		// {0} days, {1} hours
		public static string WeeklyResetTime_DayHour = "Weekly reset in {0}d {1}h";
		// {0} hours, {1} minutes
		public static string WeeklyResetTime_HourMinute = "Weekly reset in {0}h {1}m";
		/// <summary>
		/// The 999 in WarningExceedHearts, and the 99999 in WarningExceedRuby further down, are
		/// fixed text. Nothing here reads a cap, so the numbers shown change only when these
		/// strings do.
		/// </summary>
		public static string WarningSendHeart = "You have sent as many hearts as you can for now. Please try again later.";
		public static string WarningRequestHeart = "You have asked for as many hearts as you can for now. Please try again later.";
		public static string WarningInviteFriend = "You have sent as many invitations as you can today.";
		public static string WarningExceedHearts = "You can't hold more than 999 hearts.";
		public static string ShareRankingUp = "You moved up in the ranking! Share it with your friends?";
		public static string ShareLevelUp = "Share your new level with your friends?";
		public static string ShareBestScore = "Share your best score with your friends?";
		/// <summary>
		/// The two texts after this one start with a space because a nickname comes right before
		/// them. Without it the name would run into the first word, as in "Kim asked you for a
		/// heart." turning into "Kimasked you for a heart.".
		/// </summary>
		public static string OnRequestHeartClicked = "Ask this friend for a heart?";
		// Follows the friend's nickname.
		public static string RequestHeart = " asked you for a heart.";
		// Follows the friend's nickname.
		public static string GiveHeart = " sent you a heart.";
		public static string SuccessInviteReward = "Your invitation was sent. Here is a reward for inviting a friend!";
		public static string OnHeartButtonClicked = "Send a heart to this friend?";
		public static string OnInviteButtonClicked = "Invite this friend to the game?";
		/// <summary>
		/// Amounts in the rare-item and item texts, such as 2 seconds, 5 seconds, 10 seconds and 3
		/// jewels, are written words, not values read from the game, so they change only here.
		/// </summary>
		public static string RareItemColorSplash = "Color Splash: now and then a jewel gets a splash mark. Match it to clear every jewel of one color.";
		public static string RareItemTimePlus = "Time Plus: now and then a jewel gets a clock mark. Match it to get 2 more seconds.";
		public static string RareItemCombination = "Combination: both Color Splash and Time Plus marks appear in the game.";
		public static string RareItemSpecialBonus = "Special Bonus: get extra points when the game ends.";
		// {0} quantity, {1} price
		public static string RubyPurchasingQuestion = "Buy {0} rubies for {1}?";
		// {0} quantity
		public static string HeartPurchasingQuestion = "Buy hearts ({0})?";
		// Shown with and without a count, so it takes none.
		public static string RubyPurchasingNotice = "Your purchase is complete.";
		// {0} count
		public static string HeartPurchasingNotice = "You bought {0} hearts.";
		/// <summary>
		/// NeedMoreRubies and QuitGame are questions, and they read right only above Yes and No
		/// buttons.
		/// </summary>
		public static string NeedMoreRubies = "You don't have enough rubies. Would you like to buy some?";
		public static string ClientVersionMismatch = "A new version is available. Please update the game.";
		public static string ClientVersionWarning = "A new version is available. Updating is recommended.";
		public static string QuitGame = "Quit the game?";
		public static string ForcedDisconnection = "You have been disconnected from the server.";
		public static string RequestFail = "The request failed. Please try again.";
		public static string HELP = "Help";
		public static string CS = "Customer Support";
		public static string Terms = "Terms of Use";
		public static string Commerce = "Commercial Transactions";
		public static string Notice = "Notices";
		public static string SyncLineFriend = "Your friend list has been updated.";
		public static string Invite_EmptyList = "There are no friends to invite.";
		public static string Share_EmptyList = "There are no friends to share with.";
		public static string Request_EmptyList = "There are no friends to ask for hearts.";
		/// <summary>
		/// When billing does not go through, _Purchase shows PurchaseFailed in an Okay dialog.
		/// PurchaseUndelivered speaks of paid goods the server has not taken yet; XShopDeliver
		/// keeps those to hand over on a later call.
		/// </summary>
		public static string PurchaseFailed = "The purchase failed.";
		public static string PurchaseUndelivered = "Your purchase has not been delivered yet. It will be delivered the next time you connect.";
		public static string AllAccepted = "All messages have been accepted.";
		public static string ItemUnlock = "The item has been unlocked.";
		public static string PlatformNotAvailable = "This feature is not available on this device.";
		public static string WarningExceedRuby = "You can't hold more than 99999 rubies.";
		// Followed by the version number.
		public static string ClientVersion = "Version ";
		public static string Item_NewHyper = "New Hypers: start with 3 special jewels on the board.";
		public static string Item_PlusTime = "Plus Time: play 5 seconds longer.";
		public static string Item_BonusScore = "Bonus Score: get extra points when the game ends.";
		public static string Item_LastSpurt = "Last Spurt: your score is doubled when time runs out.";
		public static string Item_MultipleScore = "Multiple Score: match a marked jewel to double your points for 10 seconds.";
		public static string Item_EasyCombo = "Easy Combo: you get more time to keep a combo going.";
		public static string Item_Default = "Choose the items to use in the next game.";
		public static string MoveToDailyBonus = "You can win this item with the Daily Bonus. Go to the Daily Bonus?";
		// {0} hours, {1} minutes
		public static string NextFreeSpin = "Next free spin in {0}h {1}m";
		public static string SuccessGiveHPRequest = "You sent a heart.";
		public static string SuccessUseHPRequest = "You received a heart. Send one back?";
		public static string ExceedInventory = "You can't hold any more of this reward.";
		// {0} level
		public static string DailyBonusLevelLimit = "The Daily Bonus opens at level {0}.";
		public static string UseDailyBonus = "Try your luck with the Daily Bonus!";
		// {0} nickname, {1} rubies
		public static string MyGiftMgs = "{0} sent you {1} rubies.";
		public static string OnGiftSent = "Your gift has been sent.";
		// {0} rubies
		public static string OnGiftAccepted = "Gift accepted! You now have {0} rubies.";
	}
}
