// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; each custom event is checked as the service does, recorded for tests and logged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, TooManyItems = 3, InvalidData = 6 }

    public static class Analytics
    {
        /// <summary>Stand-in only: a custom event as it was sent.</summary>
        public sealed class Record
        {
            public readonly string name;
            public readonly IReadOnlyDictionary<string, object> parameters;
            internal Record(string name, IDictionary<string, object> parameters)
            {
                this.name = name;
                this.parameters = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            }
        }

        private static readonly List<Record> sent = new List<Record>();

        static Analytics()
        {
            EngineHost.Resetting += () => sent.Clear();
        }

        /// <summary>Stand-in only: the custom events sent since the last reset, oldest first.</summary>
        public static IReadOnlyList<Record> events { get { return sent; } }

        public static AnalyticsResult SetUserId(string userId)
        {
            Debug.Log("Analytics.SetUserId " + userId);
            return AnalyticsResult.Ok;
        }

        /// <summary>As the service: a name is needed, at most 10 parameters; an event that breaks this is not sent.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var result = string.IsNullOrEmpty(customEventName) ? AnalyticsResult.InvalidData
                : eventData != null && eventData.Count > 10 ? AnalyticsResult.TooManyItems : AnalyticsResult.Ok;
            var text = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}";
            Debug.Log("Analytics.CustomEvent " + customEventName + text + (result == AnalyticsResult.Ok ? "" : " not sent: " + result));
            if (result == AnalyticsResult.Ok) sent.Add(new Record(customEventName, eventData));
            return result;
        }
    }
}
