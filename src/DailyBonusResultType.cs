using UnityEngine;

/// <summary>
/// Values are implicit, so DBRT_HP_3, listed last, is 10, not 2.
/// </summary>
internal enum DailyBonusResultType
{
	DBRT_NONE = 0,
	DBRT_HP_1,
	DBRT_HP_5,		// 5HP
	DBRT_HP_10,		// 10HP

	DBRT_MULTIPLESCORE_1,		// 하이퍼 1개 추가 및 보너스 점수 
	DBRT_MULTIPLESCORE_2,		// 하이퍼 2개 추가 및 보너스 점수 
	DBRT_MULTIPLESCORE_5,		// 하이퍼 5개 추가 및 보너스 점수 

	DBRT_COMBINATION_1,			// 보너스 아이템 추가
	DBRT_COMBINATION_2,			// 보너스 아이템 2개 추가
	DBRT_COMBINATION_5,			// 보너스 아이템 5개 추가

	DBRT_HP_3
}
