/*
 * Builds an analytics event name from seven string slots kept in KeyParameters order: mode,
 * module, store, topic, action, language, country. The constructors fill module, store, topic and
 * action, and turn null or empty text into "unknown". The fluent setters fill the remaining slots
 * on the same instance. Create and ToString join the set slots with underscores and skip null or
 * empty ones, so new AnalyticsKey("m", "", "a") gives "m_all_unknown_a".
 */
using System;
using System.Linq;

public class AnalyticsKey {
  /// <summary>
  /// Member order fixes both the array index of each slot and its place in the joined key.
  /// </summary>
  enum KeyParameters {
    Mode,
    Module,
    Store,
    Topic,
    Action,
    Lang,
    Country
  }

  const string _defaultStoreValue = "all";
  const string _emptyParameterValue = "unknown";

  string[] _parameters;
  public string[] parameters {
    get {
      return _parameters;
    }
  }

  /// <summary>
  /// -1 means not yet computed; the getter then caches the KeyParameters name count, which is
  /// seven.
  /// </summary>
  static int __numberOfParameters = -1;
  static int _numberOfParameters {
    get {
      if (__numberOfParameters == -1) {
        __numberOfParameters = Enum.GetNames(typeof(KeyParameters)).Length;
      }
      return __numberOfParameters;
    }
  }

  /// <summary>
  /// A three-argument call binds here, not to the next constructor, because C# prefers the overload
  /// with no omitted optional parameters; the store slot is then "all".
  /// </summary>
  public AnalyticsKey(string module, string topic, string action){
    _parameters = new string[_numberOfParameters];
    _parameters[(int)KeyParameters.Module] = !string.IsNullOrEmpty(module) ? module : _emptyParameterValue;
    _parameters[(int)KeyParameters.Store] = _defaultStoreValue;
    _parameters[(int)KeyParameters.Topic] = !string.IsNullOrEmpty(topic) ? topic : _emptyParameterValue;
    _parameters[(int)KeyParameters.Action] = !string.IsNullOrEmpty(action) ? action : _emptyParameterValue;
  }

  /// <summary>
  /// With setStore true, the store slot is the short name of AutoDetect's result, and a store with
  /// no short name still gives "all".
  /// </summary>
  public AnalyticsKey(string module, string topic, string action, bool setStore = false){
    _parameters = new string[_numberOfParameters];
    _parameters[(int)KeyParameters.Module] = !string.IsNullOrEmpty(module) ? module : _emptyParameterValue;
    _parameters[(int)KeyParameters.Store] = !setStore ? _defaultStoreValue : GetStoreShortName(CyreDorStore.std.AutoDetect());
    _parameters[(int)KeyParameters.Topic] = !string.IsNullOrEmpty(topic) ? topic : _emptyParameterValue;
    _parameters[(int)KeyParameters.Action] = !string.IsNullOrEmpty(action) ? action : _emptyParameterValue;
  }

  public static string GetStoreShortName(CyreDorStore store){
    switch( store ) {
      case CyreDorStore.apple:
        return "app";
      case CyreDorStore.amazon:
        return "ama";
      case CyreDorStore.google:
        return "goo";
      default:
        return _defaultStoreValue;
    }
  }

  public static string Create(AnalyticsKey key){
    // Example: Mode "exp", module "rennovia", store "goo", topic "ot", action "graphicsAPI" gives
    // "exp_rennovia_goo_ot_graphicsAPI".
    return string.Join("_", key.parameters.Where( s => !string.IsNullOrEmpty(s) ).ToArray());
  }

  public AnalyticsKey SetStore(CyreDorStore store){
    _parameters[(int)KeyParameters.Store] = GetStoreShortName(store);
    return this;
  }

  public AnalyticsKey SetStore(){
    SetStore(CyreDorStore.std.AutoDetect());
    return this;
  }

  public AnalyticsKey SetLanguage(CyreDorUILang lang){
    _parameters[(int)KeyParameters.Lang] = lang.ConvertToString();
    return this;
  }

  public AnalyticsKey SetLanguage(){
    SetLanguage(AppState.instance.currentLang);
    return this;
  }

  public AnalyticsKey SetCountry(CyreDorCountryCode countryCode){
    _parameters[(int)KeyParameters.Country] = countryCode.ConvertToString();
    return this;
  }

  /// <summary>
  /// MarkAsExperimental and MarkAsTest write the same mode slot, so the last call decides the first
  /// part of the key.
  /// </summary>
  public AnalyticsKey MarkAsExperimental(){
    _parameters[(int)KeyParameters.Mode] = "exp";
    return this;
  }

  public AnalyticsKey MarkAsTest(){
    _parameters[(int)KeyParameters.Mode] = "test";
    return this;
  }

  public override string ToString() {
    return string.Join("_", parameters.Where( s => !string.IsNullOrEmpty(s) ).ToArray());
  }
}
