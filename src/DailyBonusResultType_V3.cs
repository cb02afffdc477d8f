using UnityEngine;

internal enum DailyBonusResultType_V3
{
	DBRT_V3_NONE = 0,
	/// <summary>
	/// Numbering starts at 11, one past DBRT_HP_3, so V3 results don't overlap the older set.
	/// </summary>
	DBRT_V3_LASTSPURT_3 = 11,		// 보너스 아이템 3개 추가
	DBRT_V3_LASTSPURT_1,			// 보너스 아이템 1개 추가
	DBRT_V3_MULTIPLESCORE_3,		// 보너스 아이템 3개 추가
	DBRT_V3_MULTIPLESCORE_1,		// 보너스 아이템 1개 추가
	DBRT_V3_EASYCOMBO_3,			// 보너스 아이템 3개 추가
	DBRT_V3_EASYCOMBO_1,			// 보너스 아이템 1개 추가
}
