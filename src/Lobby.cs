/// <summary>
/// One lobby of the lobby service. Its extras are the messages the service hands over on join,
/// keyed by message ID.
/// </summary>
public class Lobby {
  public uint _id;
  public Table<int, XDR.IMessage> _extras = new Table<int, XDR.IMessage>();

  public Lobby(uint id) { _id = id; }
}
