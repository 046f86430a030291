/*
 * Names the cross-promotion remote-settings keys and parses their comma-separated "key=value"
 * strings. Each key property builds its name once through CPAnalytics.CreateStoreSpecificKey, or
 * the test variant for two keys, and caches it. ParseRemoteSettingsString turns one remote value
 * into a dictionary of strings. TryParseBool, TryParseEnum and TryParseInterval then convert
 * single entries. They write through ref only on success, so callers keep their defaults when an
 * entry is unreadable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RENNOVIA.Services.CrossPromotion
{
	//===============================================
	#region Public class.

	public static class CPRemoteSettings
	{
		//--------------------------------
		#region Public.

		//---- Keys.

		private static string    _configVersionKey = null;
		/// <summary>
		/// This cache starts as null while the others start empty. IsNullOrEmpty treats both as
		/// "not built yet".
		/// </summary>
		public static string configVersionKey
		{
			get
			{
				if (string.IsNullOrEmpty(_configVersionKey))
				{
					_configVersionKey = CPAnalytics.CreateStoreSpecificKey("configVersion");
				}
				return _configVersionKey;
			}
		}

		private static string    _useSharedConfigKey = string.Empty;
		public static string useSharedConfigKey
		{
			get
			{
				if (string.IsNullOrEmpty(_useSharedConfigKey))
				{
					_useSharedConfigKey = CPAnalytics.CreateStoreSpecificKey("useSharedConfig");
				}
				return _useSharedConfigKey;
			}
		}

		private static string    _bundleRequestDelayKey = string.Empty;
		public static string bundleRequestDelayKey
		{
			get
			{
				if (string.IsNullOrEmpty(_bundleRequestDelayKey))
				{
					_bundleRequestDelayKey = CPAnalytics.CreateStoreSpecificKey("bundleRequestDelay");
				}
				return _bundleRequestDelayKey;
			}
		}

		private static string    _extendedBundleAnalyticsKey = string.Empty;
		public static string extendedBundleAnalyticsKey
		{
			get
			{
				if (string.IsNullOrEmpty(_extendedBundleAnalyticsKey))
				{
					_extendedBundleAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("fullBundleAnalytics");
				}
				return _extendedBundleAnalyticsKey;
			}
		}

		private static string    _showBundleStorageKey = string.Empty;
		public static string showBundleStorageKey
		{
			get
			{
				if (string.IsNullOrEmpty(_showBundleStorageKey))
				{
					// This key and deleteCachedBundlesKey are built with the test variant, which
					// adds MarkAsTest.
					_showBundleStorageKey = CPAnalytics.CreateTestStoreSpecificKey("showBundleStorage");
				}
				return _showBundleStorageKey;
			}
		}

		private static string    _deleteCachedBundlesKey = string.Empty;
		public static string deleteCachedBundlesKey
		{
			get
			{
				if (string.IsNullOrEmpty(_deleteCachedBundlesKey))
				{
					_deleteCachedBundlesKey = CPAnalytics.CreateTestStoreSpecificKey("deleteCachedBundles");
				}
				return _deleteCachedBundlesKey;
			}
		}

		private static string    _langLoadingDelaysKey = string.Empty;
		public static string langLoadingDelaysKey
		{
			get
			{
				if (string.IsNullOrEmpty(_langLoadingDelaysKey))
				{
					_langLoadingDelaysKey = CPAnalytics.CreateStoreSpecificKey("langLoadingDelays");
				}
				return _langLoadingDelaysKey;
			}
		}

		private static string    _iconAnalyticsKey = string.Empty;
		public static string iconAnalyticsKey
		{
			get
			{
				if (string.IsNullOrEmpty(_iconAnalyticsKey))
				{
					_iconAnalyticsKey = CPAnalytics.CreateStoreSpecificKey("iconAnalytics");
				}
				return _iconAnalyticsKey;
			}
		}

		private static string    _bannerComeBackTimeKey = string.Empty;
		public static string bannerComeBackTimeKey
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerComeBackTimeKey))
				{
					_bannerComeBackTimeKey = CPAnalytics.CreateStoreSpecificKey("bannerComeBackTime");
				}
				return _bannerComeBackTimeKey;
			}
		}

		private static string    _iconAnimationKey = string.Empty;
		public static string iconAnimationKey
		{
			get
			{
				if (string.IsNullOrEmpty(_iconAnimationKey))
				{
					_iconAnimationKey = CPAnalytics.CreateStoreSpecificKey("iconAnimation");
				}
				return _iconAnimationKey;
			}
		}

		private static string    _bannerAnimationKey = string.Empty;
		public static string bannerAnimationKey
		{
			get
			{
				if (string.IsNullOrEmpty(_bannerAnimationKey))
				{
					_bannerAnimationKey = CPAnalytics.CreateStoreSpecificKey("bannerAnimation");
				}
				return _bannerAnimationKey;
			}
		}

		private static string _enableCustomBannerKey = string.Empty;
		public static string enableCustomBannerKey
		{
			get
			{
				if (string.IsNullOrEmpty(_enableCustomBannerKey))
				{
					_enableCustomBannerKey = CPAnalytics.CreateStoreSpecificKey("enableCustomBanner");
				}
				return _enableCustomBannerKey;
			}
		}

		private static string    _enablePgBeforeAsvKey = string.Empty;
		public static string enablePgBeforeAsvKey
		{
			get
			{
				if (string.IsNullOrEmpty(_enablePgBeforeAsvKey))
				{
					_enablePgBeforeAsvKey = CPAnalytics.CreateStoreSpecificKey("enablePgBeforeAsv");
				}
				return _enablePgBeforeAsvKey;
			}
		}

		#endregion
		//--------------------------------
		#region Public methods.

		public static Dictionary<string, string> ParseRemoteSettingsString(string remoteSettingsKey)
		{
			var result = new Dictionary<string, string>();

			// A missing key or an empty value gives an empty dictionary, never null, so callers
			// can call ContainsKey without a null check.
			if (!RemoteSettings.HasKey(remoteSettingsKey))
			{
				return result;
			}

			string keysStr = RemoteSettings.GetString(remoteSettingsKey, string.Empty);

			if (string.IsNullOrEmpty(keysStr))
			{
				return result;
			}

			// Empty entries are dropped, so "a=1,,b=2" gives two pairs.
			var keyValues = keysStr.SplitWithoutEmptyEntries(','); // Only in this case new and short arrays temporally consume memory (otherwise, GC is concerned on text strings).

			foreach (var pair in keyValues)
			{
				// Notes, that pair = 'key=value'. Exam: "useIntro=0".
				var keyValue = pair.SplitWithoutEmptyEntries('=');

				// Entries without '=' or with two separate '=' are skipped, such as "a" or
				// "a=1=2". Because empty parts are removed, "a==1" becomes ["a","1"] and is
				// accepted.
				if (keyValue.Length != 2)
				{
					continue;
				}

				// Spaces are removed from key and value; a later duplicate key overwrites the
				// earlier value.
				result[keyValue[0].Replace(" ", string.Empty)] = keyValue[1].Replace(" ", string.Empty);
			}

			return result;
		}

		public static bool TryParseEnum<T>(string value, ref T result)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			try
			{
				// Enum.Parse is case-sensitive and also accepts numeric text such as "1". Any
				// exception returns false with result unchanged.
				result = (T)Enum.Parse(typeof(T), value);

				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool TryParseBool(string value, ref bool result)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// 1. Parse "True"/ "False" values.
			bool parsedValue = false;
			// bool.TryParse ignores case, so "true", "True" and "TRUE" all work.
			if (bool.TryParse(value, out parsedValue))
			{
				result = parsedValue;
				return true;
			}

			// 2. Parse 1/ 0.
			int resultInt = -1;
			// Only 1 and 0 are accepted. "2" parses as an int but falls through to false, with
			// result unchanged.
			if (int.TryParse(value, out resultInt))
			{
				if (resultInt == 1)
				{
					result = true;
					return true;
				}
				if (resultInt == 0)
				{
					result = false;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// One number ("0.5") or a range of two ("1-3"); ',' and '=' already separate the pairs of the remote string.
		/// </summary>
		public static bool TryParseInterval(string value, ref FloatInterval result)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// Splitting on '-' means a leading minus gives an empty first part. So "-1" fails both
			// branches and returns false.
			var bounds = value.Split('-');
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			float min, max;
			// A single number, such as "0.5", becomes a FloatInterval with one value.
			if (bounds.Length == 1 && float.TryParse(bounds[0], System.Globalization.NumberStyles.Float, culture, out min))
			{
				result = new FloatInterval(min);
				return true;
			}
			// Two numbers, such as "1-3", become FloatInterval(1, 3) in the order written. Three
			// or more parts return false.
			if (bounds.Length == 2 && float.TryParse(bounds[0], System.Globalization.NumberStyles.Float, culture, out min)
				&& float.TryParse(bounds[1], System.Globalization.NumberStyles.Float, culture, out max))
			{
				result = new FloatInterval(min, max);
				return true;
			}

			return false;
		}

		#endregion
		//--------------------------------
		#region Private methods.

		private static string[] SplitWithoutEmptyEntries(this string inputString, char separator)
		{
			// This is a private extension used only inside this class. RemoveEmptyEntries drops
			// the empty strings that leading, trailing or doubled separators would leave.
			return inputString.Split(new char[]{separator}, StringSplitOptions.RemoveEmptyEntries);
		}

		#endregion
	}

	#endregion
	//===============================================
}
