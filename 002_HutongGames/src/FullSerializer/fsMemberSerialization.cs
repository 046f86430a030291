/*
 * Member selection policy: OptIn 0, OptOut 1, Default 2.
 */
namespace FullSerializer
{
	public enum fsMemberSerialization
	{
		OptIn,
		OptOut,
		Default
	}
}
