/*
 * Drives the lobby screen of a Unity scene. Start subscribes to caramel login, lobby-list, join
 * and relay events, so login leads to a lobby join, and each relayed server message then goes
 * through OnRelayLobby to a handler that updates hearts, rubies, rankings, mail or popups. Screens
 * change through SetState, which brings the chosen state object into view, parks the rest off to
 * the right, and sends whatever request that screen needs. Starting a game runs as a queue of
 * IReaction steps in startupSequence: the play button reacts the head step, server replies clear
 * and refill the queue, and each finished step removes itself.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Fiber;
using UnityEngine;
using XDR;

public class LobbyControl : CaramelBehaviour, Scene {
	/// <summary>
	/// Reverses float ordering, so larger values sort first: Compare(1, 2) returns +1, which places
	/// 2 ahead of 1.
	/// </summary>
	private class DescendOrder : IComparer<float> {
		public int Compare(float x, float y) {
			if (x < y) return (+1);
			if (x == y) return (0);
			return (-1);
		}
	}
	
	/// <summary>
	/// Queued first by OnSingleGameStart when the start reply enables a rare item. Its React shows
	/// the rare-item popup and then removes itself, which leaves StartImmediately at index 0 for
	/// OnRareItemBought to react later.
	/// </summary>
	private class RareItemFindout : IReaction {
		private XXP_LINEPANGPANG_V3_SinglePlayStartToC _info;
		
		public RareItemFindout(XXP_LINEPANGPANG_V3_SinglePlayStartToC info) {
			_info = info;
		}
		
		public void React(LobbyControl control) {
			control.OnRareItem(_info);
			control.startupSequence.Remove(this);
		}
	}
	
	/// <summary>
	/// Holds the same start reply as RareItemFindout, so the game can launch later from that data
	/// without another request.
	/// </summary>
	private class StartImmediately : IReaction {
		private XXP_LINEPANGPANG_V3_SinglePlayStartToC _info;
		
		public StartImmediately(XXP_LINEPANGPANG_V3_SinglePlayStartToC info) {
			_info = info;
		}
		
		public void React(LobbyControl control) {
			control.StartGameImmediately(_info);
			control.startupSequence.Remove(this);
		}
	}
	
	//####
	
	private class NormalItemSelection : IReaction {
		/// <summary>
		/// Queued by OnMainPlayStart_V2 ahead of StartupRequest when items are enabled. Reacting it
		/// opens the item panel and drops it from the queue, so the next play press reaches
		/// StartupRequest.
		/// </summary>
		public NormalItemSelection() {}
		
		public void React(LobbyControl control) {
			control.ShowItemPannel();
			control.startupSequence.Remove(this);
		}
	}
	
	//####
	
	public class InitialStatus : IReaction {
		public InitialStatus() {
			Logger.LogWarning("initalstatus.ctor");         
		}
		
		/// <summary>
		/// Sends MainPlayStartToS, then queues WaitForMainPlay before removing itself. When this
		/// step was the only entry, WaitForMainPlay ends up at index 0, which is the only case
		/// OnMainPlayStart_V2 accepts. itemEnabled stays false until that reply sets it again.
		/// </summary>
		public void React(LobbyControl control) {
			Logger.LogWarning("send MainPlayStartToS");
			
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_V2_MainPlayStartToS), 
							"userNo", (Int64)caramel.user._number
				)
			);
			
			control.startupSequence.Add(new WaitForMainPlay()); 
			control.startupSequence.Remove(this);
			
			controller.itemEnabled = false;
		}
	}
	
	/// <summary>
	/// Base step for waiting on a server reply, timed from its construction via Time.time. React
	/// does nothing for the first 3 seconds. After that it removes itself, and only if the queue is
	/// then empty does it queue and run a fresh InitialStatus. Example: created at 10.0, a press at
	/// 12.5 is ignored, while a press at 13.2 (3.2 &gt; 3) restarts the sequence with a new
	/// MainPlayStartToS.
	/// </summary>
	private class WaitForResponse : IReaction {
		private float birth;
		
		public WaitForResponse() {
			birth = Time.time;
		}
		
		public void React(LobbyControl control) {
			if (Time.time - birth > 3) {	// over 3 sec
				control.startupSequence.Remove(this);
				if (control.startupSequence.Count == 0) {
					var reaction = new InitialStatus();
					control.startupSequence.Add(reaction);
					reaction.React(control);
				}
			}
		}
	}
	
	/// <summary>
	/// Marker type: OnMainPlayStart_V2 accepts a reply only while the head of the queue is this
	/// type.
	/// </summary>
	private class WaitForMainPlay : WaitForResponse {
		public WaitForMainPlay() {}
	}
	
	/// <summary>
	/// Queued by StartupRequest after the start request. It has no behaviour beyond the timeout
	/// fallback of WaitForResponse.
	/// </summary>
	private class WaitForSinglePlay : WaitForResponse {
		public WaitForSinglePlay() {}
	}
	
	//####
	
	public class StartupRequest : IReaction {
		public StartupRequest() {}
		
		/// <summary>
		/// With zero hearts, the step stays queued and shows the refill popup. If this object is
		/// inactive, it first requests rankings and switches back to the lobby. When items are
		/// enabled and ItemShop reports too few rubies, it also stays queued. In both cases a later
		/// play press re-runs the same checks.
		/// </summary>
		public void React(LobbyControl control) {
			if (control._hearts.count <= 0) {
				if (!control.gameObject.active) {
					LobbyRelay(
						MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS), 
									"userNo", (Int64)caramel.user._number, 
									"rankingOffset", 0u
						)
					);
					SwitchToLobby(); // store message, if caramel is not active.
				}
				control.ShowHeartRefillPopup();
				return;
			}
			
			// Rubies are checked only when items are enabled, since only then can the request
			// carry bought items.
			if (controller.itemEnabled && !control.itemPurchasing.HasEnoughRubies()) {
				return;
			}
			
			SendMessage(control);
			// SendMessage has already appended WaitForSinglePlay, so removing this step leaves the
			// wait step at the head.
			control.startupSequence.Remove(this);
		}
		
		/// <summary>
		/// Scans Scoreboard.instance.pendingPackets and returns true at the first
		/// SinglePlayStartToS it finds.
		/// </summary>
		private bool alreadyHasPendingPacket {
			get {
				foreach (IMessage msg in Scoreboard.instance.pendingPackets) {
					if (msg is XXP_LINEPANGPANG_V3_SinglePlayStartToS) {
						Logger.LogWarning("already wait for startup response"); 
						return true;
					}
				}
				return false;
			}
		}
		
		private void SendMessage(LobbyControl control) {
			Logger.LogWarning("send SinglePlayerStartToS");
			
			// A second start request is not sent while one is already in that list.
			// WaitForSinglePlay is queued either way.
			if (!alreadyHasPendingPacket) {
				// The purchased item codes and the spin inventory from ItemShop travel as the two
				// item lists of the request.
				var boughtItems  = control.itemPurchasing.purchasedItems;
				var spinnedItems = control.itemPurchasing.spinItems;
				
				LobbyRelay(
					MakeMessage(typeof(XXP_LINEPANGPANG_V3_SinglePlayStartToS), 
								"userNo", (Int64)caramel.user._number,
								"buyGameItemCodeList", boughtItems,
								"useInventoryItemList", spinnedItems
					)
				);
			}
			
			control.startupSequence.Add(new WaitForSinglePlay()); 
		}
	}
	
	//####
	
	public interface IReaction {
		/// <summary>
		/// Contract for startup steps: a step that completes removes itself from
		/// control.startupSequence. A step that returns early stays at the head and is reacted
		/// again on the next call.
		/// </summary>
		void React(LobbyControl control);
	}
	
	/////////////////////////////////
	public LobbyState state { get; set; }
	/// <summary>
	/// Game sequence number taken from the last successful SinglePlayStartToC.
	/// </summary>
	public uint       sequence { get; private set; }
	/// <summary>
	/// Captured from _mainCamera in Start and reused by OnActivated when the camera is registered
	/// again with UIManager.
	/// </summary>
	public int 		  cullingMask { get; private set; }
	/////////////////////////////////
	
	/////////////////////////////////
	public ShopControl				_shop;
	public FriendList				_friendList;
	public Transform				_mainBoard;
	/// <summary>
	/// Indexed by (int)LobbyState throughout (SetState, ShowHeartRefillPopup, the shop buttons), so
	/// the list order must match the enum order.
	/// </summary>
	public List<GameObject>			_states;
	/// <summary>
	/// Indexed by (int)LoginState in SetLoginState. Only the entry matching the current login state
	/// is active.
	/// </summary>
	public List<GameObject>			_login;
	public SimpleSprite				_splash;
	public UIButton					_loginButton;
	public Hearts					_hearts;
	public Transform				_heartRadiation;
	public UIScrollList				_rankingList;
	public GameObject				_loading;
	public RankingListItem			_rankingItem;
	public RankingListItem_AddFriend _rankingItem_AddFriend;
	public UIListItemContainer		_rankingItem_Cony;
	public UIListItemContainer		_rankingItem_Moon;
	public FriendListItem			_friendItem;
	public Settings					_settings;
	public InvitationGuide			_invitationGuide;
	public HeartRefill				_heartRefill;
	public UIButton					_inputblocker;
	public SpriteText				_resetGuide;
	public RewardPopup				_rewardPopup;
	public EventPopup				_eventPopup;
	public Camera 					_mainCamera;
	public PackedSprite				_background;
	public NoticePopup				_noticePopup;
	public GiftControl				_giftControl;
	public SlotMachine				_slotmachine;
	public RareItemPopup			_rareItemPopup;
	public SpriteText				_level;
	public SpriteText				_experience;
	public UIProgressBar			_experienceProgress;
	public SpriteText				_rubyCount;
	/// <summary>
	/// Ruby balance kept as Calvirix.SecInt next to the _rubyCount label. Handlers that get a cash
	/// value write it here through an Int32 cast, and rubies reads it back.
	/// </summary>
	private Calvirix.SecInt				_rubies;
	public Messages					_messages;
	public Result					_result;
	/// <summary>
	/// Parking parent for hidden panels. Hide, HideItemPannel and ShowItemPannel move objects here,
	/// and RefreshFriendRanking compares _noticePopup's parent against it.
	/// </summary>
	public Transform				_popups;
	
	/// <summary>
	/// Backing list for startupSequence, the queue of startup steps. The head (index 0) is the step
	/// the next React call runs.
	/// </summary>
	public List<IReaction> 			_startupSequence = new List<IReaction>();
	/// <summary>
	/// Set from unlockDailyBonus by OnLevelup, and reset to false by RefreshFriendRanking after
	/// showing the daily-bonus dialog once.
	/// </summary>
	[SerializeField] private bool	_bShowUseDialyBonusPopup;
	[SerializeField] private bool   _forTesting;
	
	/// <summary>
	/// Assigned in Awake, so it points at the last LobbyControl to wake.
	/// </summary>
	public static LobbyControl 		instance { get; private set; }
	
	/////////////////////////////////
	[System.NonSerialized]
	public UInt32 lobbytype = (uint)FriendListType.RankingList; // default 10
	
	/// <summary>
	/// Looked up lazily as the "ItemShop" child of _popups and cached in _itemPurchasing. Unity's
	/// bool conversion treats a destroyed component as false, which triggers a new lookup.
	/// </summary>
	public ItemShop itemPurchasing {
		get {
			if (!_itemPurchasing) {
				_itemPurchasing = _popups.Find("ItemShop").GetComponent<ItemShop>();
			}
			return _itemPurchasing;
		}
	}
	
	/// <summary>
	/// Set in Awake so other components can reach LobbyControl.instance from their own Start.
	/// </summary>
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// The camera mask is read before anything changes the camera. The four caramel handlers and
	/// the "Loading.Social" flavor handler added here are removed again in OnDestroy, so every new
	/// subscription needs a matching removal there.
	/// </summary>
	void Start() {
		cullingMask = _mainCamera.cullingMask;
		Stage.AdjustViewPortSize(_mainCamera);
		
		AddHandler		(ref caramel.OnLogin, 		OnLogin);
		AddHandler		(ref caramel.OnUpdateLobbies, OnUpdateLobbies);
		AddHandler		(ref caramel.OnJoinLobby, 	OnJoinLobby);
		AddHandler		(ref caramel.OnRelayLobby, 	OnRelayLobby);
		FlavorHandler			(ref Caramel.instance.OnFlavor, OnLoadingSocial, "Loading.Social");
		
		// A missing walkingBrown is only logged here. Later code in this class still uses it
		// without a check.
		if (!walkingBrown) {
			Logger.LogError("unable to find 'loading'");
		}
		
		if (walkingBrown) {
			walkingBrown.position = new Vector3(320, -700, 90);
		}
		
		// A name starting with "/" makes GameObject.Find look only at root objects, so this must
		// be the top-level "popups" object.
		var popups = GameObject.Find("/popups");			// diactivate all popups, hide in system popup
		foreach (Transform popup in popups.transform) {		// to reduce the draw calls of camera
			popup.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Mirrors the subscriptions made in Start, one removal each.
	/// </summary>
	void OnDestroy() {
		RemoveHandler	(ref caramel.OnLogin, 		OnLogin);
		RemoveHandler	(ref caramel.OnUpdateLobbies, OnUpdateLobbies);
		RemoveHandler	(ref caramel.OnJoinLobby,	OnJoinLobby);
		RemoveHandler	(ref caramel.OnRelayLobby,	OnRelayLobby);
		RemoveHandler	(ref Caramel.instance.OnFlavor, OnLoadingSocial);
	}
	
	/// <summary>
	/// LastLobby.Load returning UInt32.MaxValue means no lobby was saved, and then a random key is
	/// picked. The int overload of Random.Range excludes its upper bound, so with 3 lobbies the
	/// index is 0, 1 or 2. OnUpdateLobbies calls this only when at least one lobby exists.
	/// </summary>
	private static UInt32 SelectLobby(Table<UInt32, Lobby> lobbies) {
		UInt32 lobbyId = LastLobby.Load();
		if (lobbyId == UInt32.MaxValue) {
			lobbyId = lobbies.Keys[UnityEngine.Random.Range(0, lobbies.Keys.Count)];
		}
		return lobbyId;
	}
	
	public LoginState loginState { get; private set; }
	/// <summary>
	/// Only the _login entry at index (int)s is active, and the login button is shown only in
	/// LoginState.Not. The splash sits at z -10 in Not and at -100 otherwise. Trying shows
	/// walkingBrown at a fixed spot. Every other state hides it, unless waiting is set: then the
	/// flag is cleared and the figure stays visible this once.
	/// </summary>
	private void SetLoginState(LoginState s) {
		loginState = s;
		for (int i = 0; i < _login.Count; i++) {
			_login[i].SetActiveRecursively(i == (int)s);
		}
		
		_loginButton.gameObject.active = (loginState == LoginState.Not);
		_loginButton.Hide(!(loginState == LoginState.Not));
		
		_splash.transform.localPosition = new Vector3(320, -480, (loginState == LoginState.Not) ? -10 : -100); 
		
		switch (s) {
		case LoginState.Trying:
			walkingBrown.gameObject.SetActiveRecursively(true);
			walkingBrown.position = new Vector3(320, -700, 90);
			break;
		case LoginState.Not:
		case LoginState.Succeeded:
		default:
			if (waiting) {
				waiting = false;
			}
			else {
				walkingBrown.gameObject.SetActiveRecursively(false);
			}
			break;
		}
	}
	
	/// <summary>
	/// Restores the lobby view when the scene becomes active. UIManager camera 0 is replaced by
	/// _mainCamera with the mask saved in Start, the result panel is hidden, and the background is
	/// shown. A non-empty caramel ticket means login already happened, so the login state jumps to
	/// Succeeded and lobby music plays. The Alarm loop is stopped and gameRoot is deactivated in
	/// every case.
	/// </summary>
	public void OnActivated() {
		if (lobbyRoot && !lobbyRoot.active) {
			lobbyRoot.SetActiveRecursively(true);
		}
		
		_mainCamera.gameObject.SetActiveRecursively(true);
		UIManager.instance.RemoveCamera(0);
		UIManager.instance.AddCamera(_mainCamera, cullingMask, float.PositiveInfinity);
		_result.gameObject.SetActiveRecursively(false);
		_background.gameObject.SetActiveRecursively(true);
		
		if (caramel.ticket != null && caramel.ticket.Length > 0) { // in-directly move to lobby view from other view
			SetLoginState(LoginState.Succeeded);
			
			Speaker.instance.PlayMusic(SoundTags.LobbyMusic);
		}
		Speaker.instance.StopLoop(SoundTags.Alarm);
		
		if (gameRoot && gameRoot.active) {
			gameRoot.SetActiveRecursively(false);
		}
	}
	
	public void OnDeactivated() {
	}
	
	/// <summary>
	/// Ignored while the "Logging.In" flavor exists, so repeated taps do not start a second login.
	/// Setting Trying here is what makes OnJoinLobby later run the first-login extras.
	/// </summary>
	public void OnEnterButtonClicked() {
		Logger.Log("on enter button clicked");
		
		if (!caramel.HasFlavor("Logging.In")) {
			Logger.Log("Lobby.LaunchLogin"); 
			
			if (!walkingBrown.gameObject.active) {
				walkingBrown.gameObject.SetActiveRecursively(true);
			}
			
			controller.LaunchLogin();
			SetLoginState(LoginState.Trying);
		}
	}
	
	//////////////////////////// caramel
	private void OnLogin(string ticket) {
		// After login: old photos are pruned, then the lobby list for lobbytype is requested. The
		// reply arrives in OnUpdateLobbies.
		Logger.Log("Lobby.OnLogin");
		
		CheckRevisionPhoto();
		
		controller.XLobbyList(lobbytype); // after login
		Speaker.instance.PlayMusic(SoundTags.LobbyMusic);
	}
	
	/// <summary>
	/// Each Versioning entry older than 24 hours has its file deleted and its entry removed: an
	/// entry dated 25 hours ago goes, one dated 23 hours ago stays. Keys are copied into removeKeys
	/// first, because removing from the dictionary while enumerating it would throw. Any exception
	/// ends the loop and skips Save, and it is logged rather than passed on.
	/// </summary>
	private void CheckRevisionPhoto() {
		Logger.Log("CheckRevisionPhoto");
		
		try {
			if (Versioning.Load() == true) {
				Logger.Log("Versioning.dictionary.Keys Count = "+Versioning.dictionary.Keys.Count);
				List<long> removeKeys = new List<long>(Versioning.dictionary.Keys);
				
				foreach (long key in removeKeys) {
					 TimeSpan timeGap = DateTime.Now - Versioning.dictionary[key].date;
					 
					 if (timeGap.TotalHours >= 24) {
						 Logger.Log("CheckRevisionPhoto photo path : "+Versioning.dictionary[key].filename);
						 File.Delete(Versioning.dictionary[key].filename);
						 Versioning.dictionary.Remove(key);
					 }
				}
				
				Versioning.Save();
			}
		}
		catch (Exception e) {
			Logger.LogWarning(e.Message);
			Logger.LogError(e.StackTrace);
		}
	}
	
	void OnLogout() {
		SetLoginState(LoginState.Not);
	}
	
	/////////////////////////// caramel
	void OnUpdateLobbies() {
		// With lobbies present, one is chosen and joined. The join carries ClientLanguageToS
		// (langType 2 when GlobalText.lang is Japanese, otherwise 1) and CashShopIDToS with id 2.
		// With none, a dialog is shown and the screen returns to Title, which also resets the
		// login state to Not.
		Logger.Log("Lobby.OnUpdateLobbies");
		
		if (caramel.lobbies.Count > 0) {
			UInt32 lobbyId = SelectLobby(caramel.lobbies);
			if (lobbyId == UInt32.MaxValue) {
				return;
			}
            controller.XLobbyJoin(lobbyId
				, MakeMessage(typeof(XXP_LINEPANGPANG_ClientLanguageToS), 
							"userNo", (Int64)caramel.user._number, 
							"langType", (sbyte)((GlobalText.lang == SystemLanguage.Japanese) ? 2 : 1)
				)
				, MakeMessage(typeof(XXP_LINEPANGPANG_CashShopIDToS), 
							"cashShopID", (byte)2) // request for japanese
			);
		}
		else {
			Logger.LogError("> unable to find lobbies. caramel.lobbies.Count == 0, type = " + lobbytype);
			ShowOkayDialog("unable to find lobbies");
			
			SetState(LobbyState.Title);
		}
	}
	
	/////////////////////////// public
	public void SetState(LobbyState s) {
		// Refused while lobbyRoot is inactive, with state left unchanged. The chosen object moves
		// to x -320, y -480 and is activated. An out-of-range index throws inside the try, is
		// logged, and returns before the other objects are hidden, with state already overwritten.
		// Every other state object is moved to x 640 and deactivated.
		if (!lobbyRoot.active) {
			Logger.LogWarning("restored in game.");
			return;
		}
		
		state = s;
		
		GameObject obj = null;
		try {
			obj = _states[(int)s];
			Vector3 lp = obj.transform.localPosition;
			obj.transform.localPosition = new Vector3(-320, -480, lp.z);
			obj.SetActiveRecursively(true);
		}
		catch (Exception ex) {
			Logger.LogWarning(ex.StackTrace);
			Logger.LogError(ex.Message);
			return;
		}
		
		foreach (var o in _states) {
			if (o != obj) {
				Vector3 lp = o.transform.localPosition;
				o.transform.localPosition = new Vector3(640, lp.y, lp.z);
				o.SetActiveRecursively(false);
			}
		}
		
		switch (s) {
		case LobbyState.Main:
			// The loading indicator is hidden only if rankings are already listed. The list is
			// repositioned only while its parent is this state's object, since ShowItemPannel
			// moves it to _popups.
			if (_rankingList.Count > 0) _loading.active = false;
			if (obj.transform == _rankingList.transform.parent) {
				_rankingList.transform.localPosition = new Vector3(-5, -55, -1);
				_rankingList.RepositionItems();
			}
			break;
		// The share, friends and request-heart screens each open a friend-list style and request
		// FriendListToS with reqType 1, 1, 4 or 3. OnFriendList routes the reply by the state
		// assigned above.
		case LobbyState.ShareLevelup:
			_friendList.OpenSharingStyle(_result._levelup.gameObject);
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendListToS),
							"userNo", (Int64)caramel.user._number,
							"reqType", (sbyte)1
				)
			);
			break;
		case LobbyState.ShareScore:
			_friendList.OpenSharingStyle(_result._newRecord.gameObject);
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendListToS),
							"userNo", (Int64)caramel.user._number,
							"reqType", (sbyte)1
				)
			);
			break;
		case LobbyState.Friends:
			_friendList.OpenInvitingStyle(_rankingList.gameObject);
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendListToS),
							"userNo", (Int64)caramel.user._number,
							"reqType", (sbyte)4
				)
			);
			break;
		case LobbyState.RequestHeart:      
			_friendList.OpenRequestHeartStyle(_rankingList.gameObject);
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendListToS),
							"userNo", (Int64)caramel.user._number,
							"reqType", (sbyte)3
				)
			);
			break;
		case LobbyState.Title:
			// The item panel is put away only when it hangs under the Main state object, and the
			// title screen resets the login state to Not.
			if (itemPurchasing.transform.parent == _states[(int)LobbyState.Main].transform) { // main-board
				HideItemPannel();
			}
			SetLoginState(LoginState.Not);
			break;
		case LobbyState.Item:
			ShowItemPannel();
			break;
		// Opening messages requests the mail list. The reply is shown by OnMailList.
		case LobbyState.Messages:
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_V2_MailListToS),
							"userNo", (Int64)caramel.user._number
				)
			);
			break;
		case LobbyState.LastRanking:
			break;
		case LobbyState.DailyBonus :
			break;
		case LobbyState.Gift :
			_giftControl.OpenSendPannel();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Main UI data from the join extras is applied on every join. The notice, event-reward and
	/// daily-bonus extras are handled only on a join that follows a login attempt (state Trying).
	/// Each handled extra is removed from lobby._extras, so a later join does not show it again.
	/// Shop delivery is requested on every join.
	/// </summary>
	void OnJoinLobby(Lobby lobby) {
		// Taken before SetLoginState changes loginState below.
		var tryingLogin = (loginState == LoginState.Trying);
		
		IMessage msg;
		if (lobby._extras.TryGetValue(XXP_LINEPANGPANG_V2_MainUIToC.nMsgID, out msg)) {
			OnMainUI(msg as XXP_LINEPANGPANG_V2_MainUIToC);
		}
		else {
			Logger.LogError("unable to find MainUIToC.");
		}
		
		// Rankings are requested at the end unless the daily-bonus path clears this. In that path
		// the slot machine's completion delegate calls RequestRanking instead.
		var requestScoreboard = new Action(RequestRanking);
		if (tryingLogin) {
			SetLoginState(LoginState.Succeeded);
			SetState(LobbyState.Main);
			
			if (lobby._extras.TryGetValue(XXP_LINEPANGPANG_V3_NoticeListToC.nMsgID, out msg)) {
				Logger.Log("XXP_LINEPANGPANG_V3_NoticeListToC");
				XXP_LINEPANGPANG_V3_NoticeListToC noticeList = msg as XXP_LINEPANGPANG_V3_NoticeListToC;
				if (noticeList != null) {
					_noticePopup.Show(noticeList);
					lobby._extras.Remove(XXP_LINEPANGPANG_V3_NoticeListToC.nMsgID);
				}
			}
			else {
				// With no notice list in the extras, the notice popup is reset instead of shown.
				_noticePopup.ResetPopup();
				Logger.Log("XXP_LINEPANGPANG_V3_NoticeListToC is null");
			}
			
			if (lobby._extras.TryGetValue(XXP_LINEPANGPANG_V2_EventRewardNotiToC.nMsgID, out msg)) {
				XXP_LINEPANGPANG_V2_EventRewardNotiToC eventReward = msg as XXP_LINEPANGPANG_V2_EventRewardNotiToC;
				if (eventReward != null) {
					OnEventReward(eventReward);
					lobby._extras.Remove(XXP_LINEPANGPANG_V2_EventRewardNotiToC.nMsgID);
				}
			}
			
			if (lobby._extras.TryGetValue(XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC.nMsgID, out msg)) {
				XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC dailyBonusInfoLogin = msg as XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC;
				if (dailyBonusInfoLogin != null) {
					SetState(LobbyState.DailyBonus);
					_slotmachine.Initialize(dailyBonusInfoLogin.remainFreeSec);
					_slotmachine.SetCompleteDelegate(RequestRanking);
					requestScoreboard = null;
					lobby._extras.Remove(XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC.nMsgID);
				}
			}
		}
		
		if (requestScoreboard != null) {
			requestScoreboard();
		}
		
		controller.XShopDeliver();
	}
	
	/// <summary>
	/// Sent only while this object is active. The ranking starts at offset 0, and the reply goes to
	/// OnFriendRanking.
	/// </summary>
	private void RequestRanking() {
		if (gameObject.active) {
			Logger.Log("RequestRanking");
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS), 
							"userNo", (Int64)caramel.user._number, 
							"rankingOffset", 0u
				)
			);
		}
	}
	
	/// <summary>
	/// The joined lobby id is saved so SelectLobby returns to it next time. A non-zero errCode
	/// shows a dialog and leaves startupSequence unchanged. On success the sequence number and
	/// rubies are stored. With a rare item, the queue is replaced by RareItemFindout then
	/// StartImmediately, and only the first is reacted now. Otherwise the game starts at once.
	/// </summary>
	private void OnSingleGameStart(XXP_LINEPANGPANG_V3_SinglePlayStartToC msg) {
		Lobby lobby = caramel.joinedLobby;
		if (lobby != null) {
			LastLobby.Save(lobby._id);
		}
		
		Logger.LogWarning("XXP_LINEPANGPANG_V2_SinglePlayStartToC");
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			string errStr = string.Format("{0}, ({1})", desc.RequestFail, errCode);
			Logger.LogError(errStr);
			ShowOkayDialog(errStr);
			return;
		}
		
		sequence     = msg.gameSeq;
		// cash is narrowed to Int32 before the explicit conversion to Calvirix.SecInt.
		_rubies      = (Calvirix.SecInt)(Int32)msg.cash;
		_rubyCount.Text = msg.cash.ToString();		
		
		if (msg.enableRareItem) {
			startupSequence.Clear();
			startupSequence.Add(new RareItemFindout(msg));
			startupSequence.Add(new StartImmediately(msg));
			startupSequence[0].React(this); // process sequence[0]
		}
		else {
			StartGameImmediately(msg);
		}
	}
	
	///////////////////////////
	private void OnLoadingSocial(Flavor flavor) {
		// Runs when the flavor changes. Only when it is gone and the user is signed in through
		// Caramel.SNS.Line is LinkUpLineToS sent. OnLinkUpLine then requests rankings again on
		// success.
		Logger.Log("OnLoadingSocial");
		
		if (flavor.gone && caramel.SignedinAs(Caramel.SNS.Line)) {
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_LinkUpLineToS),
							"userNo", (Int64)caramel.user._number
				)
			);
			ShowOkayDialog(desc.SyncLineFriend);
		}
	}
	
	/// <summary>
	/// Messages are handled in array order, dispatched on msg.GetID() cast to uint. Each handler
	/// receives msg through an `as` cast, so a message whose class does not match its ID arrives as
	/// null. IDs with no case are ignored.
	/// </summary>
	private void OnRelayLobby(IMessage[] messages) {
		foreach (var msg in messages) {
			switch ((uint)msg.GetID()) {
			case (uint)MessageID.GiveHeartFriendInMailBoxToCID:
				OnGiveHPFriendInMailBox(msg as XXP_LINEPANGPANG_V2_GiveHPFriendInMailBoxToC);
				break;
				
			case (uint)MessageID.SinglePlayStartToCID:
				OnSingleGameStart(msg as XXP_LINEPANGPANG_V3_SinglePlayStartToC);
				break;
				
			case (uint)MessageID.FriendRankingToCID:
				OnFriendRanking(msg as XXP_LINEPANGPANG_FriendRankingToC);
				break;
				
			case (uint)MessageID.MainUIToCID:
				OnMainUI(msg as XXP_LINEPANGPANG_V2_MainUIToC);
				break;
				
			case (uint)MessageID.AddHPToCID:
				OnAddNewHeart(msg as XXP_LINEPANGPANG_AddHPToC);
				break;
				
			case (uint)MessageID.SinglePlayResultToCID:
				Logger.Log("result message");
				OnResult(msg as XXP_LINEPANGPANG_V3_SinglePlayResultToC);
				break;
				
			case (uint)MessageID.SinglePlayLvUpResultToCID:
				Logger.Log("level up message");
				OnLevelup(msg as XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC);
				break;
				
			case (uint)MessageID.SinglePlayNewRecordResultToCID:
				Logger.Log("new record message");
				OnNewRecord(msg as XXP_LINEPANGPANG_SinglePlayNewRecordResultToC);
				break;
				
			case (uint)MessageID.FriendListToCID:
				Logger.Log("friend list message");
				OnFriendList(msg as XXP_LINEPANGPANG_FriendListToC);
				break;
				
			case (uint)MessageID.BuyCashItemInShopToCID:
				OnBuyCashItem(msg as XXP_LINEPANGPANG_BuyCashItemInShopToC);
				break;
				
			case (uint)MessageID.BuyHPItemInShopToCID:
				OnHeartsItemBought(msg as XXP_LINEPANGPANG_BuyHPItemInShopToC);
				break;
				
			case (uint)MessageID.PlayCountEventToCID:
				OnPlayCountEvent(msg as XXP_LINEPANGPANG_PlayCountEventToC);
				break;
				
			case (uint)MessageID.BuyRareItemToCID:
				OnRareItemBought(msg as XXP_LINEPANGPANG_BuyRareItemToC);
				break;
				
			case (uint)MessageID.MainPlayStartToCID_V2:
				OnMainPlayStart_V2(msg as XXP_LINEPANGPANG_V2_MainPlayStartToC);
				break;
				
			case (uint)MessageID.SinglePlayRankingResultToCID:
				OnRankingResult(msg as XXP_LINEPANGPANG_SinglePlayRankingResultToC);
				break;
				
			case (uint)MessageID.MailListToCID_V2:
				OnMailList(msg as XXP_LINEPANGPANG_V2_MailListToC);
				break;
				
			case (uint)MessageID.InviteFriendToCID:				
				OnSuccessInviteFriend(msg as XXP_LINEPANGPANG_InviteFriendToC);
				break;
				
			case (uint)MessageID.UseHeartInMailBoxToCID_V2:
				OnSuccessUseHPRequest(msg as XXP_LINEPANGPANG_UseHPInMailBoxToC_2);
				break;
				
			case (uint)MessageID.GiveHeartInMailBoxToCID_V2:
				OnSuccessGiveHPRequest(msg as XXP_LINEPANGPANG_GiveHPInMailBoxToC_2);
				break;
				
			case (uint)MessageID.ShareLevelUpToCID:
				OnShareLevelUp(msg as XXP_LINEPANGPANG_ShareLevelUpToC);
				break;
				
			case (uint)MessageID.ShareNewRecordToCID:
				OnShareNewRecord(msg as XXP_LINEPANGPANG_ShareNewRecordToC);
				break;
				
			case (uint)MessageID.AcceptAllMailToCID:
				OnAcceptAllMail(msg as XXP_LINEPANGPANG_AcceptAllMailToC);
				break;
				
			case (uint)MessageID.ReqHeartFriendToCID:
				OnRequestHeart(msg as XXP_LINEPANGPANG_ReqHPFriendToC);
				break;
				
			case (uint)MessageID.GiveHeartFriendToCID:
				OnSendHeart(msg as XXP_LINEPANGPANG_GiveHPFirendToC);
				break;
				
			case (uint)MessageID.LinkUpLineToCID:
				OnLinkUpLine(msg as XXP_LINEPANGPANG_LinkUpLineToC);
				break;
				
			case (uint)MessageID.SinglePlayItemUnLockResultToCID:
				OnUnlockResult(msg as XXP_LINEPANGPANG_SinglePlayItemUnLockResultToC);
				break;
				
			case (uint)MessageID.CoinToCID:
				OnCoin(msg as XXP_LINEPANGPANG_CoinToC);
				break;
				
			case (uint)MessageID.FriendPastRankingToCID:
				OnShowLastRanking(msg as XXP_LINEPANGPANG_FriendPastRankingToC);
				break;
				
			case (uint)MessageID.DailyBonusInfoToCID:
				OnDailyBonusInfo(msg as XXP_LINEPANGPANG_V3_DailyBonusInfoToC);
				break;
				
			case (uint)MessageID.DailyBonusSpinToCID:
				OnDailyBonusSpin(msg as XXP_LINEPANGPANG_V3_DailyBonusSpinToC);
				break;
				
			case (uint)MessageID.EventRewardNotiToCID:
				OnEventReward(msg as XXP_LINEPANGPANG_V2_EventRewardNotiToC);
				break;
				
			case (uint)MessageID.DailyBonusInfoLoginToCID:
				OnDailyBonusInfoLogin(msg as XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC);
				break;
				
			case (uint)MessageID.CashMailListToCID:
				_giftControl.OnCashMailList(msg as XXP_LINEPANGPANG_V2_CashMailListToC);
				break;
				
			// Handled inline: the gift entry is removed, and the unread gift count and the ruby
			// balance are both taken from the reply.
			case (uint)MessageID.AcceptCashInCashMailBoxToCID:
				var acceptCashInCashMailBoxToC = msg as XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC;
				_giftControl.RemoveGiftListItem(acceptCashInCashMailBoxToC);
				RubyGiftButton.unreads = (Int32)acceptCashInCashMailBoxToC.newMailCount;
				_rubies = (Calvirix.SecInt)(Int32)acceptCashInCashMailBoxToC.cash;
				_rubyCount.Text = acceptCashInCashMailBoxToC.cash.ToString();
				break;
				
			case (uint)MessageID.CashMailCountToCID:
				var cashMailCountToC = msg as XXP_LINEPANGPANG_V2_CashMailCountToC;
				RubyGiftButton.unreads = cashMailCountToC.mailCount;
				break;
				
			// A relayed notice list is only logged. Notices are shown from the join extras in
			// OnJoinLobby.
			case (uint)MessageID.XXP_LINEPANGPANG_V3_NoticeListToCID:
				Logger.Log("XXP_LINEPANGPANG_V3_NoticeListToC !!!!!!!");
				break;
			}
		}
	}
	
	/// <summary>
	/// Only the not-enough-level code is treated as an error, using the server's limitLV in the
	/// message. The open sound plays only if the slot machine is not already active, so refreshing
	/// an open machine is silent.
	/// </summary>
	private void OnDailyBonusInfo(XXP_LINEPANGPANG_V3_DailyBonusInfoToC msg) {
		Logger.Log("OnDailyBonusInfo");
		
		if (msg.errCode == (Int32)LINEPANGPANG_ERROR_CODE.ERR_DAILYBONUS_NOT_ENOUGH_LEVEL) {
			ShowOkayDialog(string.Format(desc.DailyBonusLevelLimit, msg.limitLV));
			return;
		}
		
		if (!_slotmachine.gameObject.active) {
			Speaker.instance.Play(SoundTags.DailyBonusOpen);
		}		
		SetState(LobbyState.DailyBonus);
		_slotmachine.Initialize(msg.remainFreeSec);
	}
	
	/// <summary>
	/// The login-time variant opens the slot machine with no error check.
	/// </summary>
	private void OnDailyBonusInfoLogin(XXP_LINEPANGPANG_V2_DailyBonusInfoLoginToC msg) {
		Logger.Log("DailyBonusInfoLogin");
		
		if (!_slotmachine.gameObject.active) {
			Speaker.instance.Play(SoundTags.DailyBonusOpen);
		}
		
		SetState(LobbyState.DailyBonus);
		_slotmachine.Initialize(msg.remainFreeSec);
	}
	
	/// <summary>
	/// The listed error codes show a dialog and return. Not enough cash offers the shop through
	/// OnRubyPlusButtonClicked. Any other non-success code falls through and applies hearts, cash
	/// and inventory like a success.
	/// </summary>
	private void OnDailyBonusSpin(XXP_LINEPANGPANG_V3_DailyBonusSpinToC msg) {
		Logger.Log("OnDailyBonusSpin");
		
		if (msg.errCode != (int)LINEPANGPANG_ERROR_CODE.ERR_SUCCESS) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			switch(errCode) {
			case LINEPANGPANG_ERROR_CODE.ERR_DAILYBONUS_EXCEED_HP:
			case LINEPANGPANG_ERROR_CODE.ERR_DAILYBONUS_EXCEED_ITEM:
				ShowOkayDialog(desc.ExceedInventory);
				return;
			case LINEPANGPANG_ERROR_CODE.ERR_NOT_ENOUGH_CASH:
				ShowOkayDialog(desc.NeedMoreRubies, OnRubyPlusButtonClicked);
				return;
			case LINEPANGPANG_ERROR_CODE.ERR_DAILYBONUS_NOT_ENOUGH_LEVEL:
				ShowOkayDialog(string.Format(desc.DailyBonusLevelLimit, msg.limitLv));
				return;
			}
		}
		_hearts.SetHearts(msg.hp);
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		_rubyCount.Text = msg.cash.ToString();
		// Inventory and spin items are refreshed before the slots spin.
		itemPurchasing.SetInventory(msg.inventory);
		itemPurchasing.RefreshSpinItems();
		_slotmachine.SpinSlots(msg.result);
	}
	
	/// <summary>
	/// When the result panel is active, the event popup is filled but kept inactive, and
	/// bShowResult makes EndofTweenAnimation open it after the result animation. Otherwise it shows
	/// at once. Hearts, cash and inventory are applied in both cases.
	/// </summary>
	private void OnEventReward(XXP_LINEPANGPANG_V2_EventRewardNotiToC msg) {
		Logger.Log("OnEventReward >> type = "+msg.type+" message"+msg.message +" result active = "+_result.gameObject.active);
		
		_eventPopup.bShowResult = _result.gameObject.active;
		_eventPopup.ShowEventInfo(msg.type, msg.message);
		_eventPopup.gameObject.SetActiveRecursively(!_eventPopup.bShowResult);
		
		_hearts.SetHearts(msg.hp);
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		_rubyCount.Text = msg.cash.ToString();
		itemPurchasing.SetInventory(msg.inventory);
	}
	
	/// <summary>
	/// The state switch comes first so the LastRanking state object is active. A new board from
	/// "Prefabs/LastWeekRanking" is then instantiated under it on every call, at local (0, -65,
	/// -60). Portraits are downloaded only for entries with a non-empty photoURL whose profile is
	/// not hidden.
	/// </summary>
	private void OnShowLastRanking(XXP_LINEPANGPANG_FriendPastRankingToC msg) {
		Logger.Log("OnShowLastRanking List Count = " + msg.friendRankingList.Count);
		
		SetState(LobbyState.LastRanking);
		
		UnityEngine.Object lastWeekRanking = UnityEngine.Resources.Load("Prefabs/LastWeekRanking");
		GameObject lastRankingBoard = UnityEngine.Object.Instantiate(lastWeekRanking) as GameObject;
		lastRankingBoard.transform.parent = _states[(int)(LobbyState.LastRanking)].transform;
		lastRankingBoard.transform.localPosition = new Vector3(0, -65, -60);
		
		LastWeekRankingList lastWeekRankingList = lastRankingBoard.GetComponent<LastWeekRankingList>();
		lastWeekRankingList._loading.gameObject.active = false;
		
		foreach (var ri in msg.friendRankingList) {
			LastWeekRankingListItem lastRankingListItem = lastWeekRankingList._list.CreateItem(lastWeekRankingList._listItem.gameObject) as LastWeekRankingListItem;
			lastRankingListItem.SetInfo(ri);
			
			if (ri.photoURL != String.Empty && !lastRankingListItem._profile.IsHidden()) {
				PortraitLoader.instance.Download(lastRankingListItem._profile, ri.photoURL, lastRankingListItem._userNo);
			}
		}
	}
	
	private void OnCoin(XXP_LINEPANGPANG_CoinToC msg) {
		_rubyCount.Text = msg.cash.ToString();
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		
		Speaker.instance.Play(SoundTags.Buy);
		ShowOkayDialog(desc.RubyPurchasingNotice);
	}
	
	private void OnUnlockResult(XXP_LINEPANGPANG_SinglePlayItemUnLockResultToC msg) {
		ShowOkayDialog(desc.ItemUnlock);
	}
	
	/// <summary>
	/// The popup is attached to the Main state object at (320, -480, -80) and filled from the start
	/// reply's rareItemInfo.
	/// </summary>
	private void OnRareItem(XXP_LINEPANGPANG_V3_SinglePlayStartToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_RareItemToC");
		
		Speaker.instance.Play(SoundTags.RareItemOpen);
		
		_rareItemPopup.transform.parent = _states[(int)LobbyState.Main].transform;
		_rareItemPopup.transform.localPosition = new Vector3(320, -480, -80);
		_rareItemPopup.SetItem(msg.rareItemInfo);
	}
	
	/// <summary>
	/// The getter reads the static ItemShop.items. The setter ORs the value in rather than
	/// replacing it, so `itemSettings |= X` leaves items | X, and flags cannot be cleared through
	/// this property.
	/// </summary>
	public CalvirixItem itemSettings {
		get { return ItemShop.items; }
		set { ItemShop.items |= value; }
	}
	
	/// <summary>
	/// The popup's rare-item type is mapped to an item flag, and an unknown type returns without
	/// continuing startup. RareItemFindout has already removed itself, so index 0 is
	/// StartImmediately and reacting it starts the game. An empty queue throws here, and the
	/// exception is caught and logged.
	/// </summary>
	private void OnRareItemBought(XXP_LINEPANGPANG_BuyRareItemToC msg) {
		Logger.LogWarning("succeeded to purchase the rare-item.");
		
		_rubyCount.Text = msg.cash.ToString();
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		
		switch (_rareItemPopup.type) {
		case RareItemType_V3.RIT_V3_TIME_PLUS:
				itemSettings |= CalvirixItem.TimePlus;
				break;
		case RareItemType_V3.RIT_V3_COLOR_SPLASH:
				itemSettings |= CalvirixItem.ColorSplash;
				break;
		case RareItemType_V3.RIT_V3_SPECIAL_BONUS:
				itemSettings |= CalvirixItem.SpecialBonus;
				break;
		case RareItemType_V3.RIT_V3_COMBINATION:
				itemSettings |= CalvirixItem.Combination;
				break;
		default:
				Logger.LogError("invaid item type.");
				return;
		}
		
		try {
			startupSequence[0].React(this); // re-call !!!
		}
		catch (Exception ex) {
			Logger.LogWarning(ex.Message);
			Logger.LogError(ex.StackTrace);
		}
	}
	
	/// <summary>
	/// True when any bit of the CalvirixItem.RareItem mask is set in the item flags.
	/// </summary>
	private bool hasRareItem {
		get {
			if ((itemSettings & CalvirixItem.RareItem) != 0) {
				Logger.LogWarning("already has rare-item");
				return true;
			}
			return false;
		}
	}
	
	private void OnBuyCashItem(XXP_LINEPANGPANG_BuyCashItemInShopToC msg) {
		_rubyCount.Text = msg.cash.ToString();
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		
		Speaker.instance.Play(SoundTags.Buy);
		// The purchased count from the reply is formatted into the notice.
		ShowOkayDialog(string.Format(desc.RubyPurchasingNotice, msg.buyCount));
	}
	
	/// <summary>
	/// Hearts and cash are applied before errCode is read. Only not-enough-cash and success show a
	/// dialog. Other codes play the buy sound and nothing more.
	/// </summary>
	private void OnHeartsItemBought(XXP_LINEPANGPANG_BuyHPItemInShopToC msg) {
		_hearts.SetHearts(msg.hp);
		_rubyCount.Text = msg.cash.ToString();
		_rubies         = (Calvirix.SecInt)(Int32)msg.cash;
		
		Speaker.instance.Play(SoundTags.Buy);
		
		Logger.LogWarning("BuyHPItemInShopToC : " + msg.hp);
		switch (msg.errCode) {
		case (int)LINEPANGPANG_ERROR_CODE.ERR_NOT_ENOUGH_CASH:
			ShowOkayDialog(desc.NeedMoreRubies, OnRubyPlusButtonClicked);
			break;
		case (int)LINEPANGPANG_ERROR_CODE.ERR_SUCCESS:
			ShowOkayDialog(string.Format(desc.HeartPurchasingNotice, msg.buyCount)); 
			break;
		}
	}
	
	public uint playCount { get; private set; }
	public int level { get; private set; }
	/// <summary>
	/// The reward category comes from playCount as last stored by OnMyInfo, not from this message.
	/// 25 or more gives Achievement, 15 to 24 WelcomeRuby, 5 to 14 WelcomeHeart, and below 5 the
	/// category is left unchanged: playCount 17 gives WelcomeRuby.
	/// </summary>
	private void OnPlayCountEvent(XXP_LINEPANGPANG_PlayCountEventToC msg) {
		if (playCount >= 25) {
			_rewardPopup.category = RewardPopup.Category.Achievement;
		}
		else if (playCount >= 15 && playCount < 25) {
			_rewardPopup.category = RewardPopup.Category.WelcomeRuby;
		}
		else if (playCount >= 5 && playCount < 15) {
			_rewardPopup.category = RewardPopup.Category.WelcomeHeart;
		}
		
		Logger.LogWarning("playcount = " + playCount + ", heart = " + msg.hp + ", ruby = " + msg.cash);
		_rubyCount.Text = msg.cash.ToString();
		_hearts.SetHearts(msg.hp, msg.remainHPSec);
	}
	
	/// <summary>
	/// Reads the stored balance back through an Int32 cast.
	/// </summary>
	public int rubies { get { return (Int32)_rubies; } }
	
	/// <summary>
	/// The list is always cleared first. The reply then goes to the handler for the current state,
	/// so a reply arriving after the screen changed to another state just leaves the list empty.
	/// </summary>
	private void OnFriendList(XXP_LINEPANGPANG_FriendListToC msg) {
		_friendList.ClearList(true);
		_friendList._list.RepositionItems(); // R-step
		
		if (state == LobbyState.Friends) {
			_friendList.OnInviteFriends(msg);
		}
		else if (state == LobbyState.ShareLevelup) {
			_friendList.OnShareLevelup(msg);
		}
		else if (state == LobbyState.ShareScore) {
			_friendList.OnShareScore(msg);
		}
		else if (state == LobbyState.RequestHeart) {
			_friendList.OnRequestHP(msg);
		}
	}
	
	/// <summary>
	/// Hearts end up set from msg.hp and msg.remainHPSec whatever the code. A non-zero code is
	/// logged in hex first (31 prints as 0x1F).
	/// </summary>
	private void OnAddNewHeart(XXP_LINEPANGPANG_AddHPToC msg) {
		if (msg.errCode != 0) {
			Logger.LogWarning(string.Format("error code = 0x{0:X},", msg.errCode));
			if (msg.errCode != (int)LINEPANGPANG_ERROR_CODE.ERR_HP_IS_FULL) {
				_hearts.SetHearts(msg.hp, msg.remainHPSec);
				return;
			}
		}
		
		_hearts.SetHearts(msg.hp, msg.remainHPSec);
	}
	
	/// <summary>
	/// Copies MyInfo into level, playCount and the labels. expRate is a percent: 45 shows "45%" and
	/// sets the progress bar to 0.45.
	/// </summary>
	private void OnMyInfo(XXP_LINEPANGPANG_MyInfo info) {
		level              = info.lv;
		playCount          = info.playCount;
		_level.Text        = info.lv.ToString();
		_experience.Text   = info.expRate + "%";
		_experienceProgress.Value = info.expRate / 100.0f;
		
		_hearts.SetHearts(info.hp, info.remainSec);
		_rubyCount.Text    = info.cash.ToString();
		_rubies            = (Calvirix.SecInt)(Int32)info.cash;
		
		_messages.count    = info.newMailCount;
	}
	
	/// <summary>
	/// A player with playCount 0 gets a welcome popup from "Prefabs/welcome_popup" under _mainBoard
	/// on every call.
	/// </summary>
	private void OnMainUI(XXP_LINEPANGPANG_V2_MainUIToC msg) {
		Logger.LogWarning("onmainui");
			
		OnMyInfo(msg.myInfo);
		
		if (playCount == 0) {			
			UnityEngine.Object welcomePopup = Resources.Load("Prefabs/welcome_popup");
			GameObject welcomeObject = UnityEngine.Object.Instantiate(welcomePopup) as GameObject;
			welcomeObject.transform.parent        = _mainBoard.transform;
			welcomeObject.transform.localPosition = new Vector3(-6, -28, -10);
		}
	}
	
	/// <summary>
	/// nTime is in seconds, and Scoreboard is handed the label to keep counting down. 200000 s is 2
	/// days 7 h 33 min, so the day/hour text gets 2 and 7. 5400 s has 0 days, so the hour/minute
	/// text gets 1 and 30.
	/// </summary>
	private void RefreshResetGuide(int nTime) {
		Scoreboard.instance.WaitForWeeklyReset(_resetGuide, nTime);
		TimeSpan spanTime = TimeSpan.FromSeconds(nTime);
		
		if (spanTime.Days > 0) {
			_resetGuide.Text = string.Format(desc.WeeklyResetTime_DayHour, spanTime.Days.ToString(), spanTime.Hours.ToString());
		}
		else {
			_resetGuide.Text = string.Format(desc.WeeklyResetTime_HourMinute, spanTime.Hours.ToString(), spanTime.Minutes.ToString());
		}
		Logger.Log("RefreshResetGuide : Total Second = " + nTime);
	}
	
	/// <summary>
	/// Any parked notice is shown first, then the list is rebuilt from the server entries. The Cony
	/// and Moon entries are added when not signed in through Caramel.SNS.Line, and the add-friend
	/// entry always goes last. The list then scrolls near the player's own row, and the pending
	/// daily-bonus dialog is shown once.
	/// </summary>
	private void RefreshFriendRanking(List<XXP_LINEPANGPANG_FriendRankingInfo> list) {
		Logger.LogWarning("RefreshFriendRanking");
		
		if (_noticePopup.transform.parent == _popups) {
			_noticePopup.PopNotice();
		}
		
		_rankingList.ClearList(true);
		_loading.active = false;
		
		float gotoPos = 0;
		foreach (XXP_LINEPANGPANG_FriendRankingInfo ri in list) {
			RankingListItem item = _rankingList.CreateItem(_rankingItem.gameObject) as RankingListItem;
			item.SetInfo(ri);
			
			if (ri.photoURL != String.Empty && !item._profile.IsHidden()) {
				PortraitLoader.instance.Download(item._profile, ri.photoURL, item._userNo);
			}

			if (item._userNo == (Int64)Caramel.instance.user._number) {
				// Aims about one row above the player's own entry: Index 5 gives 3.9, and Index 0
				// gives -1.1, clamped to 0.
				gotoPos = Mathf.Clamp(item.Index-1.1f, 0, item.Index);
			}
		}
		
		if (!caramel.SignedinAs(Caramel.SNS.Line)) {
			_rankingList.CreateItem(_rankingItem_Cony.gameObject);
			_rankingList.CreateItem(_rankingItem_Moon.gameObject);
		}
		
		RankingListItem_AddFriend addFriendButton = _rankingList.CreateItem(_rankingItem_AddFriend.gameObject) as RankingListItem_AddFriend;
		addFriendButton.SetInfo();
		
		// Scroll fraction per server entry. With ContentExtents 1000, 10 entries and a viewable
		// height of 400, it is 1000/10/600 ≈ 0.167, so gotoPos 3.9 scrolls to about 0.65, and
		// Clamp01 keeps the result within 0 to 1.
		var posPerList = _rankingList.ContentExtents / list.Count / (_rankingList.ContentExtents - _rankingList.viewableArea.y);
		_rankingList.ScrollListTo(Mathf.Clamp01(posPerList * gotoPos));
		
		if (_bShowUseDialyBonusPopup) {
			_bShowUseDialyBonusPopup = false;
			ShowOkayDialog(desc.UseDailyBonus);
		}
	}
	
	private void OnFriendRanking(XXP_LINEPANGPANG_FriendRankingToC msg) {
		// Ignored while this object is inactive.
		if (!gameObject.active) return;
		
		RefreshFriendRanking(msg.friendRankingList);
		RefreshResetGuide(msg.remainInitSec);
	}
	
	private void OnMailList(XXP_LINEPANGPANG_V2_MailListToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_V2_MailListToC");
		_messages.ShowMailList(msg.mailList);
	}
	
	/// <summary>
	/// Only ERR_EXCEED_INVITE_COUNT counts as a failure. Any other code shows the reward dialog,
	/// sets hearts and removes the friend entry at friendIndex.
	/// </summary>
	private void OnSuccessInviteFriend(XXP_LINEPANGPANG_InviteFriendToC msg) {
		LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
		if (errCode == LINEPANGPANG_ERROR_CODE.ERR_EXCEED_INVITE_COUNT) {
			ShowOkayDialog(desc.WarningInviteFriend);
			return;
		}
		
		ShowOkayDialog(desc.SuccessInviteReward);
		_hearts.SetHearts(msg.hp);
		
		_friendList.RemoveFriendItem((Int32)msg.friendIndex);
	}
	
	/// <summary>
	/// On success, if a mail entry exists at mailIndex, a yes/no dialog offers to send a heart back
	/// to its sender. The delegate captures msg and msgItem, and its request reuses the same
	/// mailIndex. The mail entry is removed right after the dialog opens.
	/// </summary>
	private void OnSuccessUseHPRequest(XXP_LINEPANGPANG_UseHPInMailBoxToC_2 msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_UseHPInMailBoxToC");
		
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			
			ShowOkayDialog(desc.RequestFail);
			return;
		}
		
		MsgListItem msgItem = _messages._messageList.GetItem((Int32)msg.mailIndex) as MsgListItem;
		if (msgItem) {
			ShowYesNoDialog(desc.SuccessUseHPRequest, delegate {
				LobbyRelay(
					MakeMessage(typeof(XXP_LINEPANGPANG_V2_GiveHPFriendInMailBoxToS),
								"userNo",       (Int64)caramel.user._number,
								"mailIndex",    (Int32)msg.mailIndex,
								"friendUserNo", msgItem._userNo
					)
				);
			});
		}
		
		_hearts.SetHearts(msg.hp);
		_messages.count = (Int32)msg.newMailCount;
		_messages.RemoveMailItem((Int32)msg.mailIndex);
	}
	
	/// <summary>
	/// On success the heart count and mail count are taken from the reply and the entry at
	/// mailIndex is removed.
	/// </summary>
	private void OnSuccessGiveHPRequest(XXP_LINEPANGPANG_GiveHPInMailBoxToC_2 msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_GiveHPInMailBoxToC");
		
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			
			ShowOkayDialog(desc.RequestFail);
			return;
		}
		
		ShowOkayDialog(desc.SuccessGiveHPRequest);
		_hearts.SetHearts(msg.hp);
		_messages.count = (Int32)msg.newMailCount;
		_messages.RemoveMailItem((Int32)msg.mailIndex);
	}
	
	/// <summary>
	/// Finds the first ranking row whose user number matches. Its gift button is briefly activated,
	/// if it was inactive, around disabling the control, then returned to its earlier active state.
	/// </summary>
	private void OnGiveHPFriendInMailBox(XXP_LINEPANGPANG_V2_GiveHPFriendInMailBoxToC msg) {
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			return;
		}
		
		for (Int32 i = 0; i < _rankingList.Count; ++i) {
			RankingListItem item = _rankingList.GetItem(i) as RankingListItem;
			if (item && item._userNo == msg.friendUserNo) {
				var active = item._giftButton.gameObject.active;
				if (!active) {
					item._giftButton.gameObject.active = true;
				}
				item._giftButton.controlIsEnabled = false;
				if (!active) {
					item._giftButton.gameObject.active = false;
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Removes the entry at friendIndex from the friend list after a successful share.
	/// </summary>
	private void OnShareLevelUp(XXP_LINEPANGPANG_ShareLevelUpToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_ShareLevelUpToC");
		
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			
			ShowOkayDialog(desc.RequestFail);
			return;
		}
		
		_friendList.RemoveFriendItem((Int32)msg.friendIndex);
	}
	
	private void OnShareNewRecord(XXP_LINEPANGPANG_ShareNewRecordToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_ShareNewRecordToC");
		
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			
			ShowOkayDialog(desc.RequestFail);
			return;
		}
		
		_friendList.RemoveFriendItem((Int32)msg.friendIndex);
	}
	
	/// <summary>
	/// On success the mail count goes to zero, the accept button is hidden and the list is emptied.
	/// UnloadUnusedAssets then lets Unity release assets the cleared entries no longer reference.
	/// </summary>
	private void OnAcceptAllMail(XXP_LINEPANGPANG_AcceptAllMailToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_AcceptAllMailToC");
		
		if (msg.errCode != 0) {
			LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
			Logger.LogError(errCode.ToString());
			
			ShowOkayDialog(desc.RequestFail);
			return;
		}
		
		_hearts.SetHearts(msg.hp);
		_messages.count = 0;
		
		_messages._acceptButton.gameObject.SetActiveRecursively(false);
		_messages._messageList.ClearList(true);
		
		UnityEngine.Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Only ERR_EXCEED_REQHP_COUNT shows a warning. Any other code removes the friend entry.
	/// </summary>
	private void OnRequestHeart(XXP_LINEPANGPANG_ReqHPFriendToC msg) {
		LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
		
		if (errCode == LINEPANGPANG_ERROR_CODE.ERR_EXCEED_REQHP_COUNT) {
			ShowOkayDialog(desc.WarningRequestHeart);
			return;
		}
		
		_friendList.RemoveFriendItem(msg.friendIndex);
	}
	
	private void OnSendHeart(XXP_LINEPANGPANG_GiveHPFirendToC msg) {
		LINEPANGPANG_ERROR_CODE errCode = (LINEPANGPANG_ERROR_CODE)msg.errCode;
		
		if (errCode == LINEPANGPANG_ERROR_CODE.ERR_EXCEED_GIVEHP_COUNT) {
			ShowOkayDialog(desc.WarningSendHeart);
			return;
		}
		
		// friendIndex is used as a position in the ranking list, not as a user number.
		RankingListItem rankingItem = _rankingList.GetItem(msg.friendIndex) as RankingListItem;
		if (rankingItem) {
			rankingItem._giftButton.controlIsEnabled = false;
		}
	}
	
	/// <summary>
	/// On success rankings are requested again from offset 0, independent of whether this object is
	/// active.
	/// </summary>
	private void OnLinkUpLine(XXP_LINEPANGPANG_LinkUpLineToC msg) {
		if (msg.errCode == (int)LINEPANGPANG_ERROR_CODE.ERR_SUCCESS) {
			Logger.Log("XXP_LINEPANGPANG_LinkUpLineToC Request FriendRankingList");
			
			LobbyRelay(
				MakeMessage(typeof(XXP_LINEPANGPANG_FriendRankingToS), 
							"userNo",        (Int64)caramel.user._number, 
							"rankingOffset", 0u
				)
			);
		}
	}
	
	/// <summary>
	/// Switching to the lobby and hiding the ranking list happen before the duplicate check, so a
	/// second result still does both. The main board is moved 1000 units up and iTween bounces it
	/// back to its old position over 1.5 s. iTween then calls EndofTweenAnimation on this
	/// gameObject by name.
	/// </summary>
	private void OnResult(XXP_LINEPANGPANG_V3_SinglePlayResultToC msg) {
		SwitchToLobby(LobbyState.Main);
		_rankingList.gameObject.SetActiveRecursively(false);
		
		if (_result.gameObject.active) {
			Logger.Log("'result' is already activated..");
			return;
		}
		
		Speaker.instance.Play(SoundTags.Result);
		
		_result.gameObject.SetActiveRecursively(true);
		_result.SetInfo(msg);
		
		Vector3 mainBoardPos = _mainBoard.position;
		_mainBoard.position	= new Vector3(mainBoardPos.x, mainBoardPos.y + 1000, mainBoardPos.z);
		Hashtable args = new Hashtable();
		args.Add("position", 		mainBoardPos);
		args.Add("time", 			1.5f);
		args.Add("easetype", 		"bounce");
		args.Add("oncomplete", 		"EndofTweenAnimation");
		args.Add("oncompletetarget", gameObject);
		iTween.MoveTo(_mainBoard.gameObject, args);
		
		Scoreboard.instance.OnResultArrived();
		
		Logger.LogWarning("OnResult >>>>>>> MailCount = "+ msg.myInfo.newMailCount);
		OnMyInfo(msg.myInfo);
	}
	
	/// <summary>
	/// Called by iTween through the "oncomplete" string, so renaming it breaks that call without a
	/// compile error. ShowEventPopup is likewise invoked by name 1.2 s later when the event popup
	/// was held back.
	/// </summary>
	private void EndofTweenAnimation() {
		_result.ShowGlowStart();
		
		if (_eventPopup.bShowResult) {
			Invoke("ShowEventPopup", 1.2f);
		}
	}
	
	/// <summary>
	/// Reveals the event popup held back by OnEventReward and replays its current animation.
	/// </summary>
	private void ShowEventPopup() {
		Logger.Log("_eventPopup._brown.CurAnimIndex = " + _eventPopup._brown.CurAnimIndex);
		_eventPopup.gameObject.SetActiveRecursively(true);
		_eventPopup._brown.PlayAnim(_eventPopup._brown.CurAnimIndex);
	}
	
	/// <summary>
	/// Fills the result panel with the level-up data and records whether the next ranking refresh
	/// should announce the daily bonus.
	/// </summary>
	private void OnLevelup(XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC msg) {
		_result.SetInfo(msg);
		_bShowUseDialyBonusPopup = msg.unlockDailyBonus;
	}
	
	private void OnNewRecord(XXP_LINEPANGPANG_SinglePlayNewRecordResultToC msg) {
		_result.SetInfo(msg);
	}
	
	/// <summary>
	/// When not signed in through Caramel.SNS.Line, sign-in starts only if no "Loading.Social"
	/// flavor exists yet, and its completion arrives in OnLoadingSocial. When signed in, the
	/// friends screen opens.
	/// </summary>
	private void OnFriendsButtonClicked() {
		Speaker.instance.Play(SoundTags.Button);
		
		if (!caramel.SignedinAs(Caramel.SNS.Line)) {
			Flavor flavor = caramel.GetFlavor("Loading.Social");
			if (flavor == null) {
				Logger.Log("LaunchSignin");
				caramel.controller.LaunchSignin(Caramel.SNS.Line);
			}
		}
		else {
			SetState(LobbyState.Friends);
		}
	}
	
	/// <summary>
	/// Acts only on a double tap of the first touch while the ranking list is active, scrolling to
	/// the top entry over 0.4 s.
	/// </summary>
	private void OnTopButtonDoubleClicked() {
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).tapCount == 2 && _rankingList.gameObject.active) {
				_rankingList.ScrollToItem(0, 0.4f);
			}
		}
	}
	
	/////////////////////////////////
	[SerializeField] public string _status;
	[SerializeField] private ItemShop	_itemPurchasing;
	
	public List<IReaction> startupSequence { get { return _startupSequence; } }
	
	/// <summary>
	/// Parks a component under _popups and deactivates its whole object tree.
	/// </summary>
	private void Hide(Component c) {
		c.transform.parent = _popups;
		c.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The reply is accepted only while the head of the queue is WaitForMainPlay. Otherwise it is
	/// treated as a repeat, and an empty queue throws and is caught. With items enabled,
	/// NormalItemSelection goes ahead of StartupRequest, so reacting the head opens the item panel.
	/// Without items, StartupRequest is the head and the start request goes out at once.
	/// </summary>
	private void OnMainPlayStart_V2(XXP_LINEPANGPANG_V2_MainPlayStartToC msg) {
		try {
			if (startupSequence[0] is WaitForMainPlay) {
				startupSequence.Clear();
			}
			else {
				Logger.LogWarning("already step in 'mainplay'");
				return;
			}
		}
		catch (Exception ex) {
			Logger.LogWarning(ex.StackTrace);
			Logger.LogError(ex.Message);
			return;
		}
		
		Logger.Log("XXP_LINEPANGPANG_V2_MainPlayStartToC");
		
		if (msg.enableGameItem) {
			Logger.Log("item enabled");
			if (!gameObject.active) { 
				SwitchToLobby();
			}
			controller.itemEnabled = true;
			itemPurchasing.SetInventory(msg.inventory);
			startupSequence.Add(new NormalItemSelection());
		}
		else {
			Logger.LogWarning("item disabled");
		}
		startupSequence.Add(new StartupRequest());
		startupSequence[0].React(this);
	}
	
	/////////////////////////////
	private void OnRankingResult(XXP_LINEPANGPANG_SinglePlayRankingResultToC msg) {
		Logger.LogWarning("XXP_LINEPANGPANG_SinglePlayRankingResultToC");
		_result.SetInfo(msg);
	}
	
	/// <summary>
	/// With no joined lobby and nothing pending, it reconnects instead. Each press reacts the head
	/// step. Example: an empty queue gets InitialStatus, which sends MainPlayStartToS and leaves
	/// [WaitForMainPlay], and a second press within 3 seconds does nothing.
	/// </summary>
	public void OnPlayButtonClicked() {		
		if (caramel.joinedLobby == null && !waiting) {
			RetryConnect();
			return;
		}
			
		Speaker.instance.Play(SoundTags.PlayButton);
		
		if (startupSequence.Count == 0) {
			startupSequence.Add(new InitialStatus());
		}
		
		IReaction firstReact = startupSequence[0];
		firstReact.React(this);
		Logger.Log(firstReact.ToString());
	}
	
	/// <summary>
	/// fallingCompleted hides the item panel, empties the ranking list, switches to the game, and
	/// sets hearts when msg is given. With the ranking list or item shop showing, the hearts fall
	/// first. With the result showing, a heart radiates from its restart button first. Otherwise
	/// StageControl radiates a heart and hearts are set from msg.hp, which needs a non-null msg.
	/// </summary>
	private void StartGameImmediately(XXP_LINEPANGPANG_V3_SinglePlayStartToC msg = null) {
		Logger.LogWarning("StartGameImmediately");
		
		waiting = false;		
		var fallingCompleted = new Action(delegate {
			HideItemPannel();
			_rankingList.ClearList(true);
			SwitchToGame();
			if (msg != null) {
				_hearts.SetHearts(msg.hp, msg.remainSec);
			}
		});
		
		if (_rankingList.gameObject.active || itemPurchasing.gameObject.active) {
			_hearts.Fall(fallingCompleted);
		}
		else if (_result.gameObject.active) {
			StartCoroutine(_RadiateHeart(_result._restartButton.transform, delegate {
				fallingCompleted();
				_result.OnRestartResponse(false);
			}));
		}
		else {				
			StageControl.instance.RadiateHeart();
			_hearts.SetHearts(msg.hp);
		}
	}
	
	/// <summary>
	/// The item shop moves under _mainBoard. It is initialized when no item flags are set, and only
	/// its spin items are reset otherwise. The ranking list is parked in _popups and hidden until
	/// HideItemPannel puts it back.
	/// </summary>
	private void ShowItemPannel() {
		Transform trans = itemPurchasing.transform;
		trans.parent = _mainBoard.transform;
		trans.localPosition = new Vector3(-9, 0, -1);
		trans.gameObject.SetActiveRecursively(true);
		
		if (ItemShop.items == CalvirixItem.None) {
			itemPurchasing.Initialize();
		}
		else {
			itemPurchasing.ResetSpinItems();
		}
		
		_result.OnRestartResponse(true);
		
		_rankingList.transform.parent = _popups;
		_rankingList.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Reverses ShowItemPannel: the ranking list returns under _mainBoard at the same spot SetState
	/// uses, and the item shop goes back to _popups. The ranking list is not reactivated here.
	/// </summary>
	private void HideItemPannel() {
		_rankingList.transform.parent = _mainBoard.transform;
		_rankingList.transform.localPosition = new Vector3(-5, -55, -1);
		
		itemPurchasing.transform.parent = _popups;
		if (itemPurchasing.gameObject.active) {
			itemPurchasing.gameObject.SetActiveRecursively(false);
		}	 
	}
	
	/// <summary>
	/// Opens on the Main screen, attached to the Main state object at (320, -480, -20).
	/// </summary>
	private void ShowHeartRefillPopup() {
		SetState(LobbyState.Main);
		_heartRefill.gameObject.SetActiveRecursively(true);
		_heartRefill.transform.parent = _states[(int)LobbyState.Main].transform;
		_heartRefill.transform.localPosition = new Vector3(320, -480, -20);
	}
	
	/// <summary>
	/// Mail entries are dropped before returning to Main so their assets can be unloaded.
	/// </summary>
	private void OnCloseMessageButtonClicked() {
		Speaker.instance.Play(SoundTags.Close);
		_messages._messageList.ClearList(true);
		
		SetState(LobbyState.Main);
		UnityEngine.Resources.UnloadUnusedAssets();
	}
	
	private void OnCloseSettingButtonClicked() {
		Speaker.instance.Play(SoundTags.Close);
		
		SetState(LobbyState.Main);
	}
	
	private void OnCloseShopButtonClicked() {
		Speaker.instance.Play(SoundTags.Close);
		
		SetState(LobbyState.Main);
	}
	
	/// <summary>
	/// state is saved before SetState(Main) overwrites it. Closing a share screen puts the result
	/// panel (preObj) back onto the Main state object and calls SetMask with the "Result" layer bit
	/// and its complement: layer 9 gives 512.
	/// </summary>
	private void OnCloseFriendsButtonClicked() {
		StopAllCoroutines();
		Speaker.instance.Play(SoundTags.Close);
		
		_friendList.ClearList(true);
		var closedState = state;
		SetState(LobbyState.Main);
		if (closedState == LobbyState.ShareScore || closedState == LobbyState.ShareLevelup) {
			_friendList.preObj.transform.parent = _states[(int)LobbyState.Main].transform; // Main Board
			_friendList.preObj.transform.localPosition = new Vector3(320, -480, -50);
			_friendList.preObj.SetActiveRecursively(true);
			
			var toMask = 1 << LayerMask.NameToLayer("Result");
			SetMask(toMask, ~toMask);
		}
		
		UnityEngine.Resources.UnloadUnusedAssets();
	}
	
	private void OnCloseInvitationGuideButtonClicked() {
	}
	
	/// <summary>
	/// Opens the shop state, then selects the heart tab on the ShopControl of that state object.
	/// </summary>
	public void OnHeartPlusButtonClicked() {
		SetState(LobbyState.Shop);
		Speaker.instance.Play(SoundTags.Button);
		
		var shopControl = _states[(int)(LobbyState.Shop)].GetComponent<ShopControl>();
		shopControl.OnHeartTabClicked();
	}
	
	/// <summary>
	/// Same as the heart button but selects the ruby tab. This is also the callback of the
	/// not-enough-rubies dialogs.
	/// </summary>
	public void OnRubyPlusButtonClicked() {
		Logger.LogWarning("on ruby plus button clicked");
		
		SetState(LobbyState.Shop);
		Speaker.instance.Play(SoundTags.Button);
		
		var shopControl = _states[(int)(LobbyState.Shop)].GetComponent<ShopControl>();
		shopControl.OnRubyTabClicked();
	}
	
	/// <summary>
	/// Opens the shop state and passes the recipient's user number to its ShopControl.
	/// </summary>
	public void OnGiftButtonClicked(Int64 userNo) {
		SetState(LobbyState.Shop);
		
		var shopControl = _states[(int)(LobbyState.Shop)].GetComponent<ShopControl>();
		shopControl.OnGiftButtonClicked(userNo);
	}
	
	/// <summary>
	/// Reconnects when no lobby is joined, but the messages screen opens either way.
	/// </summary>
	private void OnMessageButtonClicked() {
		Speaker.instance.Play(SoundTags.Button);
		
		if (caramel.joinedLobby == null) {
			RetryConnect();
		}
		
		SetState(LobbyState.Messages);
	}
	
	private void OnSettingButtonClicked() {
		Speaker.instance.Play(SoundTags.Button);
		
		SetState(LobbyState.Settings);
	}
	
	private void OnRubyGiftButtonClicked() {
		Logger.LogWarning("onrubygiftbuttonclicked");
		
		// The Gift state makes SetState open the gift send panel.
		SetState(LobbyState.Gift);
		Speaker.instance.Play(SoundTags.Button);
	}
	
	/// <summary>
	/// Clearing startupSequence drops any pending startup steps, so the next play press starts
	/// again from InitialStatus. Rankings are re-requested only when the list is empty.
	/// </summary>
	private void OnBackButtonClicked() {
		Speaker.instance.Play(SoundTags.Button);
		
		startupSequence.Clear();
		HideItemPannel();
		
		if (caramel.joinedLobby == null) {
			RetryConnect();
		}
		else {
			if (_rankingList.Count == 0) {
				RequestRanking();
			}
			SetState(LobbyState.Main);
		}
	}
	
	/// <summary>
	/// Levels below 7 are stopped here with the same dialog the server's level error uses: level 6
	/// is blocked, level 7 sends DailyBonusInfoToS.
	/// </summary>
	public void OnDailyBonusButtonClicked() {
		if (level < 7) {
			ShowOkayDialog(string.Format(desc.DailyBonusLevelLimit, 7));
			return;
		}
		
		Logger.Log("OnDailyBonusButtonClicked");
		LobbyRelay(
			MakeMessage(typeof(XXP_LINEPANGPANG_V3_DailyBonusInfoToS),
						"userNo", (Int64)caramel.user._number
			)
		);
	}
}
