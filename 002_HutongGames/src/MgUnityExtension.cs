// The maker's extension methods: enum names as strings, the store this build is for, safe dictionary access,
// child and path lookup on GameObjects, a colour's alpha, and string forms for logs, analytics and stored dates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class MgUnityExtension
{
	#region Enums

	private static readonly Dictionary<Type, Dictionary<int, string>> _enumNames = new Dictionary<Type, Dictionary<int, string>>();

	/// <summary>
	/// The member's name, cached per enum type (Enum.ToString allocates each time).
	/// </summary>
	private static string EnumName<T>(T value, int key) where T : struct, Enum
	{
		Dictionary<int, string> names;
		if (!_enumNames.TryGetValue(typeof(T), out names))
		{
			names = new Dictionary<int, string>();
			_enumNames.Add(typeof(T), names);
		}

		string name;
		if (!names.TryGetValue(key, out name))
		{
			name = value.ToString();
			names.Add(key, name);
		}
		return name;
	}

	public static string ConvertToString(this CyreDorUILang value)
	{
		return EnumName(value, (int)value);
	}

	public static string ConvertToString(this CyreDorCountryCode value)
	{
		return EnumName(value, (int)value);
	}

	public static string ConvertToString(this CyreDorStore value)
	{
		return EnumName(value, (int)value);
	}

	public static string ConvertToString(this CyreDorPlatform value)
	{
		return EnumName(value, (int)value);
	}

	public static string ConvertToString(this CyreDorType value)
	{
		return EnumName(value, (int)value);
	}

	/// <summary>
	/// std stands for "the store of this build": the store set in PrjSettings for this platform, else the platform's
	/// own store. Any other store is returned as it is.
	/// </summary>
	public static CyreDorStore AutoDetect(this CyreDorStore store)
	{
		if (store != CyreDorStore.std)
		{
			return store;
		}

		CyreDorStore configured = CyreDorStore.std;
		try
		{
			configured = PrjSettings.instance.activePlatformSettings.appStore;
		}
		catch (KeyNotFoundException)
		{
		}
		catch (NullReferenceException)
		{
		}
		if (configured != CyreDorStore.std)
		{
			return configured;
		}

		switch (MgUnityHelper.platform)
		{
			case CyreDorPlatform.android: return CyreDorStore.google;
			case CyreDorPlatform.ios: return CyreDorStore.apple;
			case CyreDorPlatform.tvos: return CyreDorStore.appletv;
			default: return CyreDorStore.std;
		}
	}

	#endregion

	#region Dictionaries

	/// <summary>
	/// The value under key, or defValue when the dictionary is null or lacks the key.
	/// </summary>
	public static V SafeGet<K, V>(this Dictionary<K, V> dict, K key, V defValue)
	{
		V value;
		if (dict != null && dict.TryGetValue(key, out value))
		{
			return value;
		}
		return defValue;
	}

	/// <summary>
	/// Adds or overwrites the value under key.
	/// </summary>
	public static void SafeSet<K, V>(this Dictionary<K, V> dict, K key, V value)
	{
		if (dict != null)
		{
			dict[key] = value;
		}
	}

	/// <summary>
	/// The value under key, else the one under defKey, else the default; empty strings count as missing.
	/// </summary>
	public static V SafeGetByDefKey<K, V>(this Dictionary<K, V> dict, K key, K defKey)
	{
		V value;
		if (dict != null)
		{
			if (dict.TryGetValue(key, out value) && !IsEmpty(value))
			{
				return value;
			}
			if (dict.TryGetValue(defKey, out value) && !IsEmpty(value))
			{
				return value;
			}
		}
		return default(V);
	}

	private static bool IsEmpty<V>(V value)
	{
		return value == null || (value is string && ((string)(object)value).Length == 0);
	}

	/// <summary>
	/// Gives every member of the key enum an entry, defValue where there was none; returns the same dictionary.
	/// </summary>
	public static Dictionary<K, V> DefValueForEnumKey<K, V>(this Dictionary<K, V> dict, V defValue) where K : struct, Enum
	{
		foreach (K key in Enum.GetValues(typeof(K)))
		{
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, defValue);
			}
		}
		return dict;
	}

	#endregion

	#region GameObjects

	/// <summary>
	/// The first descendant (depth first, inactive ones too) with that name, or null.
	/// </summary>
	public static GameObject FindChild(this GameObject go, string name)
	{
		if (go == null)
		{
			return null;
		}

		foreach (Transform child in go.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = child.gameObject.FindChild(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The path from the scene root, e.g. "UIContainer/Menu/ReviewButton".
	/// </summary>
	public static string GetFullName(this GameObject go)
	{
		StringBuilder name = new StringBuilder(go.name);
		for (Transform t = go.transform.parent; t != null; t = t.parent)
		{
			name.Insert(0, '/').Insert(0, t.name);
		}
		return name.ToString();
	}

	#endregion

	#region Colors

	/// <summary>
	/// The same colour with another alpha.
	/// </summary>
	public static Color SetA(this Color color, float a)
	{
		return new Color(color.r, color.g, color.b, a);
	}

	#endregion

	#region Strings

	/// <summary>
	/// Prefixes a log line with the game time, e.g. "[12.345] message".
	/// </summary>
	public static string AddTime(this string text)
	{
		return "[" + Time.time.ToString("0.000", CultureInfo.InvariantCulture) + "] " + text;
	}

	/// <summary>
	/// A value Unity Analytics accepts: letters, digits, '_', '-' and '.', other characters as '_', at most 100 long.
	/// </summary>
	public static string ToUnityAnalytics(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		StringBuilder result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			result.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' ? c : '_');
			if (result.Length == 100)
			{
				break;
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Reads a UTC time stored as "yyyy.MM.dd HH:mm:ss.fff".
	/// </summary>
	public static DateTimeOffset ToUtcDateTime(this string text)
	{
		return DateTimeOffset.ParseExact(text, "yyyy.MM.dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
	}

	#endregion
}
