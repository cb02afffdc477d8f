/// <summary>
/// A room of the lobby service and its members by user number.
/// </summary>
public class Room {
  public Table<ulong, User> _users = new Table<ulong, User>();
}
