/*
 * Client-side record of one player, filled from lobby or room user objects and from extra
 * messages. Its accessors apply display overrides and privacy flags. SetInfo copies the basic
 * identity and keeps the source object. SetExtras stores every extra message by ID and copies
 * profile fields from the three message types it recognizes.
 */
using System;
using XLO.Client;

public class User {
  public string _id = string.Empty;
  public ulong _number = 0;
  public string _alias = string.Empty;
  public string _nick = string.Empty;
  public string _moniker = string.Empty;
  public bool _genderPublic = false;
  /// <summary>
  /// Stays Male until SetInfo or a friend message sets it.
  /// </summary>
  public Gender _gender = Gender.Male;
  public bool _agePublic = false;
  public int _age = 0;
  public string _comment = string.Empty;
  public string _photo;
  public string _title = string.Empty;

  public bool _online = false;
  public bool _friend = false;
  /// <summary>
  /// The flags combine, so Game | Block is 5.
  /// </summary>
  public Mate _mate = Mate.None;

  public int _level = 0;
  public long _rating = 0;
  public long _coin = 0;
  public int _ping = 0;

  public ILobbyUser _lobby = null;
  public IRoomUser _room = null;

  /// <summary>
  /// Keyed by message ID, so a later message with the same ID replaces the earlier one.
  /// </summary>
  public Table<int, XDR.IMessage> _extras = new Table<int, XDR.IMessage>();

  /// <summary>
  /// The enum values differ from the codes in the user info: code 1 maps to Male (0), 2 to Female
  /// (1), and anything else to NonPublic (-1).
  /// </summary>
  public enum Gender {
    NonPublic = -1,
    Male,
    Female,
  }
  [Flags]
  public enum Mate {
    None = 0,
    Game = 1 << 0,
    Play = 1 << 1,
    Block = 1 << 2,
  }

  public User() { }

  public User(ulong number) { _number = number; }

  public User(ILobbyUser userInfo) { SetInfo(userInfo); }

  public User(IRoomUser userInfo) { SetInfo(userInfo); }

  /// <summary>
  /// A single shared instance, so any change to its fields is seen by everyone who holds it.
  /// </summary>
  public static User _empty = new User();

  /// <summary>
  /// A non-empty _alias or _moniker takes priority over the id or nick. Gender reports NonPublic
  /// and age reports -1 unless the matching public flag is set.
  /// </summary>
  public string id { get { return (0 < _alias.Length) ? _alias : _id; } }
  public string nick { get { return (0 < _moniker.Length) ? _moniker : _nick; } }
  public Gender gender { get { return _genderPublic ? _gender : Gender.NonPublic; } }
  public int age { get { return _agePublic ? _age : -1; } }
  public string photo { get { return _photo; } }

  public void SetInfo(ILobbyUser userInfo) {
    _number = userInfo.GetUserNo();
    _id = userInfo.GetId();
    _nick = userInfo.GetNick();
    switch ((int)userInfo.GetGender()) {
    case 1: _gender = Gender.Male; break;
    case 2: _gender = Gender.Female; break;
    default: _gender = Gender.NonPublic; break;
    }
    _age = (int)userInfo.GetAge();
    _lobby = userInfo;
  }

  public void SetInfo(IRoomUser userInfo) {
    _number = userInfo.GetUserNo();
    _id = userInfo.GetId();
    _nick = userInfo.GetNick();
    switch ((int)userInfo.GetGender()) {
    case 1: _gender = Gender.Male; break;
    case 2: _gender = Gender.Female; break;
    default: _gender = Gender.NonPublic; break;
    }
    _age = (int)userInfo.GetAge();
    _room = userInfo;
  }

  public void SetExtras(XDR.IMessage[] extraInfos) {
    // A null array is ignored, and so are null entries inside it.
    if (null == extraInfos) { return; }
    foreach (XDR.IMessage message in extraInfos) {
      if (null == message) { continue; }
      _extras[message.GetID()] = message;
      switch (message.GetID()) {
      case _LBBY_MemberInfo.nMsgID: {
        _LBBY_MemberInfo info = (_LBBY_MemberInfo)message;
        _genderPublic = info.bShowSex;
        _agePublic = info.bShowAge;
        _comment = (null != info.strToday) ? info.strToday : string.Empty;
        _title = (null != info.strLevel) ? info.strLevel : string.Empty;
        _level = info.nLevel;
        _rating = info.llRating;
        CaramelBehaviour.LOG(1, "_LBBY_MemberInfo,nick={0},comment={1},gender={2},age={3}", _nick, _comment, _genderPublic, _agePublic);
      } break;
      case _ROOM_MemberInfo.nMsgID: {
        // Room member info sets the same fields as lobby member info, but without the log line.
        _ROOM_MemberInfo info = (_ROOM_MemberInfo)message;
        _genderPublic = info.bShowSex;
        _agePublic = info.bShowAge;
        _comment = (null != info.strToday) ? info.strToday : string.Empty;
        _title = (null != info.strLevel) ? info.strLevel : string.Empty;
        _level = info.nLevel;
        _rating = info.llRating;
      } break;
      case _COMM_FriendInfo.nMsgID: {
        // Friend info overwrites the nick, gender and age, records the online flag and marks the
        // user as a friend. It leaves the public flags unchanged.
        _COMM_FriendInfo info = (_COMM_FriendInfo)message;
        _nick = info.strNickName;
        switch ((int)info.nGender) {
        case 1: _gender = Gender.Male; break;
        case 2: _gender = Gender.Female; break;
        default: _gender = Gender.NonPublic; break;
        }
        _age = info.nAge;
        _online = info.bOnline;
        _friend = true;
        _comment = (null != info.strTodayWord) ? info.strTodayWord : string.Empty;
      } break;
      }
    }
  }
}
