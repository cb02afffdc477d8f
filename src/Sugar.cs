/*
 * Decodes a server reply string one character at a time through a state machine and writes what it
 * finds into the shared Caramel instance and its controller. In the Initial state, a '1', '2' or
 * '3' starts a login, user or promotion record, and any other character is skipped, so several
 * records can follow one another. Numbers are runs of hexadecimal digits, words are runs of
 * letters and underscores, and strings are a hex length followed by that many characters. Each run
 * ends on one character that is consumed and not otherwise read. The returned array holds one User
 * per user record, or five slots once a promotion record starts.
 */
using System;
using UnityEngine;

public class Sugar {
  /// <summary>
  /// There is one state per field, in the order the fields arrive. Each Length state comes before
  /// the state that collects that many characters.
  /// </summary>
  private enum State {
    Initial,
    Login,
    LoginError,
    LoginErrorCode,
    LoginTicketLength,
    LoginTicket,
    LoginDescriptionLength,
    LoginDescription,
    LoginServerLength,
    LoginServer,
    LoginLCSLength,
    LoginLCS,
    LoginPhotoLength,
    LoginPhoto,
    LoginSocial,
    LoginLock,
    User,
    UserErrorCode,
    UserNumber,
    UserNickLength,
    UserNick,
    UserCommentLength,
    UserComment,
    UserPhoto,
    UserGender,
    UserAge,
    UserFriend,
    Promotion,
    PromotionErrorCode,
    PromotionID,
    PromotionImageType,
    PromotionImageLength,
    PromotionImage,
    PromotionTooltipLength,
    PromotionTooltip,
    PromotionRewardLength,
    PromotionReward,
    PromotionRewardValue,
  };

  public static object[] Parse(string sugar) {
    object[] resultList = new object[0];

    Caramel caramel = Caramel.instance;
    CaramelController controller = caramel.controller;

    State state = State.Initial;
    // Every field reuses these accumulators: length holds hex numbers and string countdowns,
    // number holds the 64-bit user number, and value holds words and strings.
    int length = 0;
    long number = 0;
    string value = string.Empty;
    Action<CaramelController.Address, string> parseAddress = delegate(CaramelController.Address address, string url) {
      if (controller.redirects[address]) { return; }
      if (url.StartsWith("http://")) {
        url = url.Substring(7);
        controller.ports[address] = 80;
      }
      int colon = url.IndexOf(':');
      int slash = url.IndexOf('/');
      // The colon counts as a port separator only when it is past index 0 and comes before any
      // slash.
      if (0 < colon && (slash < 0 || colon < slash)) {
        controller.addresses[address] = url.Substring(0, colon);
        if (0 < slash) {
          int port;
          if (int.TryParse(url.Substring(colon + 1, slash - colon - 1), out port)) {
            controller.ports[address] = port;
          }
          controller.uris[address] = url.Substring(slash);
        }
        else {
          int port;
          if (int.TryParse(url.Substring(colon + 1), out port)) {
            controller.ports[address] = port;
          }
        }
      }
      else if (0 < slash) {
        controller.addresses[address] = url.Substring(0, slash);
        controller.uris[address] = url.Substring(slash);
      }
      else {
        controller.addresses[address] = url;
      }
    };
    foreach (char c in sugar) {
      switch (state) {
      case State.Initial:
        switch (c) {
        case '1': state = State.Login; break;
        case '2': state = State.User; break;
        case '3': state = State.Promotion; break;
        }
        break;

      #region Sign
      case State.Login: {
        // The character right after the tag is consumed without being read, and the first field
        // starts with the next character.
        value = string.Empty;
        state = State.LoginError;
        break;
      } case State.LoginError: {
        if (parseWord(c, ref value)) { break; }
        // A known Caramel.Error name sets that error in the Caramel domain. An unknown name sets
        // -1, which LoginDescription later turns into a version warning. An empty word clears the
        // error to 0.
        if (0 < value.Length) {
          int index = Array.IndexOf(Enum.GetNames(typeof(Caramel.Error)), value);
          if (0 <= index) {
            caramel._error = (int)Enum.GetValues(typeof(Caramel.Error)).GetValue(index);
            caramel._errorDomain = Caramel.Domain.Caramel;
            caramel._errorDescription = string.Empty;
            caramel._errorMessage = value;
          }
          else {
            caramel._error = -1;
          }
        }
        else {
          caramel._error = 0;
        }
        length = 0;
        state = State.LoginErrorCode;
        break;
      } case State.LoginErrorCode: {
        if (parseInt(c, ref length)) { break; }
        // A nonzero hex code overrides the error from the word and moves it to the SILOS domain.
        // Zero keeps what the word set.
        if (length != 0) {
          caramel._error = length;
          caramel._errorDomain = Caramel.Domain.SILOS;
        }
        length = 0;
        state = State.LoginTicketLength;
        break;
      } case State.LoginTicketLength: {
        if (parseInt(c, ref length)) { break; }
        // A zero length skips the string state entirely. The same pattern repeats for every
        // length-prefixed field below.
        if (0 != length) {
          value = string.Empty;
          state = State.LoginTicket;
        }
        else {
          state = State.LoginDescriptionLength;
        }
        break;
      } case State.LoginTicket: {
        // Pre-decrement counts the characters down. With length 3, three characters are appended
        // as length goes to 2, 1 and 0. The fourth character sees -1, stores the string and is
        // itself dropped.
        if (0 <= --length) { value += c; break; }
        caramel.ticket = value;
        length = 0;
        state = State.LoginDescriptionLength;
        break;
      } case State.LoginDescriptionLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.LoginDescription;
        }
        else {
          state = State.LoginServerLength;
        }
        break;
      } case State.LoginDescription: {
        if (0 <= --length) { value += c; break; }
        // An unknown error name (-1) becomes a version warning that carries this string as its
        // URL. With no error the string becomes the market URL. Otherwise it becomes the error
        // description and the message is cleared.
        if (caramel._error < 0) {
          caramel._error = 0;
          caramel.AddFlavor("Warning.Version", "URL", value);
          controller._marketUrl = value;
        }
        else if (caramel.noError) {
          controller._marketUrl = value;
        }
        else {
          caramel._errorDescription = value;
          caramel._errorMessage = string.Empty;
        }
        length = 0;
        state = State.LoginServerLength;
        break;
      } case State.LoginServerLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.LoginServer;
        }
        else {
          state = State.LoginLCSLength;
        }
        break;
      } case State.LoginServer: {
        if (0 <= --length) { value += c; break; }
        parseAddress(CaramelController.Address.Server, value);
        length = 0;
        state = State.LoginLCSLength;
        break;
      } case State.LoginLCSLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.LoginLCS;
        }
        else {
          state = State.LoginPhotoLength;
        }
        break;
      } case State.LoginLCS: {
        if (0 <= --length) { value += c; break; }
        parseAddress(CaramelController.Address.LCS, value);
        length = 0;
        state = State.LoginPhotoLength;
        break;
      } case State.LoginPhotoLength: {
        if (parseInt(c, ref length)) { break; }
        // A zero photo length ends the login record here, so no social or lock character is read.
        if (0 != length) {
          value = string.Empty;
          state = State.LoginPhoto;
        }
        else {
          state = State.Initial;
        }
        break;
      } case State.LoginPhoto: {
        if (0 <= --length) { value += c; break; }
        parseAddress(CaramelController.Address.Photo, value);
        state = State.LoginSocial;
        break;
      } case State.LoginSocial: {
        // One character selects the SNS. From 'G' upward it is a login only, with 'G' as value 0.
        // From '0' up to just below 'G' it is both login and sign-in. So 'H' logs in as 1, and '1'
        // logs in and signs in as 1. Characters below '0' do neither.
        if ('G' <= c) {
          caramel.LoginAs((Caramel.SNS)(c - 'G'));
        }
        else if ('0' <= c) {
          Caramel.SNS sns = (Caramel.SNS)(c - '0');
          caramel.LoginAs(sns);
          caramel.SigninAs(sns);
        }
        state = State.LoginLock;
        break;
      } case State.LoginLock: {
        // Only '1' disables the lock. Either way, this character ends the login record.
        switch (c) {
        case '1':
          caramel.xlo.DisableLock();
          break;
        }
        state = State.Initial;
        break;
      }
      #endregion

      #region Action
      case State.User: {
        // As with login, the character after the tag is skipped.
        length = 0;
        state = State.UserErrorCode;
        break;
      } case State.UserErrorCode: {
        if (parseInt(c, ref length)) { break; }
        // Unlike the login code, the user code is always written, so 0 clears any earlier error
        // and sets the NOMAD domain.
        caramel._error = length;
        caramel._errorDomain = Caramel.Domain.NOMAD;
        caramel._errorDescription = string.Empty;
        caramel._errorMessage = string.Empty;
        number = 0;
        state = State.UserNumber;
        break;
      } case State.UserNumber: {
        if (parseLong(c, ref number)) { break; }
        User user;
        // A zero user number means the signed-in user, and any other number looks the user up.
        // Each user record appends one entry, and the fields that follow edit that last entry.
        if (number != 0) {
          user = caramel.UserWith((ulong)number);
        }
        else {
          user = caramel.user;
        }
        Array.Resize(ref resultList, resultList.Length + 1);
        resultList[resultList.Length - 1] = user;
        length = 0;
        state = State.UserNickLength;
        break;
      } case State.UserNickLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.UserNick;
        }
        else {
          state = State.UserCommentLength;
        }
        break;
      } case State.UserNick: {
        if (0 <= --length) { value += c; break; }
        ((User)resultList[resultList.Length - 1])._nick = value;
        caramel.AddFlavor("Changed.Nick");
        length = 0;
        state = State.UserCommentLength;
        break;
      } case State.UserCommentLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.UserComment;
        }
        else {
          state = State.UserPhoto;
        }
        break;
      } case State.UserComment: {
        if (0 <= --length) { value += c; break; }
        ((User)resultList[resultList.Length - 1])._comment = value;
        caramel.AddFlavor("Changed.Comment");
        length = 0; state = State.UserPhoto;
        break;
      } case State.UserPhoto: {
        if (parseInt(c, ref length)) { break; }
        // Only the photo length is read, not the photo itself. A nonzero length raises
        // Changed.Photo, and the next character already belongs to the gender word.
        if (0 != length) {
          caramel.AddFlavor("Changed.Photo");
        }
        value = string.Empty;
        state = State.UserGender;
        break;
      } case State.UserGender: {
        if (parseWord(c, ref value)) { break; }
        if (0 < value.Length) {
          User user = (User)resultList[resultList.Length - 1];
          // Only the first letter counts: 't' makes the field public and any other letter makes it
          // private. An empty word leaves the field unchanged, and a flavor is raised only when
          // the value actually changes.
          bool publicBoolean = value[0] == 't';
          if (user._genderPublic != publicBoolean) {
            user._genderPublic = publicBoolean;
            caramel.AddFlavor("Changed.Gender");
          }
        }
        value = string.Empty;
        state = State.UserAge;
        break;
      } case State.UserAge: {
        if (parseWord(c, ref value)) { break; }
        if (0 < value.Length) {
          User user = (User)resultList[resultList.Length - 1];
          bool publicBoolean = value[0] == 't';
          if (user._agePublic != publicBoolean) {
            user._agePublic = publicBoolean;
            caramel.AddFlavor("Changed.Age");
          }
        }
        length = 0;
        state = State.UserFriend;
        break;
      } case State.UserFriend: {
        if (parseInt(c, ref length)) { break; }
        // A nonzero value raises Changed.Friend. When friend checking is on and a lobby is joined,
        // it also calls XFriendList and sets Check on the Listing.Friend flavor if one exists.
        if (0 != length) {
          caramel.AddFlavor("Changed.Friend");
          if (controller._friendCheck && null != caramel.joinedLobby) {
            controller.XFriendList(0, 500);
            Flavor listing = caramel.GetFlavor("Listing.Friend");
            if (null != listing) {
              listing["Check"] = true;
            }
          }
        }
        state = State.Initial;
        break;
      }
      #endregion

      #region Advertisement
      case State.Promotion: {
        // A promotion turns the result into exactly five slots: ID, kind name, image URL, tooltip
        // and reward code. Earlier user entries are truncated or overwritten as these slots fill.
        Array.Resize(ref resultList, 5);
        length = 0;
        state = State.PromotionErrorCode;
        break;
      } case State.PromotionErrorCode: {
        if (parseInt(c, ref length)) { break; }
        // A nonzero error code returns the array as it stands, and the rest of the reply is not
        // read.
        if (0 != length) { return resultList; }
        length = 0;
        state = State.PromotionID;
        break;
      } case State.PromotionID: {
        if (parseInt(c, ref length)) { break; }
        resultList[0] = length;
        length = 0;
        state = State.PromotionImageType;
        break;
      } case State.PromotionImageType: {
        if (parseInt(c, ref length)) { break; }
        // Type 1 is a button and any other value is a banner. This name also serves as the flavor
        // name when there is no reward.
        resultList[1] = (1 == length) ? "Promoting.Button" : "Promoting.Banner";
        length = 0;
        state = State.PromotionImageLength;
        break;
      } case State.PromotionImageLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.PromotionImage;
        }
        else {
          resultList[2] = string.Empty;
          state = State.PromotionTooltipLength;
        }
        break;
      } case State.PromotionImage: {
        if (0 <= --length) { value += c; break; }
        resultList[2] = value;
        length = 0;
        state = State.PromotionTooltipLength;
        break;
      } case State.PromotionTooltipLength: {
        if (parseInt(c, ref length)) { break; }
        if (0 != length) {
          value = string.Empty;
          state = State.PromotionTooltip;
        }
        else {
          resultList[3] = string.Empty;
          state = State.PromotionRewardLength;
        }
        break;
      } case State.PromotionTooltip: {
        if (0 <= --length) { value += c; break; }
        resultList[3] = value;
        length = 0;
        state = State.PromotionRewardLength;
        break;
      } case State.PromotionRewardLength: {
        if (parseInt(c, ref length)) { break; }
        // Without a reward, the promotion is published under its kind name. With a reward, the
        // reward code and a hex value are read first, and everything goes out as one
        // Promoting.Reward flavor that carries the kind.
        if (0 == length) {
          caramel.AddFlavor((string)resultList[1], "ID", resultList[0], "URL", resultList[2], "Tooltip", resultList[3]);
          state = State.Initial;
          break;
        }
        value = string.Empty;
        state = State.PromotionReward;
        break;
      } case State.PromotionReward: {
        if (0 <= --length) { value += c; break; }
        resultList[4] = value;
        length = 0;
        state = State.PromotionRewardValue;
        break;
      } case State.PromotionRewardValue: {
        if (parseInt(c, ref length)) { break; }
        // The last slot is index 4, which holds the reward code stored just before.
        caramel.AddFlavor("Promoting.Reward", "ID", resultList[0], "Kind", resultList[1], "URL", resultList[2], "Tooltip", resultList[3], "Code", resultList[resultList.Length - 1], "Value", length);
        state = State.Initial;
        break;
      }
      #endregion

      }
    }

    // If the input ends in the middle of a record, a string still being collected is not stored
    // and that record's flavor is not raised.
    return resultList;
  }

  /// <summary>
  /// Adds one hex digit to value and returns true. For any other character it returns false and
  /// leaves value unchanged. Example: '1' then 'F' gives 0*16+1 = 1, then 1*16+15 = 31.
  /// </summary>
  private static bool parseInt(char c, ref int value) {
    if ('0' <= c && c <= '9') {
      value *= 16;
      value += c - '0';
      return true;
    }
    if ('A' <= c && c <= 'F') {
      value *= 16;
      value += c - 'A' + 10;
      return true;
    }
    if ('a' <= c && c <= 'f') {
      value *= 16;
      value += c - 'a' + 10;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Does the same hex accumulation as parseInt but on a long, for the user number.
  /// </summary>
  private static bool parseLong(char c, ref long value) {
    if ('0' <= c && c <= '9') {
      value *= 16;
      value += c - '0';
      return true;
    }
    if ('A' <= c && c <= 'F') {
      value *= 16;
      value += c - 'A' + 10;
      return true;
    }
    if ('a' <= c && c <= 'f') {
      value *= 16;
      value += c - 'a' + 10;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Appends ASCII letters and underscores, so digits or any other character end the word.
  /// </summary>
  private static bool parseWord(char c, ref string value) {
    if ('A' <= c && c <= 'Z' || 'a' <= c && c <= 'z' || '_' == c) {
      value += c;
      return true;
    }
    return false;
  }
}
