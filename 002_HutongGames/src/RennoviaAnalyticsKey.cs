using RENNOVIA.Services.Analytics;
using UnityEngine.Analytics;

/// <summary>
/// Keys built here always use the module name "rennovia".
/// </summary>
public class RennoviaAnalyticsKey : AnalyticsKey {
  public RennoviaAnalyticsKey(string topic, string action) : base("rennovia", topic, action) {    
  }

  public RennoviaAnalyticsKey(string topic, string action, bool setStore = false) : base("rennovia", topic, action, setStore) {
  }
}
