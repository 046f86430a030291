/*
 * Sends named events with string-keyed payloads to Unity Analytics. Each tracking method builds or
 * takes a payload dictionary and stamps it through AddCurrentData with the app version read in
 * DoAwake and a UTC send time. It then hands the payload to LogEvent and returns early when
 * isEditor is set. Otherwise it sends the payload as a custom event and afterwards takes
 * appVersion back out. The shorter TrackEvent overloads only fill in "Default" for category and
 * subcategory, and neither value is put into the payload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsService : GlobalSingletonBehaviour<AnalyticsService> {

  private bool isEditor;

  private string _defaultCategory = "Default";
  private string _defaultSubCategory = "Default";

  /// <summary>
  /// Stays empty until DoAwake reads Application.version, so events tracked before that carry an
  /// empty appVersion.
  /// </summary>
  private string _appVersion = string.Empty;

  public AnalyticsService() {
  }

  public void SetUserIdentity( string userId ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"value", userId}
        };
    LogEvent("SetUserIdentity", args);
    if (isEditor)
      return;
    Analytics.SetUserId(userId);
  }

  public void TrackScreen( string screenName ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"value", screenName}
        };
    LogEvent("Location", args);
    if (isEditor)
      return;
    Analytics.CustomEvent("Location", args);
  }

  public void TrackDeeplink( string deeplink ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"value", deeplink}
        };
    LogEvent("Deeplink", args);
    if (isEditor)
      return;
    Analytics.CustomEvent("Deeplink", args);
  }

  public void TrackTransaction( string productId, string transactionId, decimal price, string currencyCode ) {
    if (isEditor)
      return;
  }

  public void TrackTransactionError( string productId, string error ) {
    if (isEditor)
      return;
  }

  public void TrackException( Exception e ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"message", e.Message},
            {"type", e.GetType().Name},
            {"stackTrace", e.StackTrace}
        };
    AddCurrentData(ref args);
    LogEvent("Error", args);
    if (isEditor)
      return;
    Analytics.CustomEvent("Error", args);
    RemoveCurrentData(ref args);
  }

  /// <summary>
  /// The caller's dictionary is changed in place: appVersion and sendTime are added when absent,
  /// and after sending only appVersion is removed. Because existing keys are not overwritten, a
  /// dictionary reused for a later call keeps its first sendTime. A null args is replaced by a new
  /// Dictionary, but any other IDictionary implementation must be a Dictionary&lt;string,
  /// object&gt; at run time to pass the cast for LogEvent.
  /// </summary>
  public void TrackEvent( string eventCategory, string eventSubCategory, string eventName, IDictionary<string, object> args ) {
    AddCurrentData(ref args);
    LogEvent(eventName, (Dictionary<string, object>)args);
    if (isEditor)
      return;
    Analytics.CustomEvent(eventName, args);
    RemoveCurrentData(ref args);
  }

  public void TrackEvent( string eventCategory, string eventName, IDictionary<string, object> args ) {
    TrackEvent(eventCategory, _defaultSubCategory, eventName, args);
  }

  public void TrackEvent( string eventName, IDictionary<string, object> args ) {
    TrackEvent(_defaultCategory, _defaultSubCategory, eventName, args);
  }

  /// <summary>
  /// Wraps the single value under the key "value"; the long overload below does the same with a
  /// boxed long.
  /// </summary>
  public void TrackEvent( string eventCategory, string eventSubCategory, string eventName, string value ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"value", value}
        };
    AddCurrentData(ref args);
    LogEvent(eventName, args);
    if (isEditor)
      return;
    Analytics.CustomEvent(eventName, args);
    RemoveCurrentData(ref args);
  }

  public void TrackEvent( string eventCategory, string eventName, string value ) {
    TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
  }

  public void TrackEvent( string eventName, string value ) {
    TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
  }

  public void TrackEvent( string eventCategory, string eventSubCategory, string eventName, long value ) {
    Dictionary<string, object> args = new Dictionary<string, object> {
            {"value", value}
        };
    AddCurrentData(ref args);
    LogEvent(eventName, args);
    if (isEditor)
      return;
    Analytics.CustomEvent(eventName, args);
    RemoveCurrentData(ref args);
  }

  public void TrackEvent( string eventCategory, string eventName, long value ) {
    TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
  }

  public void TrackEvent( string eventName, long value ) {
    TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
  }

  void LogEvent( string name, Dictionary<string, object> eventData ) {
  }

  public void Run() {
  }

  protected override void DoAwake() {
    _appVersion = Application.version;
  }

  /// <summary>
  /// Takes args by ref so that a null payload can be replaced; the new dictionary is left empty,
  /// with neither appVersion nor sendTime added. Keys the caller already set are kept, not
  /// overwritten.
  /// </summary>
  void AddCurrentData( ref Dictionary<string, object> args ) {
    if (args == null) {
      args = new Dictionary<string, object>();
    } else {
      if (!args.ContainsKey("appVersion")) {
        args.Add("appVersion", _appVersion);
      }
      if (!args.ContainsKey("sendTime")) {
        // "HH" is a 24-hour clock, so 01:00 and 13:00 stay distinct.
        args.Add("sendTime", DateTime.UtcNow.ToString("yy.MM.dd.HH:mm:ss.fff"));
      }
    }
  }

  /// <summary>
  /// Same steps for an IDictionary variable, needed because a ref argument must match the parameter
  /// type exactly.
  /// </summary>
  void AddCurrentData( ref IDictionary<string, object> args ) {
    if (args == null) {
      args = new Dictionary<string, object>();
    } else {
      if (!args.ContainsKey("appVersion")) {
        args.Add("appVersion", _appVersion);
      }
      if (!args.ContainsKey("sendTime")) {
        args.Add("sendTime", DateTime.UtcNow.ToString("yy.MM.dd.HH:mm:ss.fff"));
      }
    }
  }

  /// <summary>
  /// Removes only appVersion, so sendTime stays in the caller's dictionary; does nothing when args
  /// is null or lacks the key.
  /// </summary>
  void RemoveCurrentData( ref Dictionary<string, object> args ) {
    if (args == null || !args.ContainsKey("appVersion")) 
      return;
    args.Remove("appVersion");
  }

  void RemoveCurrentData( ref IDictionary<string, object> args ) {
    if (args == null || !args.ContainsKey("appVersion"))
      return;
    args.Remove("appVersion");
  }

}
