/*
 * Lists six effect kinds, numbered 0 to 5 in declaration order.
 */
using UnityEngine;

namespace Boxer
{
	internal enum Effect
	{
		Yellow = 0,
		PlusSec2,
		RainbowBall,
		Violet,
		Score,
		Multiplier,
	}
}
