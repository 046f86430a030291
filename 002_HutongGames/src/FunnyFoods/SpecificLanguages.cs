/*
 * Seven language codes numbered 0 to 6 in declared order, ru first.
 */
using FunnyFoods;

namespace FunnyFoods
{
	public enum SpecificLanguages
	{
		ru,
		de,
		fr,
		es,
		pt,
		it,
		uk
	}
}
