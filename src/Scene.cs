/// <summary>
/// A screen that CaramelBehaviour.SwitchToLobby and SwitchToGame turn on and off: the lobby and
/// the stage.
/// </summary>
public interface Scene {
  void OnActivated();
  void OnDeactivated();
}
