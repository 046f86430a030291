/*
 * Supplies a player identifier that stays the same across sessions, stored in MgLocalPrefs under a
 * fixed key. On first use it asks Unity for the advertising ID asynchronously. The callback saves
 * that ID, or else the device identifier, or else a new GUID, and caches it in _UserID. If the
 * request cannot start, the fallback is chosen and saved at once. Run starts this lookup early,
 * before UserID is read.
 */
using UnityEngine;
using RENNOVIA.Services.iOS;

namespace RENNOVIA.Services.UserIdentification
{
	public static class IdentificationManager
	{
		private const string USER_ID_KEY = "MAGEUSERID";
		private const string SERVICE_NAME = "MAGEUSERSERVICE";

		/// <summary>
		/// Held in a static field so the delegate passed to Unity is created once and stays
		/// referenced until the callback arrives.
		/// </summary>
		private static Application.AdvertisingIdentifierCallback androidAID_CB;


		public static void Run()
		{
			GetUserId();
		}

		/// <summary>
		/// While the advertising request is pending, GetUserId returns null, so this getter yields
		/// null and looks up again on each read until OnAndroidAID fills _UserID.
		/// </summary>
		public static string UserID
		{
			get {
				if (string.IsNullOrEmpty(_UserID))
				{
					_UserID = GetUserId();
				}

				return _UserID;
			}
		}

		private static string _UserID = string.Empty;

		/// Retrieves the user's identification string
		private static string GetUserId()
		{
			// ANDROID
			return GetUserID_Android();
		}

		// ---------------------------------------------------------------------
		// Retrieve an ID for the various platforms
		// ---------------------------------------------------------------------

		// Get user ID for IOS devices
		private static string GetUserID_IOS()
		{
			// Attempt to load the ID from the system keychain
			string userID = KeyChain.GetSharedString(USER_ID_KEY, SERVICE_NAME);

			// Could not find it in the keychain
			if (string.IsNullOrEmpty(userID))
			{

				// Use the device's unique identifier
				userID = SystemInfo.deviceUniqueIdentifier;

				// as a last resort we use a locally generated ID
				if (string.IsNullOrEmpty(userID))
				{
					// Saved to the keychain below, so a GUID is made only when no keychain entry
					// exists.
					userID = System.Guid.NewGuid().ToString();
				}

				// Save it to the local key-chain for later use
				KeyChain.SetSharedString(USER_ID_KEY, userID, SERVICE_NAME);
			}

			Debug.Log("IdentificationManager: User ID: " + userID);

			return userID;
		}

		private static string GetUserID_Android()
		{
			string userID = string.Empty;

			// A saved value wins, so the ID chosen on the first run is kept on later runs.
			if (MgLocalPrefs.instance.GetValue(USER_ID_KEY, ref userID) && !string.IsNullOrEmpty(userID))
			{
				// get the existing ID
				Debug.Log("IdentificationManager: User ID: " + userID);
				return userID;
			}
			else
			{
				if (androidAID_CB == null)
				{
					androidAID_CB = OnAndroidAID;
				}

				// True means Unity accepted the request and will call OnAndroidAID later, so null
				// is returned to signal that no ID is known yet.
				if (Application.RequestAdvertisingIdentifierAsync(androidAID_CB))
				{
					return null;
				}
				else
				{
					// The request could not start, so the fallback is chosen now and saved,
					// letting the next launch read it from prefs.
					userID = SystemInfo.deviceUniqueIdentifier;

					// as a last resort we use a locally generated ID
					if (string.IsNullOrEmpty(userID))
					{
						userID = System.Guid.NewGuid().ToString();
					}

					MgLocalPrefs.instance.SetValue(USER_ID_KEY, userID);
					MgLocalPrefs.instance.Save(true);
					return userID;
				}
			}
		}

		/// <summary>
		/// advertisingId is used only when it is not empty and trackingEnabled is true. error is
		/// not read.
		/// </summary>
		private static void OnAndroidAID(string advertisingId, bool trackingEnabled, string error)
		{
			string userID = string.Empty;
			if(trackingEnabled && !string.IsNullOrEmpty(advertisingId))
			{
				MgLocalPrefs.instance.SetValue(USER_ID_KEY, advertisingId);
				MgLocalPrefs.instance.Save(true);
				_UserID = advertisingId;

				Debug.Log("IdentificationManager: User ID: " + advertisingId);
			}
			else
			{
				userID = SystemInfo.deviceUniqueIdentifier;

				// as a last resort we use a locally generated ID
				if (string.IsNullOrEmpty(userID))
				{
					userID = System.Guid.NewGuid().ToString();
				}

				MgLocalPrefs.instance.SetValue(USER_ID_KEY, userID);
				MgLocalPrefs.instance.Save(true);
				_UserID = userID;

				Debug.Log("IdentificationManager: User ID: " + userID);

			}
		}

		// Get user ID for all other devices
		private static string GetUserID_OTHER()
		{
			// we only have the unique identifier
			string userID = SystemInfo.deviceUniqueIdentifier;

			// Nothing is stored, so the result is only as stable as
			// SystemInfo.deviceUniqueIdentifier.
			Debug.Log("IdentificationManager: User ID: " + userID);

			return userID;
		}
	}
}
