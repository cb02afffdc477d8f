/// <summary>
/// Lobby types asked of the lobby service; the lobby lists the ranking lobbies.
/// </summary>
public enum FriendListType : uint {
  RankingList = 10,
}
