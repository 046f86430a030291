/*
 * Severity levels 0 to 3; None is the default.
 */
namespace FullInspector
{
	public enum CommentType
	{
		None,
		Info,
		Warning,
		Error
	}
}
