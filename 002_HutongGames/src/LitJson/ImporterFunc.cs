/*
 * Conversion callbacks; the internal form maps object to object, the public form maps TJson to
 * TValue.
 */
namespace LitJson
{
	internal delegate object ImporterFunc (object input);
	public delegate TValue   ImporterFunc<TJson, TValue> (TJson input);
}
