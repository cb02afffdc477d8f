/*
 * Checks that every bit of value is also set in flags, both taken as ints; a failed unboxing is
 * logged and gives false.
 */
using System;

public static class ExtensionMethods
{
	//列挙にフラグかどうかを判定させる拡張メソッド
	public static bool HasFlag<T>(this Enum flags, T value)
	{
		try
		{
			int i = (int)(object)value; //キャスト
			return ((int)(object)flags & i) == i;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning(e.StackTrace);
			UnityEngine.Debug.LogError(e.Message);
			return false;
		}
	}
}
