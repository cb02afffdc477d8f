/*
 * Fills one row of the gacha information list. SetInfo takes a row index from 0 to 8 and a free or
 * paid flag, then plays the matching animation on each of the three icons and on the reward icon
 * and count sprites. Inactive sprites are switched on just long enough to play their animation and
 * then switched back off. Rows above index 1 destroy their rare animation, which OnEnable plays
 * only for rows 0 and 1.
 */
using System;
using UnityEngine;
using Calvirix;

public class GachaInfoListItem : UIListItemContainer
{
	public PackedSprite[] _icon;
	public PackedSprite _rewardIcon;
	public PackedSprite _rewardCount;
	public PackedSprite _rareAni;
	
	/// <summary>
	/// The row is the SetInfo index and the column is the icon position; each value is the
	/// animation index that icon plays.
	/// </summary>
	private int[,] _iconIndex = new int[,]
	{
		// ●●●
		// ○○○
		{ 0, 0, 0 },
		{ 1, 1, 1 },	
		{ 2, 2, 2 },	
		{ 3, 3, 3 },	
		{ 4, 4, 4 },	
		{ 5, 5, 5 },	
		{ 6, 6, 6 },
		{ 0, 0, 7 },	
		{ 0, 7, 7 }
	};

	private string[,] _reward_Free = new string[,]
	{
		{ "Combination", "count_5" },
		{ "Multiple", "count_5" },

		{ "Combination", "count_2" },
		{ "Multiple", "count_2" },

		{ "Combination", "count_1" },
		{ "Multiple", "count_1" },

		{ "Heart", "count_10" },
		{ "Heart", "count_5" },
		{ "Heart", "count_1" }
	};
	
	/// <summary>
	/// Same as the free table except in the last row's count.
	/// </summary>
	private string[,] _reward_Pay = new string[,]
	{
		{ "Combination", "count_5" },
		{ "Multiple", "count_5" },

		{ "Combination", "count_2" },
		{ "Multiple", "count_2" },

		{ "Combination", "count_1" },
		{ "Multiple", "count_1" },

		{ "Heart", "count_10" },
		{ "Heart", "count_5" },
		{ "Heart", "count_3" }
	};
		
	public void SetInfo(int index, bool bFree)
	{
		for (int i=0; i<_icon.Length; ++i)
		{
			// The previous active state is saved so the icon ends up as it was, with only its
			// animation changed.
			bool active = _icon[i].gameObject.active;

			if (!active)
			{
				_icon[i].gameObject.active = true;
			}

			_icon[i].PlayAnim(_iconIndex[index,i]);

			if (!active)
			{
				_icon[i].gameObject.active = false;
			}
		}

		// From index 2 up the rare animation is removed and the field is nulled, so OnEnable's
		// check on _rareAni skips it.
		if (index > 1)
		{
			RemoveChild(_rareAni.gameObject);
			Destroy(_rareAni.gameObject);
			_rareAni = null;
		}

		bool rewardactive = _rewardIcon.gameObject.active;

		if (!rewardactive)
		{
			_rewardIcon.gameObject.active = true;
		}

		bool countactive = _rewardCount.gameObject.active;

		if (!countactive)
		{
			_rewardCount.gameObject.active = true;
		}

		if (bFree)
		{
			_rewardIcon.PlayAnim(_reward_Free[index, 0]);
			_rewardCount.PlayAnim(_reward_Free[index, 1]);
		}
		else
		{
			_rewardIcon.PlayAnim(_reward_Pay[index, 0]);
			_rewardCount.PlayAnim(_reward_Pay[index, 1]);
		}

		if (!rewardactive)
		{
			_rewardIcon.gameObject.active = false;
		}
		
		if (!countactive)
		{
			_rewardCount.gameObject.active = false;
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		if (Index == 0 || Index == 1)
		{
			if (_rareAni)
			{
				_rareAni.PlayAnim(0);
			}
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}
}
