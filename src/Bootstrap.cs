/// <summary>
/// Start-up state shared by the shop and the controller.
/// </summary>
public static class Bootstrap {
  /// <summary>
  /// Failed deliveries of paid goods since the last purchase; the shop resets it on each purchase.
  /// </summary>
  public static int _retryDeliverCnt = 0;
}
