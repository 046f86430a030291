/*
 * IntType is 0, so an unset variable type means IntType.
 */
namespace RSLoader
{
	public enum VariableTypeRS
	{
		IntType = 0,
		StringType = 1,
		FloatType = 2
	}
}
