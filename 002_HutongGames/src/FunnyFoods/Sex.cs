/*
 * Three values; HE is 0 and therefore the default.
 */
using FunnyFoods;

namespace FunnyFoods
{
	public enum Sex
	{
		HE,
		SHE,
		IT
	}
}
