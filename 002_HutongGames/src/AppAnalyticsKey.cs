/// <summary>
/// Analytics key whose module is always "app" and whose store starts as "all".
/// </summary>
public class AppAnalyticsKey : AnalyticsKey {
  public AppAnalyticsKey(string topic, string action) : base("app", topic, action) {
  }
}
