/*
 * Export callbacks that write a value to a JsonWriter; the internal form is untyped and the public
 * form is typed.
 */
namespace LitJson
{
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T>    (T obj, JsonWriter writer);
}
