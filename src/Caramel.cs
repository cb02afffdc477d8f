using System;
using System.Collections.Generic;
using UnityEngine;
using XDR;

/// <summary>
/// The session: the login ticket, the user, the lobbies and the one joined, the last error,
/// and flavors (named states that come and go). CaramelController raises the events; behaviours
/// add their handlers to the public delegate fields.
/// </summary>
public class Caramel : MonoBehaviour {
  public enum SNS {
    Line,
  }
  /// <summary>
  /// The names are the error words a login record may carry.
  /// </summary>
  public enum Error {
    None,
    Refused,
    Disconnected,
    NotJoined,
  }
  public enum Domain {
    Caramel,
    SILOS,
    NOMAD,
  }

  public static Caramel instance { get; private set; }

  public Action<string> OnLogin;
  public Action OnUpdateLobbies;
  public Action<Lobby> OnJoinLobby;
  public Action<IMessage[]> OnRelayLobby;
  public Action<Flavor> OnFlavor;
  public Action<string> OnPurchase;

  public CaramelController _controller;
  public string ticket;
  public int _error = 0;
  public Domain _errorDomain = Domain.Caramel;
  public string _errorDescription = string.Empty;
  public string _errorMessage = string.Empty;

  private User _user = new User();
  private Table<uint, Lobby> _lobbies = new Table<uint, Lobby>();
  private Table<ulong, User> _users = new Table<ulong, User>();
  private Table<string, Flavor> _flavors = new Table<string, Flavor>();
  private XLO.Client.XLO _xlo = new XLO.Client.XLO();
  private List<SNS> _signins = new List<SNS>();
  public SNS _login;

  public User user { get { return _user; } }
  public Table<uint, Lobby> lobbies { get { return _lobbies; } }
  public Lobby joinedLobby { get; internal set; }
  /// <summary>
  /// Nothing in the game joins a room, so this stays null.
  /// </summary>
  public Room joinedRoom { get; internal set; }
  public XLO.Client.XLO xlo { get { return _xlo; } }
  public CaramelController controller { get { return _controller; } }
  public bool noError { get { return _error == 0; } }

  /// <summary>
  /// Add CaramelController to the object before Caramel, or set _controller.
  /// </summary>
  void Awake() {
    instance = this;
    if (!_controller) { _controller = GetComponent<CaramelController>(); }
  }

  public bool HasFlavor(string name) { return _flavors.ContainsKey(name); }

  public Flavor GetFlavor(string name) { return _flavors[name]; }

  /// <summary>
  /// Adds the flavor, or adds the values to the one present, then tells OnFlavor. The arguments
  /// are key, value pairs.
  /// </summary>
  public void AddFlavor(string name, params object[] keyValues) {
    Flavor flavor = _flavors[name];
    if (null == flavor) { _flavors[name] = flavor = new Flavor(name); }
    for (int i = 0; i + 1 < keyValues.Length; i += 2) {
      flavor[(string)keyValues[i]] = keyValues[i + 1];
    }
    if (null != OnFlavor) { OnFlavor(flavor); }
  }

  /// <summary>
  /// The flavor is gone when OnFlavor hears of it the last time.
  /// </summary>
  public void RemoveFlavor(string name) {
    Flavor flavor = _flavors[name];
    if (null == flavor) { return; }
    _flavors.Remove(name);
    flavor.gone = true;
    if (null != OnFlavor) { OnFlavor(flavor); }
  }

  public void LoginAs(SNS sns) { _login = sns; }

  public void SigninAs(SNS sns) { if (!_signins.Contains(sns)) { _signins.Add(sns); } }

  public bool SignedinAs(SNS sns) { return _signins.Contains(sns); }

  /// <summary>
  /// The user with that number; one is made on first ask.
  /// </summary>
  public User UserWith(ulong number) {
    if (number == _user._number) { return _user; }
    User user = _users[number];
    if (null == user) { _users[number] = user = new User(number); }
    return user;
  }
}
