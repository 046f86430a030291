/*
 * Expand is 0 and the default; Fixed is 1.
 */
namespace FullInspector.LayoutToolkit
{
	public enum fiExpandMode
	{
		Expand,
		Fixed
	}
}
