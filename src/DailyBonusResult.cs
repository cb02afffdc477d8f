/*
 * Shows the item won from a daily bonus as an icon animation and a "+1" or "+3" text, and plays a
 * sound. Pressing OK hides the popup and moves it under the popups root.
 */
using UnityEngine;

public class DailyBonusResult : MonoBehaviour
{
	public PackedSprite _icon;
	public SpriteText _plusCount;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void OnOkayButtonClicked()
	{
		Logger.Log("DailyBonusResult.OnOkayButtonClicked");
		gameObject.SetActiveRecursively(false);
		
		// The root object named popups becomes the parent if found; otherwise the parent stays
		// unchanged.
		GameObject dlgCanvas = GameObject.Find("/popups");
		if (dlgCanvas)
		{
			transform.parent = dlgCanvas.transform;
		}
	}
	
	/// <summary>
	/// Reads and writes the SpriteText directly; nothing is cached.
	/// </summary>
	public string plusCount
	{
		get
		{
			return _plusCount.Text;
		}
		set
		{
			_plusCount.Text = value;
		}
	}

	internal void SetType(DailyBonusResultType_V3 type)
	{
		// Every type plays this same sound; only the icon and the text differ.
		SoundTags soundTag = SoundTags.NormalSpin;

		// Each pair of _1 and _3 types shares one icon animation. A type not listed leaves the
		// icon and text as they were, but the sound still plays.
		switch(type)
		{
		case DailyBonusResultType_V3.DBRT_V3_EASYCOMBO_1:
			_icon.PlayAnim("EasyCombo");
			plusCount = "+1";
			break;
		case DailyBonusResultType_V3.DBRT_V3_EASYCOMBO_3:
			_icon.PlayAnim("EasyCombo");
			plusCount = "+3";
			break;
		case DailyBonusResultType_V3.DBRT_V3_LASTSPURT_1:
			_icon.PlayAnim("LastSpurt");
			plusCount = "+1";
			break;
		case DailyBonusResultType_V3.DBRT_V3_LASTSPURT_3:
			_icon.PlayAnim("LastSpurt");
			plusCount = "+3";
			break;
		case DailyBonusResultType_V3.DBRT_V3_MULTIPLESCORE_1:
			_icon.PlayAnim("Multiplier");
			plusCount = "+1";
			break;
		case DailyBonusResultType_V3.DBRT_V3_MULTIPLESCORE_3:
			_icon.PlayAnim("Multiplier");
			plusCount = "+3";
			break;
		}
		
		Speaker.instance.Play(soundTag);
	}
}
