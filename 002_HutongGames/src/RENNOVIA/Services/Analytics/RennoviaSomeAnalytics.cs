/*
 * Keeps per-install usage figures in MgLocalPrefs: launch count, first launch time and total play
 * time, the times stored as whole minutes. DoAwake loads and updates them once, and Start, which
 * Unity runs after Awake, sends a one-time graphics API event. OnApplicationPause folds the
 * current session into the stored play time when pausing and restarts the session clock on resume.
 */
using System;
using RENNOVIA.Services.Analytics;
using UnityEngine;

namespace RENNOVIA.Services.Analytics
{
    public class RennoviaSomeAnalytics : GlobalSingletonBehaviour<RennoviaSomeAnalytics>
    {
        private const string KEY_CURRENT_GAME_LAUNCH_COUNT = "CurrentGameLaunchCount";
        private const string KEY_TIME_FIRST_LAUNCH_IN_MINUTES = "TimeFristLaunchInMinutes";
        private const string KEY_TOTAL_GAME_TIME_IN_MINUTES = "TotalGameTimeInMinutes";
        private const string KEY_GRAPHICS_API = "GRAPHICS_API_INFO";

        private static int _totalGameTimeInMinutes = 0;
        private static long _timeSessionsStart = 0;
        /// <summary>
        /// DateTime ticks are 100 ns, so one minute is 60 × 10,000,000 = 600,000,000 ticks.
        /// </summary>
        public const long TicksToMinutes = 600000000;

        private MgLocalPrefs _localPrefs;

        public static int GameLaunchCount { get; private set; }

        public static int FirstLaunch { get; private set; }

        public static int TimeSinceFirstLaunch { get { return (int)(DateTime.Now.Ticks / TicksToMinutes) - FirstLaunch; } }

        /// <summary>
        /// Whole minutes since the session clock started, plus the stored total: a stored 10 and
        /// 125 s of session give 10 + 2 = 12, with the partial minute truncated.
        /// </summary>
        public static int TotalInGameTime { get { return (int)((DateTime.Now.Ticks - _timeSessionsStart) / TicksToMinutes + _totalGameTimeInMinutes); } }

        protected override void DoAwake()
        {
            _localPrefs = MgLocalPrefs.instance;

            int count = 0;

            // Launch count
            _localPrefs.GetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, ref count);
            GameLaunchCount = count + 1;
            _localPrefs.SetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, GameLaunchCount);

            // Time of game first launch - in minutes!
            if (_localPrefs.GetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, ref count))
            {
                FirstLaunch = count;
            }
            else
            {
                var localTimeNow = DateTime.Now;
                FirstLaunch = (int)(localTimeNow.Ticks / TicksToMinutes);
                _localPrefs.SetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, FirstLaunch);
            }

            // Time in game
            count = 0;
            _localPrefs.GetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, ref count);
            _totalGameTimeInMinutes = count;

            _timeSessionsStart = DateTime.Now.Ticks;

            _localPrefs.Save(true);
        }
    private void Start() {
      // The key is written and saved before the event is sent, so this event goes out at most once
      // per install even if sending fails.
      if (!_localPrefs.HasKey(KEY_GRAPHICS_API)) {
        _localPrefs.SetInt(KEY_GRAPHICS_API, 1);
        _localPrefs.Save(true);
        var key = new RennoviaAnalyticsKey("ot", "graphicsAPI").SetStore().MarkAsExperimental();
        AnalyticsService.instance.TrackEvent(AnalyticsKey.Create(key),
          new System.Collections.Generic.Dictionary<string, object>() { { "graphics_api", SystemInfo.graphicsDeviceType.ToString() } }
          );
      }
    }

    private void OnApplicationPause(bool pause)
    {
      if (!pause)
      {
        _timeSessionsStart = DateTime.Now.Ticks;
      }
      else
      {
        int localTime = _totalGameTimeInMinutes;

        _totalGameTimeInMinutes = TotalInGameTime;

        // Writes only when the whole-minute total changed, so pauses that do not cross a minute
        // boundary cause no save.
        if (_totalGameTimeInMinutes != localTime)
        {
          _localPrefs.SetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, _totalGameTimeInMinutes);
          _localPrefs.Save(true);
        }
      }
    }
  }
}
