/*
 * Interpolation kinds numbered 0 to 3, from Linear to Hermite.
 */
namespace Beldero.Utils
{
	public enum SplineType
	{
		Linear,
		Cubic,
		Catmull,
		Hermite
	}
}
