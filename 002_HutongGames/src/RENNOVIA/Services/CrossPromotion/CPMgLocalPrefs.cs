/*
 * Wraps the MgLocalPrefs singleton with static helpers for cross-promotion data. Keys are
 * namespaced through CreateKey. Bools are stored as the ints 1 and 0, and timestamps are stored as
 * formatted strings. Every accessor can log to the Unity console. Setters only change the
 * in-memory prefs, and TriggerSaveToFile calls Save(true) to write them. The singleton instance is
 * cached on first use.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	//===============================================
	#region Public static class.

	public static class CPMgLocalPrefs
	{
		//--------------------------------
		#region Public methods.

		/// <summary>
		/// Creates the key, that can be used for GetInt/SetInt methods of MgLocalPrefs.
		/// This method ensures there will be no double assignment of Save-Load data keys.
		/// </summary>
		/// <returns>The key, that won't cover any other existing or future values of MgLocalPrefs.</returns>
		/// <param name="key">Key.</param>
		public static string CreateKey(string key)
		{
			// For example, "bundlesToLoadCounter" becomes "rennovia.cp.bundlesToLoadCounter". The
			// other methods do not add this prefix, so callers must pass keys that were already
			// created here.
			return "rennovia.cp." + key;
		}

		public static bool HasKey(string key, bool logResult = false)
		{
			bool result = _localPrefs.HasKey(key);

			if (logResult)
			{
				Debug.Log("CrossPromotion: HasKey (key = '" + key + "') in local prefs: " + result + " at " + Time.time);
			}

			return result;
		}

		public static void DeleteKey(string key, bool logResult = false)
		{
			_localPrefs.DeleteKey(key);

			if (logResult)
			{
				Debug.Log("CrossPromotion: DeleteKey (key = '" + key + "') in local prefs at " + Time.time);
			}
		}

		public static void TriggerSaveToFile()
		{
			_localPrefs.Save(true);
		}

		//---- Int.

		public static int GetInt(string key, int defaultValue, bool logResult = false)
		{
			int value = defaultValue;
			// value starts as defaultValue and is passed by ref, so defaultValue is returned
			// unless MgLocalPrefs.GetInt writes over it.
			_localPrefs.GetInt(key, ref value);

			if (logResult)
			{
				LogGetMessage(key, value);
			}

			return value;
		}

		public static void SetInt(string key, int value, bool logResult = false)
		{
			if (logResult)
			{
				// The log is written before the value is stored, so it shows the attempt even if
				// the store fails.
				LogSetMessage(key, value);
			}

			_localPrefs.SetInt(key, value);
		}

		//---- Bool.

		public static bool GetBool(string key, bool defaultValue = false, bool logResult = false)
		{
			// The default is converted to 1 or 0 before the lookup so the same by-ref int path as
			// GetInt can be used.
			int intValue   = ConvertBoolToInt(defaultValue);
			_localPrefs.GetInt(key, ref intValue);
			// Only 1 reads as true. Any other stored int, such as 2 or -1, reads as false.
			bool boolValue = ConvertIntToBool(intValue);

			if (logResult)
			{
				LogGetMessage(key, boolValue);
			}

			return boolValue;
		}

		public static void SetBool(string key, bool value, bool logResult = false)
		{
			if (logResult)
			{
				LogSetMessage(key, value);
			}

			_localPrefs.SetInt(key, ConvertBoolToInt(value));
		}

		//---- String.

		public static string GetString(string key, string defaultValue = "", bool logResult = false)
		{
			var value = defaultValue;
			// A null from the indexer counts as missing and falls back to the default. A stored
			// empty string is returned as it is.
			if (_localPrefs[key] != null)
			{
				value = _localPrefs[key];
			}

			if (logResult)
			{
				LogGetMessage(key, value);
			}

			return value;
		}

		public static void SetString(string key, string value, bool logResult = false)
		{
			if (logResult)
			{
				LogSetMessage(key, value);
			}

			_localPrefs[key] = value;
		}

		//---- DateTime.

		public static DateTimeOffset GetTimeOffset(string key, DateTimeOffset defaultValue, bool logResult = false)
		{
			var stringData = GetString(key, string.Empty, logResult);

			// A missing or empty string returns defaultValue. Otherwise the string is converted
			// through ToUtcDateTime. SetCurrentTimeOffset writes the text this reads.
			var result = !string.IsNullOrEmpty(stringData) ? stringData.ToUtcDateTime() : defaultValue;
			return result;
		}

		public static void SetCurrentTimeOffset(string key, bool logResult = false)
		{
			// This stores the current UTC time with millisecond precision in the "yyyy.MM.dd
			// HH:mm:ss.fff" pattern.
			SetString(key, DateTimeOffset.UtcNow.ToString("yyyy.MM.dd HH:mm:ss.fff"), logResult);
		}

		#endregion
		//--------------------------------
		#region Private methods.

		private static bool ConvertIntToBool(int intValue)
		{
			return intValue == 1;
		}

		private static int ConvertBoolToInt(bool boolValue)
		{
			return boolValue ? 1 : 0;
		}

		private static void LogGetMessage<T>(string key, T value)
		{
			Debug.Log("MgLocalPrefs: Get " + typeof(T).Name + " key = '" + key + "', value = '" + value.ToString() + "' at " + Time.time);
		}

		private static void LogSetMessage<T>(string key, T value)
		{
			Debug.Log("MgLocalPrefs: Save " + typeof(T).Name + " to key = '" + key + "', value = '" + value.ToString() + "' at " + Time.time);
		}

		#endregion
		//--------------------------------
		#region Private fields.
		
		/// <summary>
		/// Cached MgLocalPrefs to avoid multiple gets of the singleton instance.
		/// </summary>
		private static MgLocalPrefs __localPrefs = null;

		/// <summary>
		/// The instance is cached on the first read. If MgLocalPrefs.instance is null at that
		/// moment, the next access tries again.
		/// </summary>
		private static MgLocalPrefs _localPrefs
		{
			get
			{
				if (__localPrefs == null)
				{
					__localPrefs = MgLocalPrefs.instance;
				}

				return __localPrefs;
			}
		}

		#endregion
	}

	#endregion
	//===============================================
}
