using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XDR;
using XLO.Client;

/// <summary>
/// Reaches what lies outside the game: the platform services (login, social sign-in, billing,
/// web) and the lobby service through Caramel's transport. Requests go out as message bytes; the
/// answers come on a later frame, when Update polls the transport, and reach Caramel's events.
/// </summary>
public class CaramelController : MonoBehaviour {
  public enum Address {
    Server,
    LCS,
    Photo,
  }
  public enum ServerZone {
    REAL,
    ALPHA,
  }

  public bool itemEnabled = false;
  public int _logLevel = 0;
  public string _clientVersion = string.Empty;
  public ServerZone _serverZone = ServerZone.REAL;
  public string _marketUrl = string.Empty;
  public bool _friendCheck = false;
  /// <summary>
  /// The login record fills these by Address; a redirected address keeps what it has.
  /// </summary>
  public Dictionary<Address, string> addresses = new Dictionary<Address, string>();
  public Dictionary<Address, int> ports = new Dictionary<Address, int>();
  public Dictionary<Address, string> uris = new Dictionary<Address, string>();
  public Dictionary<Address, bool> redirects = new Dictionary<Address, bool>() {
    { Address.Server, false }, { Address.LCS, false }, { Address.Photo, false },
  };

  /// <summary>
  /// Paid goods the server has not delivered yet: item code and recipient (0 for oneself).
  /// </summary>
  private List<KeyValuePair<string, ulong>> _undelivered = new List<KeyValuePair<string, ulong>>();

  private Caramel caramel { get { return Caramel.instance; } }

  /// <summary>
  /// In a scene with a lobby, the lobby opens at its title once every Start has run.
  /// </summary>
  void Start() {
    if (LobbyControl.instance) { Invoke("OpenLobby", 0); }
  }

  void OpenLobby() { CaramelBehaviour.SwitchToLobby(LobbyState.Title); }

  void Update() { caramel.xlo.Poll(); }

  #region Platform
  /// <summary>
  /// The store login answers a login record; Sugar.Parse takes the ticket and the addresses from
  /// it. The transport connects to the server address with the ticket, and once the lobby service
  /// has answered with the user, OnLogin gets the ticket. A failure asks whether to retry.
  /// </summary>
  public void LaunchLogin() {
    caramel.AddFlavor("Logging.In");
    StartCoroutine(_Login());
  }

  IEnumerator _Login() {
    yield return null;
    Sugar.Parse(Platform.StoreLogin.Login());
    int port;
    ports.TryGetValue(Address.Server, out port);
    if (!caramel.noError) {
      OnConnect(null);
    }
    else if (!caramel.xlo.Connect(addresses[Address.Server], port, caramel.ticket, OnConnect)) {
      Fail(Caramel.Error.Disconnected);
      OnConnect(null);
    }
  }

  void OnConnect(LobbyUser user) {
    caramel.RemoveFlavor("Logging.In");
    if (null != user) { caramel.user.SetInfo(user); }
    else if (caramel.noError) { Fail(Caramel.Error.Refused); }
    if (!caramel.noError) {
      CaramelBehaviour.ShowRetryConnectQuestion();
      return;
    }
    if (null != caramel.OnLogin) { caramel.OnLogin(caramel.ticket); }
  }

  /// <summary>
  /// "Loading.Social" stays while the sign-in runs and is gone when it answers.
  /// </summary>
  public void LaunchSignin(Caramel.SNS sns) {
    caramel.AddFlavor("Loading.Social");
    StartCoroutine(_Signin(sns));
  }

  IEnumerator _Signin(Caramel.SNS sns) {
    yield return null;
    if (Platform.SocialSignin.Signin(sns.ToString())) { caramel.SigninAs(sns); }
    caramel.RemoveFlavor("Loading.Social");
  }

  public void LaunchPurchase(string itemCode) { LaunchPurchase(itemCode, 0); }

  /// <summary>
  /// "Purchasing.InApp" holds the recipient while billing runs. Paid goods reach OnPurchase and
  /// then the server, which delivers them; unpaid ones end in a notice.
  /// </summary>
  public void LaunchPurchase(string itemCode, ulong recipient) {
    caramel.AddFlavor("Purchasing.InApp", "Recipient", recipient);
    StartCoroutine(_Purchase(itemCode, recipient));
  }

  IEnumerator _Purchase(string itemCode, ulong recipient) {
    yield return null;
    if (XInAppGoogle.Billing.Purchase(itemCode)) {
      _undelivered.Add(new KeyValuePair<string, ulong>(itemCode, recipient));
      if (null != caramel.OnPurchase) { caramel.OnPurchase(itemCode); }
      XShopDeliver();
    }
    else {
      CaramelBehaviour.ShowOkayDialog(desc.PurchaseFailed);
    }
    caramel.RemoveFlavor("Purchasing.InApp");
  }

  public void LaunchWeb(string title, string url) { Platform.Web.Launch(title, url); }
  #endregion

  #region Lobby service
  /// <summary>
  /// Fills caramel.lobbies with the lobbies of the type, then OnUpdateLobbies.
  /// </summary>
  public void XLobbyList(uint lobbyType) {
    caramel._error = 0;
    if (!caramel.xlo.List(lobbyType, OnLobbyList)) { Fail(Caramel.Error.Disconnected); }
  }

  void OnLobbyList(uint[] ids) {
    Table<uint, Lobby> known = new Table<uint, Lobby>(caramel.lobbies);
    caramel.lobbies.Clear();
    foreach (uint id in ids) { caramel.lobbies[id] = known[id] ?? new Lobby(id); }
    if (null != caramel.OnUpdateLobbies) { caramel.OnUpdateLobbies(); }
  }

  /// <summary>
  /// Joins with the extra messages. The answer brings the lobby's extras and the user's own info;
  /// then the lobby is caramel.joinedLobby and OnJoinLobby gets it. A refused join forgets the last
  /// lobby and asks whether to retry, so that the retry picks a served one.
  /// </summary>
  public void XLobbyJoin(uint lobbyId, params IMessage[] extras) {
    caramel._error = 0;
    byte[][] bytes = Array.ConvertAll(extras, Registry.Save);
    Action<byte[][], LobbyUser> joined = delegate(byte[][] lobbyExtras, LobbyUser member) { OnJoin(lobbyId, lobbyExtras, member); };
    if (!caramel.xlo.Join(lobbyId, bytes, joined)) { Fail(Caramel.Error.Disconnected); }
  }

  void OnJoin(uint lobbyId, byte[][] extras, LobbyUser member) {
    if (null == extras) {
      Fail(Caramel.Error.Refused);
      LastLobby.Flush();
      CaramelBehaviour.ShowRetryConnectQuestion();
      return;
    }
    Lobby lobby = caramel.lobbies[lobbyId];
    if (null == lobby) { caramel.lobbies[lobbyId] = lobby = new Lobby(lobbyId); }
    foreach (IMessage msg in Load(extras)) { lobby._extras[msg.GetID()] = msg; }
    caramel.user.SetInfo(member);
    caramel.user.SetExtras(Load(member.extras));
    caramel.joinedLobby = lobby;
    CaramelBehaviour.waiting = false;
    caramel.RemoveFlavor("Disconnected.Lobby");
    if (null != caramel.OnJoinLobby) { caramel.OnJoinLobby(lobby); }
  }

  /// <summary>
  /// Sends the message to the joined lobby; the replies reach OnRelayLobby.
  /// </summary>
  public void XLobbyRelay(IMessage msg) {
    caramel._error = 0;
    if (!caramel.xlo.Relay(caramel.joinedLobby._id, Registry.Save(msg), OnRelay)) { Fail(Caramel.Error.Disconnected); }
  }

  void OnRelay(byte[][] replies) {
    if (null != caramel.OnRelayLobby) { caramel.OnRelayLobby(Load(replies)); }
  }

  /// <summary>
  /// Nothing joins a room, so there is none to relay to.
  /// </summary>
  public void XRoomRelay(IMessage msg) { Fail(Caramel.Error.NotJoined); }

  /// <summary>
  /// Hands the paid goods to the server, which answers with what it delivered. Goods that cannot
  /// be handed over wait for the next call.
  /// </summary>
  public void XShopDeliver() {
    KeyValuePair<string, ulong>[] goods = _undelivered.ToArray();
    _undelivered.Clear();
    foreach (KeyValuePair<string, ulong> item in goods) {
      if (!caramel.xlo.Deliver(item.Key, item.Value, OnRelay)) {
        _undelivered.Add(item);
        ++Bootstrap._retryDeliverCnt;
      }
    }
  }

  /// <summary>
  /// "Listing.Friend" stays until the friends' infos are in their Users.
  /// </summary>
  public void XFriendList(int offset, int count) {
    caramel._error = 0;
    caramel.AddFlavor("Listing.Friend");
    if (!caramel.xlo.FriendList(offset, count, OnFriendList)) { Fail(Caramel.Error.Disconnected); }
  }

  void OnFriendList(LobbyUser[] friends) {
    foreach (LobbyUser friend in friends) {
      User user = caramel.UserWith(friend.userNo);
      user.SetInfo(friend);
      user.SetExtras(Load(friend.extras));
    }
    caramel.RemoveFlavor("Listing.Friend");
  }
  #endregion

  private static IMessage[] Load(byte[][] bytes) {
    return Array.ConvertAll(bytes, delegate(byte[] b) { return Registry.Load(new BinaryReader(new MemoryStream(b))); });
  }

  /// <summary>
  /// A lost connection also leaves the lobby and adds "Disconnected.Lobby".
  /// </summary>
  private void Fail(Caramel.Error error) {
    caramel._error = (int)error;
    caramel._errorDomain = Caramel.Domain.Caramel;
    caramel._errorMessage = error.ToString();
    if (Caramel.Error.Disconnected == error) {
      caramel.joinedLobby = null;
      caramel.AddFlavor("Disconnected.Lobby");
    }
    Logger.LogError("caramel: " + error);
  }
}
