// The maker's 16-bit palettes: each maps a colour to the nearest one a 16-bit texture format can hold (4 bits a channel, or 5-6-5 bits of RGB), for dithering.
using System;
using UnityEngine;

namespace Beldero.Utils
{
	public static class ColorPalette
	{
		public static Color RGBA4444( Color c )
		{
			return new Color( Level( c.r, 15 ), Level( c.g, 15 ), Level( c.b, 15 ), Level( c.a, 15 ) );
		}

		/// <summary>Alpha is not stored in RGB565 and is left as it is.</summary>
		public static Color RGB565( Color c )
		{
			return new Color( Level( c.r, 31 ), Level( c.g, 63 ), Level( c.b, 31 ), c.a );
		}

		static float Level( float v, int levels )
		{
			return (float)Math.Round( Mathf.Clamp01( v ) * levels ) / levels;
		}
	}

	public static class Color32Palette
	{
		public static Color32 RGBA4444( Color32 c )
		{
			return new Color32( Level( c.r, 15 ), Level( c.g, 15 ), Level( c.b, 15 ), Level( c.a, 15 ) );
		}

		public static Color32 RGB565( Color32 c )
		{
			return new Color32( Level( c.r, 31 ), Level( c.g, 63 ), Level( c.b, 31 ), c.a );
		}

		/// <summary>
		/// The nearest of the levels, as the smallest byte that GraphicsExtensions.ToBytes (v * levels / 255,
		/// truncated) packs to that level again.
		/// </summary>
		static byte Level( byte v, int levels )
		{
			var l = (v * levels + 127) / 255;
			return (byte)((l * 255 + levels - 1) / levels);
		}
	}
}
