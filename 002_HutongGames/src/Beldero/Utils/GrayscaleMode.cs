/*
 * Grayscale formulas whose values follow declaration order, Lightness first.
 */
namespace Beldero.Utils
{
	public enum GrayscaleMode
	{
		Lightness,
		Luminosity,
		Average,
		Perceived,
		W3C
	}
}
