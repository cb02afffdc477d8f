/// <summary>
/// Boost item codes of the game-item shop list; ItemShop maps toggle index i to code i + 1.
/// </summary>
internal enum ItemType
{
	IT_CREATE_SPBLOCK = 1,
	IT_ADD_PLAYTIME = 2,
	IT_ADD_BONUSSCORE = 3,
}
