/// <summary>
/// The lobby's login progress. The value indexes LobbyControl._login.
/// </summary>
public enum LoginState {
  Not,
  Trying,
  Succeeded,
}
