/*
 * Parses the settings for icon visibility analytics from one remote-settings key into static
 * properties, once per run. ParseAnalyticsKey first writes defaults, then overrides each field
 * that is present and parses. It then marks itself as done, so later calls keep the first results
 * even if remote settings change.
 */
using System.Globalization;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	//===============================================
	#region Public static class.

	public static class CPIconRemoteSettings
	{
		//--------------------------------
		#region Public enums.

		public enum BoundsType
		{
			/// <summary>
			/// A remote "bounds" value must match one of these names exactly, because TryParseEnum
			/// uses Enum.Parse without ignoring case.
			/// </summary>
			Collider,
			Visual, // By sprites.
			Touch
		}

		#endregion
		//--------------------------------
		#region Public properties.

		public static float visibilityProportion { get; private set; }
		/// <summary>
		/// Until ParseAnalyticsKey runs, these properties hold their type defaults, so
		/// enableVisibilityAnalytics reads false.
		/// </summary>
		public static float visibilityMinTime { get; private set; }
		public static BoundsType visibilityBoundsType { get; private set; }
		public static bool enableTestDrawBounds { get; private set; }
		public static bool enableShowAnalytics { get; private set; }

		/// <summary>
		/// Visibility analytics is off exactly when the proportion is 0, for example with
		/// "percents=0".
		/// </summary>
		public static bool enableVisibilityAnalytics { get { return visibilityProportion > 0; } }

		#endregion
		//--------------------------------
		#region Methods.

		public static void ParseAnalyticsKey()
		{
			if (_parsedAnalyticsKey)
			{
				return;
			}

			// Values of 'Do' case are set, in case RemoteSettings string is unparseble.

			// Do.
			visibilityProportion = 0.5f;
			visibilityMinTime = 1f;
			visibilityBoundsType = BoundsType.Visual;
			enableTestDrawBounds = false;
			enableShowAnalytics = true;


			// Parse.
			var iconAnalyticsKey = CPRemoteSettings.iconAnalyticsKey;
			if (RemoteSettings.HasKey(iconAnalyticsKey))
			{
				var keysArr = CPRemoteSettings.ParseRemoteSettingsString(iconAnalyticsKey);

				// Percents.
				string curKey = "percents";
				int percents = 0;

				if (keysArr.ContainsKey(curKey) && int.TryParse(keysArr[curKey], out percents))
				{
					// For example, "percents=35" gives 0.35 and "percents=-5" gives 0.
					visibilityProportion = Mathf.Clamp(percents, 0, 100) / 100f; // In range [0..1] inclusively.
				}

				// Min time.
				curKey = "minTime";
				float minTime = 0;

				// The invariant culture makes "1.5" parse the same on every device locale. The
				// value is not range-checked.
				if (keysArr.ContainsKey(curKey) && float.TryParse(keysArr[curKey], NumberStyles.Float, CultureInfo.InvariantCulture, out minTime))
				{
					visibilityMinTime = minTime;
				}


				// Bounds.
				curKey = "bounds";
				var boundsType = BoundsType.Visual;

				if (keysArr.ContainsKey(curKey) && CPRemoteSettings.TryParseEnum(keysArr[curKey], ref boundsType))
				{
					visibilityBoundsType = boundsType;
				}

				// Drawing bounds.
				var enableDrawBounds = false;

				// Show this option only in debug mode to avoid artifacts during live ads (i.e. in release mode).
				if (Debug.isDebugBuild)
				{
					// In release builds this block is skipped, so enableTestDrawBounds keeps its
					// default of false.
					curKey = "testDrawBounds";

					if (keysArr.ContainsKey(curKey) && CPRemoteSettings.TryParseBool(keysArr[curKey], ref enableDrawBounds))
					{
						enableTestDrawBounds = enableDrawBounds;
					}
				}


				// Show content.
				curKey = "showEvent";

				// This reuses enableDrawBounds as a scratch variable. TryParseBool writes it only
				// on success, and the property is assigned only then, so no earlier value carries
				// over.
				if (keysArr.ContainsKey(curKey) && CPRemoteSettings.TryParseBool(keysArr[curKey], ref enableDrawBounds))
				{
					enableShowAnalytics = enableDrawBounds;
				}
			}

			// The flag is set even when the key is missing, so the defaults become final for this
			// run.
			_parsedAnalyticsKey = true;
		}

		#endregion
		#region Private fields.

		private static bool _parsedAnalyticsKey;

		#endregion
	}

	#endregion
	//===============================================
}
