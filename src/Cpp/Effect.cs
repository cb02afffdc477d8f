/*
 * Ten effect kinds, numbered 0 to 9 in declaration order.
 */
using UnityEngine;

namespace Cpp
{
	public enum Effect
	{
		FeverFast = 0,
		FeverLong,
		Pop,
		GlowBorder,
		PlusOne,
		PlusThree,
		Shield,
		ThreeTimes,
		TwoTimes,
		ShieldBlink,
	}
}
