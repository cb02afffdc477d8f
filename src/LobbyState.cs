/*
 * Thirteen lobby states, numbered 0 to 12 in declaration order.
 */
using UnityEngine;

public enum LobbyState
{
	Title = 0,
	Main,
	Friends,
	Shop,
	Messages,
	Settings,
	Item,
	ShareLevelup,
	ShareScore,
	RequestHeart,
	LastRanking,
	DailyBonus,
	Gift,
}
