/*
 * Reads the promo animation settings for the icon and the banner from remote settings on first
 * access and caches them. One icon parse fills three values together: the settings object, the
 * tie-to-visibility flag and the visibility proportion. The _getIconSettings flag makes sure that
 * parse runs once. The banner settings are cached by a null check. ParseAnimationKey starts from
 * fixed defaults and overrides each field that CPRemoteSettings can parse. It reads dependent
 * fields only when the flag they depend on is on. Each first parse is logged by LogSettings when
 * animation logging is enabled in AppSettings.
 */
using UnityEngine;
using RENNOVIA.Services;
using System.Text;
using UnityEngine.Assertions;

//	===============
namespace RENNOVIA.Services.CrossPromotion
{
	//===============================
	#region Public class.
	public static class CPAnimRemoteSettings
	{
		//--------------------------------
		#region Public.

		public static PromoAnimationSettings iconSettings
		{
			get
			{
				// Any of the three icon getters can trigger the parse, so whichever is read first
				// fills all three values from the same remote string.
				if (_getIconSettings)
				{
					ParseIconSettings();
				}

				return _iconSettings;
			}
		}

		public static bool tieIconAnimToVisibility
		{
			get
			{
				if (_getIconSettings)
				{
					ParseIconSettings();
				}

				return _tieIconAnimToVisibility;
			}
		}

		public static float visibilityProportion
		{
			get
			{
				if (_getIconSettings)
				{
					ParseIconSettings();
				}

				return _visibilityProportion;
			}
		}

		public static PromoAnimationSettings bannerSettings
		{
			get
			{
				if (_bannerSettings == null)
				{
					// ParseAnimationKey always returns a new object, so this branch runs only
					// once.
					_bannerSettings = ParseAnimationKey(CPRemoteSettings.bannerAnimationKey, false);

					// LogSettings reads _bannerSettings, so it must run after the assignment.
					LogSettings(false);
				}

				return _bannerSettings;
			}
		}

		#endregion
		//--------------------------------
		#region Private.

		//---- Common.

		private static  PromoAnimationSettings _iconSettings = null,
											    _bannerSettings = null;

		//---- Icon specific.

		private static bool _getIconSettings = true;
		/// <summary>
		/// These stay at their defaults when the remote key or its fields are missing. Only the
		/// icon parse overwrites them.
		/// </summary>
		private static bool _tieIconAnimToVisibility = true;
		/// <summary>
		/// This is a fraction of 1, so 0.2 stands for 20 percent.
		/// </summary>
		private static float _visibilityProportion = 0.2f;

		/// <summary>
		/// Logs animation settings.
		/// </summary>
		/// <param name="isIcon">If set to <c>true</c> is icon.</param>
		private static void LogSettings(bool isIcon)
		{
			if (AppSettings.instance.promo.promoUsageLog.animation.enabled)
			{
				// This method is called only after the matching field has been assigned by
				// ParseIconSettings or by the bannerSettings getter.
				var settings = isIcon ? _iconSettings : _bannerSettings;
				var logMsg = new StringBuilder();
				logMsg.Append(isIcon ? "icon" : "banner")
					  .Append(" settings:").AppendLine();
				logMsg.Append("   * intro = ")
					  .Append(settings.useIntro).AppendLine();

				// The conditions here mirror the parse, so a delay is printed only when it could
				// have been read from the remote string.
				if (settings.useIntro && settings.useBckg)
				{
					logMsg.Append("   * switch delay = ")
						  .Append(settings.switchDelay.ToString()).AppendLine();
				}

				logMsg.Append("   * bckg = ")
					  .Append(settings.useBckg).AppendLine();

				if (settings.useBckg)
				{
					logMsg.Append("   * bckg delay = ")
						  .Append(settings.bckgDelay.ToString()).AppendLine();
				}

				if (isIcon)
				{
					if (settings.useIntro || settings.useBckg)
					{
						logMsg.Append("   * tie to visibility = ")
							  .Append(_tieIconAnimToVisibility).AppendLine();

						if (_tieIconAnimToVisibility)
						{
							logMsg.Append("   * visibility proportion = ")
								  .Append(_visibilityProportion).AppendLine();
						}
					}
				}

				CrossLogger.LogMsg(CrossLogger.MessageType.Info, AppSettings.instance.promo.promoUsageLog.animation.messageColor, "Animation", logMsg);
			}
		}

		private static void ParseIconSettings()
		{
			_iconSettings = ParseAnimationKey(CPRemoteSettings.iconAnimationKey, true);

			// Logging happens before the flag is cleared, but after _iconSettings is set, which
			// LogSettings needs.
			LogSettings(true);

			_getIconSettings = false;
		}

		private static PromoAnimationSettings ParseAnimationKey(string key, bool isIcon)
		{
			var result = new PromoAnimationSettings();

			// Default.
			result.useIntro = true;
			// The defaults are intro on, a switch delay of 0.5, background on and a background
			// delay interval of 1 to 3.
			result.switchDelay = new FloatInterval(0.5f);
			result.useBckg = true;
			result.bckgDelay = new FloatInterval(1f, 3f);

			// If the key is missing, the defaults are returned and the icon-only static fields are
			// left as they were.
			if (RemoteSettings.HasKey(key))
			{
				var keysArr = CPRemoteSettings.ParseRemoteSettingsString(key);

				// Common settings.
				string curKey = "intro";
				if (keysArr.ContainsKey(curKey))
				{
					// TryParseBool writes only on success, so an unreadable value keeps the
					// default.
					CPRemoteSettings.TryParseBool(keysArr[curKey], ref result.useIntro);
				}

				curKey = "bckg";
				if (keysArr.ContainsKey(curKey))
				{
					CPRemoteSettings.TryParseBool(keysArr[curKey], ref result.useBckg);
				}

				// Settings, related to each other.
				if (result.useIntro && result.useBckg)
				{
					curKey = "switchDelay";
					if (keysArr.ContainsKey(curKey))
					{
						CPRemoteSettings.TryParseInterval(keysArr[curKey], ref result.switchDelay);
					}
				}

				if (result.useBckg)
				{
					curKey = "bckgDelay";
					if (keysArr.ContainsKey(curKey))
					{
						CPRemoteSettings.TryParseInterval(keysArr[curKey], ref result.bckgDelay);
					}
				}

				if (isIcon)
				{
					// Related to each other.
					curKey = "tieToVisibility";
					if (keysArr.ContainsKey(curKey))
					{
						// This writes the shared static field directly, not the returned object.
						CPRemoteSettings.TryParseBool(keysArr[curKey], ref _tieIconAnimToVisibility);
					}

					if (_tieIconAnimToVisibility)
					{
						curKey = "percents";
						if (keysArr.ContainsKey(curKey))
						{
							int percents = 0;
							if (int.TryParse(keysArr[curKey], out percents))
							{
								// The value is clamped to 1..100 and then divided by 100. So
								// "percents=0" gives 0.01 and "percents=250" gives 1.0. Zero is
								// not reachable here, unlike CPIconRemoteSettings, which clamps
								// from 0.
								_visibilityProportion = Mathf.Clamp(percents, 1, 100) / 100f;
							}
						}
					}
				}
			}

			return result;
		}

		#endregion
	}

	#endregion
	//===============================
}
//	===============
