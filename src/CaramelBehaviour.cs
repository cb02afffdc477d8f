using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using XDR;

/// <summary>
/// Base of the game's behaviours. The helpers are static, so nested classes and plain components
/// reach the session, the relay queue, the dialogs and the scene switch as well.
/// </summary>
public class CaramelBehaviour : MonoBehaviour {
  public static Caramel caramel { get { return Caramel.instance; } }
  public static CaramelController controller { get { return caramel.controller; } }

  /// <summary>
  /// Set while RetryConnect is under way; joining a lobby clears it.
  /// </summary>
  public static bool waiting = false;

  private static int _playCount = 0;
  /// <summary>
  /// The lobby's play count; without a lobby, what the host set.
  /// </summary>
  public static int playCount {
    get { return LobbyControl.instance ? (int)LobbyControl.instance.playCount : _playCount; }
    set { _playCount = value; }
  }

  /// <summary>
  /// The root object above the lobby; null without a lobby.
  /// </summary>
  public static GameObject lobbyRoot { get { return RootOf(LobbyControl.instance); } }
  /// <summary>
  /// The root object above the stage; null without a stage.
  /// </summary>
  public static GameObject gameRoot { get { return RootOf(StageControl.instance); } }

  private static GameObject RootOf(Component component) {
    if (!component) { return null; }
    Transform root = component.transform;
    while (root.parent) { root = root.parent; }
    return root.gameObject;
  }

  private static Transform _walkingBrown;
  /// <summary>
  /// The walking figure shown while loading: the object named "loading", kept once found.
  /// </summary>
  public static Transform walkingBrown {
    get {
      if (!_walkingBrown) {
        GameObject loading = GameObject.Find("loading");
        if (loading) { _walkingBrown = loading.transform; }
      }
      return _walkingBrown;
    }
  }

  /// <summary>
  /// A new message of the type with its public fields set from name, value pairs.
  /// </summary>
  public static IMessage MakeMessage(Type type, params object[] fieldValuePairs) {
    IMessage msg = (IMessage)Activator.CreateInstance(type);
    for (int i = 0; i + 1 < fieldValuePairs.Length; i += 2) {
      FieldInfo field = type.GetField((string)fieldValuePairs[i]);
      field.SetValue(msg, fieldValuePairs[i + 1]);
    }
    return msg;
  }

  /// <summary>
  /// Queues the message on the scoreboard, whose Update sends it while a lobby is joined.
  /// </summary>
  public static void LobbyRelay(IMessage msg) { Scoreboard.instance.Relay(msg); }

  public static bool HasPendingMessage(Type type) {
    foreach (IMessage msg in Scoreboard.instance.pendingPackets) {
      if (type.IsInstanceOfType(msg)) { return true; }
    }
    return false;
  }

  public static void ShowOkayDialog(string message, Action onOkay = null, Action onCancel = null) {
    YesNoDialog.ShowOkay(message, onOkay, onCancel);
  }

  public static void ShowYesNoDialog(string message, Action onYes = null, Action onNo = null) {
    YesNoDialog.ShowYesNo(message, onYes, onNo);
  }

  public static void AddHandler(ref Action evt, Action handler) { evt += handler; }

  public static void AddHandler<T>(ref Action<T> evt, Action<T> handler) { evt += handler; }

  public static void RemoveHandler(ref Action evt, Action handler) { evt -= handler; }

  /// <summary>
  /// Also removes the wrapper that FlavorHandler added for the handler.
  /// </summary>
  public static void RemoveHandler<T>(ref Action<T> evt, Action<T> handler) {
    evt -= handler;
    Delegate wrapper;
    if (_wrappers.TryGetValue(handler, out wrapper)) {
      evt -= (Action<T>)wrapper;
      _wrappers.Remove(handler);
    }
  }

  private static Dictionary<Delegate, Delegate> _wrappers = new Dictionary<Delegate, Delegate>();
  /// <summary>
  /// The handler hears only of the flavors with that name.
  /// </summary>
  public static void FlavorHandler(ref Action<Flavor> evt, Action<Flavor> handler, string flavorName) {
    Action<Flavor> wrapper = delegate(Flavor flavor) {
      if (flavor._name == flavorName) { handler(flavor); }
    };
    _wrappers[handler] = wrapper;
    evt += wrapper;
  }

  public static void SwitchToLobby() { Switch(StageControl.instance, LobbyControl.instance); }

  public static void SwitchToLobby(LobbyState state) {
    SwitchToLobby();
    if (LobbyControl.instance) { LobbyControl.instance.SetState(state); }
  }

  /// <summary>
  /// The game root goes on first, so the stage can start before StageControl waits for it.
  /// </summary>
  public static void SwitchToGame() {
    if (gameRoot) { gameRoot.SetActiveRecursively(true); }
    Switch(LobbyControl.instance, StageControl.instance);
  }

  private static void Switch(Scene from, Scene to) {
    if (null != from) { from.OnDeactivated(); }
    if (null != to) { to.OnActivated(); }
  }

  /// <summary>
  /// The first UI camera's input mask loses the layers of fromMask and gains those of toMask.
  /// Cameras keep drawing what they drew.
  /// </summary>
  public static void SetMask(int toMask, int fromMask) {
    EZCameraSettings settings = UIManager.instance.uiCameras[0];
    settings.mask = ((int)settings.mask & ~fromMask) | toMask;
  }

  public static void SetMask(int mask) { SetMask(mask, 0); }

  public static void ResetMask(int mask) { SetMask(0, mask); }

  /// <summary>
  /// Puts the object offset units along z in front of the first UI camera, keeping x and y.
  /// </summary>
  public static void AdjustPosition(Transform target, float offset) {
    Vector3 pos = target.position;
    pos.z = UIManager.instance.uiCameras[0].camera.transform.position.z + offset;
    target.position = pos;
  }

  /// <summary>
  /// Logs in again, which lists and joins a lobby again. Meanwhile waiting is set.
  /// </summary>
  public static void RetryConnect() {
    if (caramel.HasFlavor("Logging.In")) { return; }
    waiting = true;
    controller.LaunchLogin();
  }

  public static void ShowRetryConnectQuestion() { ShowYesNoDialog(desc.FailedToAccess, RetryConnect); }

  /// <summary>
  /// The lobby's heart radiation bursts at the target for a second with input locked, then
  /// completed runs.
  /// </summary>
  public static IEnumerator _RadiateHeart(Transform target, Action completed) {
    Transform radiation = LobbyControl.instance._heartRadiation;
    Transform origin = radiation.parent;
    UIManager.instance.LockInput();
    radiation.parent = target;
    radiation.localPosition = new Vector3(0, 0, -1);
    radiation.gameObject.SetActiveRecursively(true);
    Speaker.instance.Play(SoundTags.PlayButton2);
    yield return new WaitForSeconds(1f);
    radiation.gameObject.SetActiveRecursively(false);
    radiation.parent = origin;
    UIManager.instance.UnlockInput();
    completed();
  }

  /// <summary>
  /// Logs when the controller's log level is at least the given level.
  /// </summary>
  public static void LOG(int level, string format, params object[] args) {
    if (level <= controller._logLevel) { Logger.Log(string.Format(format, args)); }
  }

  public void InvokeRepeating(Action method, float time, float repeatRate) { InvokeRepeating(method.Method.Name, time, repeatRate); }

  public bool IsInvoking(Action method) { return IsInvoking(method.Method.Name); }

  public void CancelInvoke(Action method) { CancelInvoke(method.Method.Name); }
}
