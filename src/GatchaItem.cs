/*
 * Sets up a spin item's sprites from its category. The enum's order and the digit at the end of
 * each name pick the animation frames.
 */
using UnityEngine;

public class GatchaItem : MonoBehaviour
{
	/// <summary>
	/// Order matters. index % 3 picks the icon frame, so each item sits at i and i+3.
	/// </summary>
	public enum Category
	{
		LastSpurt1,
		Multiplier1,
		EasyCombo1,
		LastSpurt3,
		Multiplier3,
		EasyCombo3,
		
		Max,
	}
	
	public PackedSprite _itemIcon;
	public PackedSprite _itemCount;
	public PackedSprite _spinItemIcon;
	
	public Category _category = Category.Max;

	public Category category
	{
		get
		{
			return _category;
		}
		set
		{
			_category = value;
			
			// An out-of-range value is only logged, and the sprites are still updated.
			int type = (int)value;
			if(type < 0 || type >= (int)Category.Max)
			{
				Debug.LogError("undefined spin item error! = " + value);
			}
			
			_spinItemIcon.Hide(false);
			_itemCount.Hide(false);
			_itemIcon.Hide(true);
			
			string categoryName = value.ToString();

			int cnt = 0;
			// LastSpurt3 ends in '3', so count frame 1 is used. Max ends in a letter and takes the
			// error path with frame 0.
			if(int.TryParse(categoryName[categoryName.Length - 1].ToString(), out cnt))
			{
				if(cnt == 1)
				{
					_itemCount.PlayAnim(0);
				}
				else
				{
					_itemCount.PlayAnim(1);
				}
			}
			else
			{
				Debug.LogError("undefined item count");
				_itemCount.PlayAnim(0);
			}
			
			// EasyCombo3 is 5, and 5 % 3 = 2, the same frame as EasyCombo1.
			_spinItemIcon.PlayAnim(type % 3);
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	public static void NewSlotMachine(SlotMachine machine)
	{
	}
}
