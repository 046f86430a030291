/// <summary>
/// Holds a 24-hour date-time format with dot-separated date parts and millisecond precision.
/// </summary>
public static class MgFormatHelper
{
	public const string utcDateTimeFormat = "yyyy.MM.dd HH:mm:ss.fff";
}
