/*
 * Static holder of the review prompt settings: parental gate, always-store and the maximum number
 * of shows. The static constructor sets defaults, subscribes to RemoteSettings updates and pulls
 * the remote values at once, so the first access to any property already sees them. Each pull uses
 * the current values as defaults and saves the result to MgLocalPrefs.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.ReviewRequest
{
    public static class ReviewSettingManager
    {
        #region Public properties

        public static bool IsParentalGateEnabled { get; private set; }

        public static bool IsAlwaysStoreEnabled { get; private set; }

        public static int MaxShowCount { get; private set; }

        #endregion

        #region Constructors

        static ReviewSettingManager()
        {
            IsParentalGateEnabled = true;
            IsAlwaysStoreEnabled = false;
            // Defaults used when remote settings hold no value: gate on, always-store off, two
            // shows.
            MaxShowCount = 2;

            if (_ratuSettingsOnUpdatedHandler == null)
                _ratuSettingsOnUpdatedHandler = UpdateSettings;

            // Later remote updates re-run UpdateSettings, so these values can change while the app
            // runs.
            RemoteSettings.Updated += _ratuSettingsOnUpdatedHandler;

            UpdateSettings();
        }

        #endregion

        #region Private methods

        #region System saving space

        static void ReadData()
        {
            int value = Convert(IsAlwaysStoreEnabled);
            if (MgLocalPrefs.instance.GetInt(_playerPrefsPrefix + "IsAlwaysStoreEnabled", ref value))
            {
                IsAlwaysStoreEnabled = Convert(value);
            }

            value = Convert(IsParentalGateEnabled);
            if (MgLocalPrefs.instance.GetInt(_playerPrefsPrefix + "IsParentalGateEnabled", ref value))
            {
                IsParentalGateEnabled = Convert(value);
            }

            value = MaxShowCount;
            if (MgLocalPrefs.instance.GetInt(_playerPrefsPrefix + "MaxShowCount", ref value))
            {
                MaxShowCount = value;
            }
        }

        static void SaveData()
        {
            MgLocalPrefs.instance.SetInt(_playerPrefsPrefix + "IsParentalGateEnabled", Convert(IsParentalGateEnabled));
            MgLocalPrefs.instance.SetInt(_playerPrefsPrefix + "IsAlwaysStoreEnabled", Convert(IsAlwaysStoreEnabled));
            MgLocalPrefs.instance.SetInt(_playerPrefsPrefix + "MaxShowCount", MaxShowCount);
            MgLocalPrefs.instance.Save(true);
        }

        #endregion

        #region Remote settings

        private static void UpdateSettings()
        {
            // Remote ints map to booleans through Convert: 0 is false and any other value is true.
            // A missing key keeps the current value, e.g. MaxShowCount stays 2 until the server
            // sends one.
            IsParentalGateEnabled = Convert(RemoteSettings.GetInt(key: new RennoviaAnalyticsKey("rw", "pg", true).ToString(),
                defaultValue: Convert(IsParentalGateEnabled)));

            IsAlwaysStoreEnabled = Convert(RemoteSettings.GetInt(key: new RennoviaAnalyticsKey("rw", "moveToStore", true).ToString(),
                defaultValue: Convert(IsAlwaysStoreEnabled)));

            MaxShowCount = RemoteSettings.GetInt(key: new RennoviaAnalyticsKey("rw", "maxShows", true).ToString(),
                defaultValue: MaxShowCount);

            // Writes all three values and forces a save after every update.
            SaveData();
        }

        #endregion

        #region Converters

        static bool Convert(int value)
        {
            // Any nonzero value maps to true, e.g. 2 gives true.
            return value != default(int);
        }

        static int Convert(bool value)
        {
            return value ? 1 : 0;
        }

        #endregion

        #endregion

        #region Private members


        private const string _playerPrefsPrefix = "rennovia/rw/";
        private static RemoteSettings.UpdatedEventHandler _ratuSettingsOnUpdatedHandler;
        #endregion
    }
}
