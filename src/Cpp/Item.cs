/*
 * Twelve item kinds numbered 0 to 11; None is 10, not 0.
 */
using UnityEngine;

namespace Cpp
{
	public enum Item
	{
		HintPlus = 0,
		RefreshPlus,
		Hyper,
		Multiple2,
		Multiple3,
		FastFever,
		LongFever,
		Shield,
		Lock,
		Blind,
		None,
		Lock1,
	}
}
