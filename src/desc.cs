/*
 * Holds static string values that change with the language. SetLanguage fills them by reflection
 * from the Japanese class when the language is Japanese and from the English class otherwise. It
 * copies each public static field into the property of the same name. Until SetLanguage runs,
 * every property is null; each later call replaces every matched value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Multilingual;

internal class desc
{
	/// <summary>
	/// Each property here has a private setter, so SetLanguage is the only code that assigns it. A
	/// property whose name has no field in the language class keeps its earlier value, which is
	/// null at first.
	/// </summary>
	public static string CommerceUrl
	{
		get;
		private set;
	}

	public static string TermsUrl
	{
		get;
		private set;
	}

	public static string CsCenterUrl
	{
		get;
		private set;
	}

	/// <summary>
	/// The Alpha and platform variants are separate entries, and each needs its own same-named
	/// field in the language class.
	/// </summary>
	public static string CsCenterUrlAlpha
	{
		get;
		private set;
	}

	public static string HelpUrl_Android
	{
		get;
		private set;
	}

	public static string HelpUrlAlpha_Android
	{
		get;
		private set;
	}

	public static string HelpUrl_IOS
	{
		get;
		private set;
	}

	public static string HelpUrlAlpha_IOS
	{
		get;
		private set;
	}

	public static string PolicyUrl
	{
		get;
		private set;
	}

	public static string NoticeUrlAlpha
	{
		get;
		private set;
	}

	public static string NoticeUrl
	{
		get;
		private set;
	}

	public static string FailedToAccess
	{
		get;
		private set;
	}

	public static string MaintenanceTitle
	{
		get;
		private set;
	}

	public static string NowInMaintenance
	{
		get;
		private set;
	}

	/// <summary>
	/// Both reset-time strings are copied as they are; nothing here formats or parses them.
	/// </summary>
	public static string WeeklyResetTime_DayHour
	{
		get;
		private set;
	}

	public static string WeeklyResetTime_HourMinute
	{
		get;
		private set;
	}

	public static string WarningSendHeart
	{
		get;
		private set;
	}

	public static string WarningRequestHeart
	{
		get;
		private set;
	}

	public static string WarningInviteFriend
	{
		get;
		private set;
	}

	public static string WarningExceedHearts
	{
		get;
		private set;
	}

	public static string ShareRankingUp
	{
		get;
		private set;
	}

	public static string ShareLevelUp
	{
		get;
		private set;
	}

	public static string ShareBestScore
	{
		get;
		private set;
	}

	/// <summary>
	/// Matching is by name only, so these entries are filled from fields with the same names like
	/// any other.
	/// </summary>
	public static string OnRequestHeartClicked
	{
		get;
		private set;
	}

	public static string RequestHeart
	{
		get;
		private set;
	}

	public static string GiveHeart
	{
		get;
		private set;
	}

	public static string SuccessInviteReward
	{
		get;
		private set;
	}

	public static string OnHeartButtonClicked
	{
		get;
		private set;
	}

	public static string OnInviteButtonClicked
	{
		get;
		private set;
	}

	public static string RareItemColorSplash
	{
		get;
		private set;
	}

	public static string RareItemTimePlus
	{
		get;
		private set;
	}

	public static string RareItemCombination
	{
		get;
		private set;
	}

	public static string RareItemSpecialBonus
	{
		get;
		private set;
	}

	public static string RubyPurchasingQuestion
	{
		get;
		private set;
	}

	public static string HeartPurchasingQuestion
	{
		get;
		private set;
	}

	public static string RubyPurchasingNotice
	{
		get;
		private set;
	}

	public static string HeartPurchasingNotice
	{
		get;
		private set;
	}

	public static string NeedMoreRubies
	{
		get;
		private set;
	}

	public static string ClientVersionMismatch
	{
		get;
		private set;
	}

	public static string ClientVersionWarning
	{
		get;
		private set;
	}

	public static string QuitGame
	{
		get;
		private set;
	}

	public static string ForcedDisconnection
	{
		get;
		private set;
	}

	public static string RequestFail
	{
		get;
		private set;
	}

	public static string HELP
	{
		get;
		private set;
	}

	public static string CS
	{
		get;
		private set;
	}

	public static string Terms
	{
		get;
		private set;
	}

	public static string Commerce
	{
		get;
		private set;
	}

	public static string Notice
	{
		get;
		private set;
	}

	public static string SyncLineFriend
	{
		get;
		private set;
	}

	public static string Invite_EmptyList
	{
		get;
		private set;
	}

	public static string Share_EmptyList
	{
		get;
		private set;
	}

	public static string Request_EmptyList
	{
		get;
		private set;
	}

	public static string PurchaseFailed
	{
		get;
		private set;
	}

	public static string PurchaseUndelivered
	{
		get;
		private set;
	}

	public static string AllAccepted
	{
		get;
		private set;
	}

	public static string ItemUnlock
	{
		get;
		private set;
	}

	public static string PlatformNotAvailable
	{
		get;
		private set;
	}

	public static string WarningExceedRuby
	{
		get;
		private set;
	}

	/// <summary>
	/// Comes from the language class too, so it is replaced whenever the language is set.
	/// </summary>
	public static string ClientVersion
	{
		get;
		private set;
	}

	public static string Item_NewHyper
	{
		get;
		private set;
	}

	public static string Item_PlusTime
	{
		get;
		private set;
	}

	public static string Item_BonusScore
	{
		get;
		private set;
	}

	public static string Item_LastSpurt
	{
		get;
		private set;
	}

	public static string Item_MultipleScore
	{
		get;
		private set;
	}

	public static string Item_EasyCombo
	{
		get;
		private set;
	}

	public static string Item_Default
	{
		get;
		private set;
	}

	public static string MoveToDailyBonus
	{
		get;
		private set;
	}

	public static string NextFreeSpin
	{
		get;
		private set;
	}

	public static string SuccessGiveHPRequest
	{
		get;
		private set;
	}

	public static string SuccessUseHPRequest
	{
		get;
		private set;
	}

	public static string ExceedInventory
	{
		get;
		private set;
	}

	public static string DailyBonusLevelLimit
	{
		get;
		private set;
	}

	public static string UseDailyBonus
	{
		get;
		private set;
	}

	public static string MyGiftMgs
	{
		get;
		private set;
	}

	public static string OnGiftSent
	{
		get;
		private set;
	}

	public static string OnGiftAccepted
	{
		get;
		private set;
	}

	/// <summary>
	/// Only the Japanese value chooses the Japanese class; every other language, including unlisted
	/// ones, gets English.
	/// </summary>
	public static void SetLanguage(SystemLanguage lang)
	{
		Type type = (lang != SystemLanguage.Japanese) ? typeof(English) : typeof(Japanese);
		// NonPublic is included with SetProperty. CanWrite below is true here because every
		// property has a setter, even a private one.
		PropertyInfo[] properties = typeof(desc).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty);
		FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
		SortedList<string, PropertyInfo> writableProperties = new SortedList<string, PropertyInfo>();
		for (int i = 0; i < properties.Length; i++)
		{
			PropertyInfo propertyInfo = properties[i];
			if (propertyInfo.CanWrite)
			{
				writableProperties.Add(propertyInfo.Name, propertyInfo);
			}
		}
		// A count mismatch is only a warning. The message prints the total number of properties
		// found and the number of fields.
		if (writableProperties.Count != fields.Length)
		{
			Logger.LogWarning("dst = " + properties.Length + ", src = " + fields.Length);
		}
		for (int j = 0; j < fields.Length; j++)
		{
			FieldInfo fieldInfo = fields[j];
			PropertyInfo targetProperty;
			if (writableProperties.TryGetValue(fieldInfo.Name, out targetProperty))
			{
				// The field's value must be assignable to string, or SetValue throws
				// ArgumentException.
				targetProperty.SetValue(null, fieldInfo.GetValue(null), null);
				// Removing each match leaves only the properties that no field filled, and those
				// are logged below.
				writableProperties.Remove(fieldInfo.Name);
			}
			else
			{
				// A field with no matching property is logged and skipped.
				Logger.LogError("unable to find the static field that named - " + fieldInfo.Name);
			}
		}
		// Unmatched properties keep their value from the previous call.
		if (writableProperties.Count > 0)
		{
			foreach (KeyValuePair<string, PropertyInfo> unmatched in writableProperties)
			{
				Logger.LogError("unable to find the static field that named - " + unmatched.Value.Name);
			}
		}
	}
}
