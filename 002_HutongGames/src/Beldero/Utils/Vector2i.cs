// The maker's integer 2D vector: the offset to the nearest seed that the distance transform keeps per pixel.
namespace Beldero.Utils
{
	public struct Vector2i
	{
		public int x;
		public int y;

		public Vector2i( int x, int y )
		{
			this.x = x;
			this.y = y;
		}
	}
}
