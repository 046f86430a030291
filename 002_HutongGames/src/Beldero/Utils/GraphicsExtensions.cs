/*
 * Extension methods for Pixmap pixel buffers: separable kernel resampling, alpha-based cropping,
 * exact-colour flood fill, upload to a Unity Texture2D, Floyd–Steinberg dithering toward 16-bit
 * palettes, packing to and from raw texture byte layouts, and squared Euclidean distance
 * transforms. The Color and Color32 Resampled overloads read filter spans and weights that
 * MagicKernel.CalcKernels leaves in MagicKernel's fields, so they compute those first and then
 * loop over them. Resampled returns a new pixmap, while Resample swaps the new array and size into
 * the existing one. Dithering, FromBytes and the distance transforms work in place on a pixel
 * array; the transforms first seed a result pixmap from a source pixmap and then propagate over
 * it.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

namespace Beldero.Utils
{
	public static class GraphicsExtensions
	{
		/// <summary>
		/// Used as the minus and plus infinity bounds in the float distance transform, bracketing
		/// every parabola intersection so the envelope stack never empties and the phase-two scan
		/// always stops.
		/// </summary>
		const float F_INF = 1e20f;

		public static Vector2 size(this Texture tex)
		{
			return new Vector2(tex.width, tex.height);
		}

		/// <summary>
		/// Each output pixel is a weighted sum over a rectangle of source pixels. For each source
		/// row in the vertical span, the horizontal span is summed with wx weights, and that row
		/// sum is scaled by the row's wy weight. All four channels, alpha included, are weighted,
		/// and results are not clamped.
		/// </summary>
		public static Pixmap<Color> Resampled(this Pixmap<Color> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			// _AspectSizeSame takes the sizes by ref and can change them before they are used;
			// when it returns true the result is a plain copy and no filtering happens.
			if (pixmap._AspectSizeSame(ref w_new, ref h_new, keep_aspect))
			{
				return pixmap.Copy();
			}
			// Fills kx/ky (per output column and row: source span min..max and ki, the first index
			// into wx/wy) for these sizes; the loops below read only this, so it must run first.
			MagicKernel.CalcKernels(pixmap.w, pixmap.h, w_new, h_new);
			var pix = new Pixmap<Color>(w_new, h_new);
			// k walks the output array row-major, matching the j/i nesting.
			var k = 0;
			for (var j = 0; j < h_new; ++j)
			{
				var ky = MagicKernel.ky[j];
				for (var i = 0; i < w_new; ++i)
				{
					var kx = MagicKernel.kx[i];
					var out2 = new Color();
					// jc_ is the source row and jc_i_ its weight index; they advance together, so
					// wy[ky.ki] pairs with row ky.min.
					for (int jc_ = ky.min, jc_i_ = ky.ki; jc_ <= ky.max; ++jc_, ++jc_i_)
					{
						float jc_w_ = MagicKernel.wy[jc_i_];
						var out1 = new Color();
						// Filter row (horizontal)
						for (int ic_ = kx.min, ic_i_ = kx.ki; ic_ <= kx.max; ++ic_, ++ic_i_)
						{
							float ic_w_ = MagicKernel.wx[ic_i_];
							// Source pixels are indexed row-major as column + row * width.
							var p = pixmap.pixels[ic_ + jc_ * pixmap.w];
							out1.r += p.r * ic_w_;
							out1.g += p.g * ic_w_;
							out1.b += p.b * ic_w_;
							out1.a += p.a * ic_w_;
						}
						// Convolve with column value
						out2.r += out1.r * jc_w_;
						out2.g += out1.g * jc_w_;
						out2.b += out1.b * jc_w_;
						out2.a += out1.a * jc_w_;
					}
					pix.pixels[k++] = new Color(
						out2.r,
						out2.g,
						out2.b,
						out2.a);
				}
			}
			return pix;
		}

		/// <summary>
		/// Builds a resampled pixmap and takes over its array and size. The sizes, possibly
		/// adjusted by _AspectSizeSame, are passed on, so the inner call uses the default
		/// keep_aspect.
		/// </summary>
		public static void Resample(this Pixmap<Color> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			if (pixmap._AspectSizeSame(ref w_new, ref h_new, keep_aspect))
			{
				return;
			}
			var tmp = pixmap.Resampled(w_new, h_new);
			// The pixel array reference is replaced, not written into, so other holders of the old
			// array keep the old image.
			pixmap.pixels = tmp.pixels;
			pixmap.w = tmp.w;
			pixmap.h = tmp.h;
		}

		// Crop & FloodFill

		public static Pixmap<Color> Crop(this Pixmap<Color> pixmap, float level = 0.0f)
		{
			// The predicate given to the generic Crop keeps a pixel when alpha is above level;
			// with the default 0 only fully transparent pixels count as empty.
			return pixmap.Crop(
				c =>
				{
					return c.a > level;
				});
		}


		public static void FloodFill(this Pixmap<Color> pixmap, int sx, int sy, Color replacement)
		{
			// Region membership is exact equality on all four float channels, so colours differing
			// by any rounding amount stop the fill.
			pixmap.FloodFill(
				sx,
				sy,
				replacement,
				(c0, c1) =>
				{
					return c0.r == c1.r && c0.g == c1.g && c0.b == c1.b && c0.a == c1.a;
				});
		}

		// Texture2D.ToTexture

		public static Texture2D ToTexture(this Pixmap<Color> pixmap, Texture tex)
		{
			return pixmap.ToTexture(tex, false);
		}

		/// <summary>
		/// tex must be a Texture2D or the cast throws InvalidCastException. Pixels are written with
		/// SetPixels, Apply uploads them and rebuilds mip levels when mipmap is true, and the same
		/// texture object is returned.
		/// </summary>
		public static Texture2D ToTexture(this Pixmap<Color> pixmap, Texture tex, bool mipmap)
		{
			var tex_ = (Texture2D)tex;
			tex_.SetPixels(pixmap.pixels);
			tex_.Apply(mipmap);
			return tex_;
		}

		public static Texture2D ToTexture(this Pixmap<Color> pixmap, bool mipmap = false)
		{
			// New texture matches the pixmap size in RGBA32, with point filtering so texels are
			// not interpolated, and clamped wrapping.
			var tex = new Texture2D(pixmap.w, pixmap.h, TextureFormat.RGBA32, mipmap);
			tex.filterMode = FilterMode.Point;
			tex.wrapMode = TextureWrapMode.Clamp;
			return pixmap.ToTexture(tex, mipmap);
		}

		// Dithering

		public static void FloydSteinberg(this Pixmap<Color> pixmap, TextureFormat format)
		{
			// Only the two 4444 formats and RGB565 are dithered; any other format leaves the
			// pixmap unchanged.
			if (format == TextureFormat.ARGB4444 || format == TextureFormat.RGBA4444)
			{
				pixmap.FloydSteinberg(ColorPalette.RGBA4444);
			}
			else if (format == TextureFormat.RGB565)
			{
				pixmap.FloydSteinberg(ColorPalette.RGB565);
			}
		}

		/// <summary>
		/// Error diffusion in raster order: each pixel is replaced by palette_converter's result,
		/// and the per-channel difference, original minus converted, is spread to the unvisited
		/// neighbours. Because neighbours change before they are visited, the converter sees
		/// colours already carrying earlier errors.
		/// </summary>
		public static void FloydSteinberg(this Pixmap<Color> pixmap, Func<Color, Color> palette_converter)
		{
			var w = pixmap.w;
			var h = pixmap.h;
			var pixels = pixmap.pixels;

			var w1 = w - 1;
			var h1 = h - 1;

			// Index offsets from pixel k: right, below-left, below, below-right.
			var c1 = 1;
			var c2 = w - 1;
			var c3 = w;
			var c4 = w + 1;

			// Weights for those four neighbours sum to 16/16; at edges the share of a missing
			// neighbour is dropped.
			var m1 = 7.0f / 16.0f;
			var m2 = 3.0f / 16.0f;
			var m3 = 5.0f / 16.0f;
			var m4 = 1.0f / 16.0f;

			for (var j = 0; j < h; ++j)
			{
				// jm is false on the last row and im on the last column; with i > 0 they keep each
				// offset inside its row and the array.
				var jm = j < h1;
				for (var i = 0; i < w; ++i)
				{
					var im = i < w1;
					var k = i + j * w;
					var c0 = pixels[k];
					var c_ = palette_converter(c0);
					pixels[k] = c_;
					// Example: r = 0.50 converted to 0.47 gives dr = 0.03, of which 7/16, about
					// 0.013, goes to the right neighbour.
					var dr = c0.r - c_.r; var dg = c0.g - c_.g; var db = c0.b - c_.b; var da = c0.a - c_.a;
					if (im)
					{
						FloydSteinberg_AddError(pixels, (k + c1), m1, dr, dg, db, da);
					}
					if (jm)
					{
						if (i > 0)
						{
							FloydSteinberg_AddError(pixels, (k + c2), m2, dr, dg, db, da);
						}
						FloydSteinberg_AddError(pixels, (k + c3), m3, dr, dg, db, da);
						if (im)
						{
							FloydSteinberg_AddError(pixels, (k + c4), m4, dr, dg, db, da);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds f times the error to one pixel; float channels are not clamped, so they can leave
		/// 0..1 before the converter sees them.
		/// </summary>
		static void FloydSteinberg_AddError(Color[] pixels, int i, float f, float dr, float dg, float db, float da)
		{
			var c = pixels[i];
			c.r += dr * f; c.g += dg * f; c.b += db * f; c.a += da * f;
			pixels[i] = c;
		}


		// Buffer resampling

		public static Pixmap<Color32> Resampled(this Pixmap<Color32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			if (pixmap._AspectSizeSame(ref w_new, ref h_new, keep_aspect))
			{
				return pixmap.Copy();
			}
			// Same separable filter as the Color overload, but the float sums hold 0..255 channel
			// values and are truncated by the byte casts, so 127.9 becomes 127.
			MagicKernel.CalcKernels(pixmap.w, pixmap.h, w_new, h_new);
			var pix = new Pixmap<Color32>(w_new, h_new);
			// out3 is reused; each pixel overwrites all its channels before a new Color32 is built
			// from them.
			var out3 = new Color32();
			var k = 0;
			for (var j = 0; j < h_new; ++j)
			{
				var ky = MagicKernel.ky[j];
				for (var i = 0; i < w_new; ++i)
				{
					var kx = MagicKernel.kx[i];
					var out2 = new Color();
					for (int jc_ = ky.min, jc_i_ = ky.ki; jc_ <= ky.max; ++jc_, ++jc_i_)
					{
						float jc_w_ = MagicKernel.wy[jc_i_];
						var out1 = new Color();
						// Filter row (horizontal)
						for (int ic_ = kx.min, ic_i_ = kx.ki; ic_ <= kx.max; ++ic_, ++ic_i_)
						{
							float ic_w_ = MagicKernel.wx[ic_i_];
							var p = pixmap.pixels[ic_ + jc_ * pixmap.w];
							out1.r += p.r * ic_w_;
							out1.g += p.g * ic_w_;
							out1.b += p.b * ic_w_;
							out1.a += p.a * ic_w_;
						}
						// Convolve with column value
						out2.r += out1.r * jc_w_;
						out2.g += out1.g * jc_w_;
						out2.b += out1.b * jc_w_;
						out2.a += out1.a * jc_w_;
					}
					out3.r = (byte)(out2.r);
					out3.g = (byte)(out2.g);
					out3.b = (byte)(out2.b);
					out3.a = (byte)(out2.a);
					pix.pixels[k++] = new Color32(out3.r, out3.g, out3.b, out3.a);
				}
			}
			return pix;
		}

		/// <summary>
		/// Same in-place swap as the Color overload.
		/// </summary>
		public static void Resample(this Pixmap<Color32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			if (pixmap._AspectSizeSame(ref w_new, ref h_new, keep_aspect))
			{
				return;
			}
			var tmp = pixmap.Resampled(w_new, h_new);
			pixmap.pixels = tmp.pixels;
			pixmap.w = tmp.w;
			pixmap.h = tmp.h;
		}

		// Crop & FloodFill

		public static Pixmap<Color32> Crop(this Pixmap<Color32> pixmap, byte level = 0)
		{
			// Kept when alpha exceeds level on the 0..255 byte scale.
			return pixmap.Crop(
				c =>
				{
					return c.a > level;
				});
		}

		public static void FloodFill(this Pixmap<Color32> pixmap, int sx, int sy, Color32 replacement)
		{
			// Exact match on all four byte channels.
			pixmap.FloodFill(
				sx,
				sy,
				replacement,
				(c0, c1) =>
				{
					return c0.r == c1.r && c0.g == c1.g && c0.b == c1.b && c0.a == c1.a;
				});
		}

		// Texture2D.ToTexture

		public static Texture2D ToTexture(this Pixmap<Color32> pixmap, Texture tex)
		{
			return pixmap.ToTexture(tex, false);
		}

		/// <summary>
		/// Writes with SetPixels32; otherwise the same cast, upload and return as the Color
		/// overload.
		/// </summary>
		public static Texture2D ToTexture(this Pixmap<Color32> pixmap, Texture tex, bool mipmap)
		{
			var tex_ = (Texture2D)tex;
			tex_.SetPixels32(pixmap.pixels);
			tex_.Apply(mipmap);
			return tex_;
		}

		public static Texture2D ToTexture(this Pixmap<Color32> pixmap, bool mipmap = false)
		{
			var tex = new Texture2D(pixmap.w, pixmap.h, TextureFormat.RGBA32, mipmap);
			tex.filterMode = FilterMode.Point;
			tex.wrapMode = TextureWrapMode.Clamp;
			return pixmap.ToTexture(tex, mipmap);
		}

		// Dithering

		public static void FloydSteinberg(this Pixmap<Color32> pixmap, TextureFormat format)
		{
			if (format == TextureFormat.ARGB4444 || format == TextureFormat.RGBA4444)
			{
				pixmap.FloydSteinberg(Color32Palette.RGBA4444);
			}
			else if (format == TextureFormat.RGB565)
			{
				pixmap.FloydSteinberg(Color32Palette.RGB565);
			}
		}

		/// <summary>
		/// Same raster error diffusion for Color32, but errors are int byte differences and each
		/// neighbour update is rounded and clamped to a byte, so diffused error cannot push a
		/// channel outside 0..255.
		/// </summary>
		public static void FloydSteinberg(this Pixmap<Color32> pixmap, Func<Color32, Color32> palette_converter)
		{
			var w = pixmap.w;
			var h = pixmap.h;
			var pixels = pixmap.pixels;

			var w1 = w - 1;
			var h1 = h - 1;

			var c1 = 1;
			var c2 = w - 1;
			var c3 = w;
			var c4 = w + 1;

			var m1 = 7.0f / 16.0f;
			var m2 = 3.0f / 16.0f;
			var m3 = 5.0f / 16.0f;
			var m4 = 1.0f / 16.0f;

			for (var j = 0; j < h; ++j)
			{
				var jm = j < h1;
				for (var i = 0; i < w; ++i)
				{
					var im = i < w1;
					var k = i + j * w;
					var c0 = pixels[k];
					var c_ = palette_converter(c0);
					pixels[k] = c_;
					// Byte subtraction promotes to int, so an error can be negative, for example
					// 100 - 104 = -4.
					var dr = c0.r - c_.r; var dg = c0.g - c_.g; var db = c0.b - c_.b; var da = c0.a - c_.a;
					if (im)
					{
						FloydSteinberg_AddError(pixels, (k + c1), m1, dr, dg, db, da);
					}
					if (jm)
					{
						if (i > 0)
						{
							FloydSteinberg_AddError(pixels, (k + c2), m2, dr, dg, db, da);
						}
						FloydSteinberg_AddError(pixels, (k + c3), m3, dr, dg, db, da);
						if (im)
						{
							FloydSteinberg_AddError(pixels, (k + c4), m4, dr, dg, db, da);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds f times the error plus 0.5, so truncation rounds to nearest, and clamps to 0..255
		/// before the cast. Example: c.r = 100, dr = 10, f = 7/16 gives 100 + 4.375 + 0.5 =
		/// 104.875, stored as 104.
		/// </summary>
		static void FloydSteinberg_AddError(Color32[] pixels, int i, float f, int dr, int dg, int db, int da)
		{
			var c = pixels[i];
			c.r = (byte)Mathf.Clamp(c.r + dr * f + 0.5f, 0, 255); c.g = (byte)Mathf.Clamp(c.g + dg * f + 0.5f, 0, 255); c.b = (byte)Mathf.Clamp(c.b + db * f + 0.5f, 0, 255); c.a = (byte)Mathf.Clamp(c.a + da * f + 0.5f, 0, 255);
			pixels[i] = c;
		}

		// ToBytes & FromBytes

		public static byte[] ToBytes(this Pixmap<Color32> pixmap, TextureFormat format)
		{
			// Convenience overloads forward to the full version with offset 0.
			return pixmap.ToBytes(null, 0, format);
		}

		public static byte[] ToBytes(this Pixmap<Color32> pixmap, byte[] data, TextureFormat format)
		{
			return pixmap.ToBytes(data, 0, format);
		}

		/// <summary>
		/// Writes count pixels starting at data[offset] in the given layout and returns the array.
		/// When data is null a new array of exactly count times the bytes per pixel is made.
		/// Unsupported formats throw ArgumentException.
		/// </summary>
		public static byte[] ToBytes(this Pixmap<Color32> pixmap, byte[] data = null, int offset = 0, TextureFormat format = TextureFormat.RGBA32)
		{
			var pixels = pixmap.pixels;
			var count = pixmap.count;
			var i = offset;
			switch (format)
			{
				case TextureFormat.RGBA32:
					{
						if (data == null)
						{
							data = new byte[count * 4];
						}
						// Color32 lays out r, g, b, a as consecutive bytes, the RGBA32 order, so
						// the pinned array is block-copied; pinning stops the garbage collector
						// moving it during the copy and is released right after.
						var gch = GCHandle.Alloc(pixels, GCHandleType.Pinned);
						Marshal.Copy(gch.AddrOfPinnedObject(), data, i, count * 4);
						gch.Free();
						return data;
					}
				case TextureFormat.ARGB32:
					{
						if (data == null)
						{
							data = new byte[count * 4];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							data[i++] = c.a;
							data[i++] = c.r;
							data[i++] = c.g;
							data[i++] = c.b;
						}
						return data;
					}
				case TextureFormat.BGRA32:
					{
						if (data == null)
						{
							data = new byte[count * 4];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							data[i++] = c.b;
							data[i++] = c.g;
							data[i++] = c.r;
							data[i++] = c.a;
						}
						return data;
					}
				case TextureFormat.RGB24:
					{
						if (data == null)
						{
							data = new byte[count * 3];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							data[i++] = c.r;
							data[i++] = c.g;
							data[i++] = c.b;
						}
						return data;
					}
				// One byte per pixel; only alpha is written.
				case TextureFormat.Alpha8:
					{
						if (data == null)
						{
							data = new byte[count];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							data[i++] = c.a;
						}
						return data;
					}
				case TextureFormat.RGBA4444:
					{
						if (data == null)
						{
							data = new byte[count * 2];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							// Channels scale to 4 bits by c * 15 / 255 with integer division, so
							// 255 gives 15 and 128 gives 7. The first byte holds b then a, the
							// second r then g: the 16-bit value r,g,b,a from high nibble to low,
							// stored low byte first.
							data[i++] = (byte)((c.b * 15 / 255) << 4 | (c.a * 15 / 255));
							data[i++] = (byte)((c.r * 15 / 255) << 4 | (c.g * 15 / 255));
						}
						return data;
					}
				case TextureFormat.ARGB4444:
					{
						if (data == null)
						{
							data = new byte[count * 2];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							// Same nibble scaling; read as a little-endian 16-bit value the order
							// from high nibble is a, r, g, b.
							data[i++] = (byte)((c.g * 15 / 255) << 4 | (c.b * 15 / 255));
							data[i++] = (byte)((c.a * 15 / 255) << 4 | (c.r * 15 / 255));
						}
						return data;
					}
				case TextureFormat.RGB565:
					{
						if (data == null)
						{
							data = new byte[count * 2];
						}
						for (int j = 0; j < count; ++j)
						{
							var c = pixels[j];
							// 5, 6 and 5 bits for r, g, b, stored low byte first. Example: pure
							// red 255 gives 31 << 11 = 0xF800, written as 0x00 then 0xF8.
							var c_ = (c.r * 31 / 255) << 11 | (c.g * 63 / 255) << 5 | (c.b * 31 / 255);
							data[i++] = (byte)(c_ & 0x00FF);
							data[i++] = (byte)(c_ >> 8);
						}
						return data;
					}
				default:
					{
						throw new ArgumentException("Pixmap<Color32>.ToBytes(): " + format + " not supported");
					}
			}
		}

		/// <summary>
		/// Convenience overload forwarding with offset 0.
		/// </summary>
		public static void FromBytes(this Pixmap<Color32> pixmap, byte[] data, TextureFormat format)
		{
			pixmap.FromBytes(data, 0, format);
		}

		/// <summary>
		/// Decodes count pixels from data starting at offset into the existing pixel array. Nothing
		/// is allocated, so the pixmap must already have its final size and data must hold enough
		/// bytes. Unsupported formats throw ArgumentException.
		/// </summary>
		public static void FromBytes(this Pixmap<Color32> pixmap, byte[] data, int offset = 0, TextureFormat format = TextureFormat.RGBA32)
		{
			var pixels = pixmap.pixels;
			var count = pixmap.count;
			var i = offset;
			// Template pixel reused for every pixel: RGB24 and RGB565 leave alpha at 255, and
			// Alpha8 leaves r, g, b at 0.
			var c = new Color32((byte)0, (byte)0, (byte)0, 255);
			switch (format)
			{
				case TextureFormat.RGBA32:
					{
						// Reverse of the RGBA32 block copy in ToBytes.
						var gch = GCHandle.Alloc(pixmap.pixels, GCHandleType.Pinned);
						Marshal.Copy(data, i, gch.AddrOfPinnedObject(), count * 4);
						gch.Free();
						break;
					}
				case TextureFormat.ARGB32:
					{
						for (int j = 0; j < count; ++j)
						{
							c.a = data[i++];
							c.r = data[i++];
							c.g = data[i++];
							c.b = data[i++];
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.BGRA32:
					{
						for (int j = 0; j < count; ++j)
						{
							c.b = data[i++];
							c.g = data[i++];
							c.r = data[i++];
							c.a = data[i++];
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.RGB24:
					{
						for (int j = 0; j < count; ++j)
						{
							c.r = data[i++];
							c.g = data[i++];
							c.b = data[i++];
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.Alpha8:
					{
						for (int j = 0; j < count; ++j)
						{
							c.a = data[i++];
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.RGBA4444:
					{
						for (int j = 0; j < count; ++j)
						{
							byte hi = data[i++];
							byte lo = data[i++];
							// Nibbles expand by v * 255 / 15, so 15 gives 255 and 7 gives 119; 128
							// packed by ToBytes comes back as 119.
							c.b = (byte)((hi >> 4) * 255 / 15);
							c.a = (byte)((hi & 0x0F) * 255 / 15);
							c.r = (byte)((lo >> 4) * 255 / 15);
							c.g = (byte)((lo & 0x0F) * 255 / 15);
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.ARGB4444:
					{
						for (int j = 0; j < count; ++j)
						{
							byte hi = data[i++];
							byte lo = data[i++];
							// Mirror of the ARGB4444 packing in ToBytes.
							c.g = (byte)((hi >> 4) * 255 / 15);
							c.b = (byte)((hi & 0x0F) * 255 / 15);
							c.a = (byte)((lo >> 4) * 255 / 15);
							c.r = (byte)((lo & 0x0F) * 255 / 15);
							pixels[j] = c;
						}
						break;
					}
				case TextureFormat.RGB565:
					{
						for (int j = 0; j < count; ++j)
						{
							// C# evaluates operands left to right, so the first data[i++] is the
							// low byte, matching ToBytes.
							var c_ = data[i++] | (data[i++] << 8);
							// Fields expand by v * 255 / 31, or / 63 for green, so a full field
							// gives 255.
							c.r = (byte)(((c_ & 0xF800) >> 11) * 255 / 31);
							c.g = (byte)(((c_ & 0x07E0) >> 5) * 255 / 63);
							c.b = (byte)((c_ & 0x001F) * 255 / 31);
							pixels[j] = c;
						}
						break;
					}
				default:
					{
						throw new ArgumentException("Pixmap<Color32>.FromBytes(): " + format + " not supported");
					}
			}
		}

		// Distance Transform

		// 距離マップ

		public static void DistanceTransform<T>(this Pixmap<Vector2i> df, Pixmap<T> pixmap, Predicate<T> predicate)
		{
			// Seeds df: pixels where predicate holds get offset (0, 0), all others (w + 1, h + 1),
			// longer than any offset inside the image. Both arrays are indexed up to df.count, so
			// pixmap needs at least as many pixels as df.
			var pixels = pixmap.pixels;
			var df_pixels = df.pixels;
			var count = df.count;

			var o = new Vector2i(0, 0);
			var a = new Vector2i(df.w + 1, df.h + 1);

			for (int i = 0; i < count; ++i)
			{
				df_pixels[i] = predicate(pixels[i]) ? o : a;
			}

			df.DistanceTransform();
		}

		/// <summary>
		/// Propagates to every pixel the offset from it to its nearest seed, seed position minus
		/// pixel position, comparing squared lengths. A neighbour's offset is reused after a
		/// one-step shift, its squared length updated incrementally: lowering x by one changes x² +
		/// y² by 1 - 2x, raising it by 1 + 2x. Example: (3, 0), length 9, shifted to (2, 0) gives 9
		/// + 1 - 6 = 4.
		/// </summary>
		public static void DistanceTransform(this Pixmap<Vector2i> df_pixmap)
		{
			var vertices = df_pixmap.pixels;
			var width = df_pixmap.w;
			var height = df_pixmap.h;

			// Index of the first pixel of the last row; rows start at multiples of width up to
			// this value.
			var end_of_line = (height - 1) * width;
			Vector2i pi, pj;
			Vector2i qm, q0, qp;
			int i, j, k;
			int pi_2, pj_2, qm_2, q0_2, qp_2, p__2;

			// A single column has no horizontal neighbours, so only a downward and an upward
			// vertical scan run.
			if (width == 1)
			{
				// == width==1 CASE ==

				// scan in -y direction
				pj = vertices[0];
				// The pixel above's offset seen from one row further down has y reduced by one.
				--pj.y;
				pj_2 = pj.x * pj.x + pj.y * pj.y;
				for (i = 1; i < height; ++i)
				{
					pi = vertices[i];
					pi_2 = pi.x * pi.x + pi.y * pi.y;
					if (pj_2 < pi_2)
					{
						pi = pj;
						pi_2 = pj_2;
						vertices[i] = pi;
					}
					// PopUp
					pj = pi;
					--pj.y;
					pj_2 = pi_2 + 1 - (pi.y + pi.y);
				}

				// scan in +y direction
				pj = vertices[end_of_line];
				++pj.y;
				pj_2 = pj.x * pj.x + pj.y * pj.y;
				for (i = end_of_line - 1; i >= 0; --i)
				{
					pi = vertices[i];
					pi_2 = pi.x * pi.x + pi.y * pi.y;
					if (pj_2 < pi_2)
					{
						pi = pj;
						pi_2 = pj_2;
						vertices[i] = pi;
					}
					// PopUp
					pj = pi;
					++pj.y;
					pj_2 = pi_2 + 1 + (pi.y + pi.y);
				}
				return;
			}

			// == width>1 CASE ==

			// top-down pass
			i = 0;
			// Top-down pass: each row is scanned left to right against its left neighbour and the
			// neighbours in the row above, then right to left against its right neighbour.
			while (i <= end_of_line)
			{
				k = i + width - 1; // index:(width-1, y)

				// scan in -x direction
				if (i == 0)
				{
					pj = vertices[i];
					--pj.x;
					pj_2 = pj.x * pj.x + pj.y * pj.y;
					for (j = i + 1; j <= k; ++j)
					{
						pi = vertices[j];
						pi_2 = pi.x * pi.x + pi.y * pi.y;
						if (pj_2 < pi_2)
						{
							pi = pj;
							pi_2 = pj_2;
							vertices[j] = pi;
						}
						// PopUp
						pj = pi;
						--pj.x;
						pj_2 = pi_2 + 1 - (pi.x + pi.x);
					}
				}
				else
				{
					pj = vertices[i];
					--pj.x;
					pj_2 = pj.x * pj.x + pj.y * pj.y;
					// qm and q0 are the above-left and above neighbours of column 1, the first
					// pixel visited, already shifted to be seen from it; column 0 changes here
					// only through the right-to-left scan.
					qm = vertices[i - width];
					--qm.x;
					--qm.y;
					qm_2 = qm.x * qm.x + qm.y * qm.y;
					q0 = vertices[i - width + 1];
					--q0.y;
					q0_2 = q0.x * q0.x + q0.y * q0.y;
					for (j = i + 1; j <= k; ++j)
					{
						// Current pixel
						pi = vertices[j];
						pi_2 = pi.x * pi.x + pi.y * pi.y;

						p__2 = pi_2;

						if (qm_2 < pi_2)
						{
							pi = qm;
							pi_2 = qm_2;
						}

						if (q0_2 < pi_2)
						{
							pi = q0;
							pi_2 = q0_2;
						}

						if (pj_2 < pi_2)
						{
							pi = pj;
							pi_2 = pj_2;
						}

						// The last column has no above-right neighbour, and no later pixel needs
						// shifted candidates.
						if (j != k)
						{
							qp = vertices[j - width + 1];
							++qp.x;
							--qp.y;
							qp_2 = qp.x * qp.x + qp.y * qp.y;

							if (qp_2 < pi_2)
							{
								pi = qp;
								pi_2 = qp_2;
							}

							// PopUp
							qm = q0;
							--qm.x;
							qm_2 = q0_2 + 1 - (q0.x + q0.x);

							q0 = qp;
							--q0.x;
							q0_2 = qp_2 + 1 - (qp.x + qp.x);

							pj = pi;
							--pj.x;
							pj_2 = pi_2 + 1 - (pi.x + pi.x);
						}

						// Stores only when the squared length changed, so ties keep the existing
						// offset.
						if (pi_2 != p__2)
						{
							vertices[j] = pi;
						}
					}
				}

				// scan in +x direction
				pj = vertices[k];
				++pj.x;
				pj_2 = pj.x * pj.x + pj.y * pj.y;
				for (j = k - 1; j >= i; --j)
				{
					pi = vertices[j];
					pi_2 = pi.x * pi.x + pi.y * pi.y;
					if (pj_2 < pi_2)
					{
						pi = pj;
						pi_2 = pj_2;
						vertices[j] = pi;
					}
					// PopUp
					pj = pi;
					++pj.x;
					pj_2 = pi_2 + 1 + (pi.x + pi.x);
				}

				i += width;
			}

			// bottom-up pass
			i = end_of_line;
			// Bottom-up pass mirrors the top-down one: rows from the last upward, right to left
			// against the right neighbour and the row below, then left to right.
			while (i >= 0)
			{
				k = i + width - 1; // index:(width-1, y)

				// scan in +x direction
				if (i == end_of_line)
				{
					pj = vertices[k];
					++pj.x;
					pj_2 = pj.x * pj.x + pj.y * pj.y;
					for (j = k - 1; j >= i; --j)
					{
						pi = vertices[j];
						pi_2 = pi.x * pi.x + pi.y * pi.y;
						if (pj_2 < pi_2)
						{
							pi = pj;
							pi_2 = pj_2;
							vertices[j] = pi;
						}
						// PopUp
						pj = pi;
						++pj.x;
						pj_2 = pi_2 + 1 + (pi.x + pi.x);
					}
				}
				else
				{
					pj = vertices[k];
					++pj.x;
					pj_2 = pj.x * pj.x + pj.y * pj.y;
					// qm and q0 are the below-right and below neighbours of column width - 2, the
					// first pixel visited, shifted to be seen from it.
					qm = vertices[k + width];
					++qm.x;
					++qm.y;
					qm_2 = qm.x * qm.x + qm.y * qm.y;
					q0 = vertices[k + width - 1];
					++q0.y;
					q0_2 = q0.x * q0.x + q0.y * q0.y;
					for (j = k - 1; j >= i; --j)
					{
						// Current pixel
						pi = vertices[j];
						pi_2 = pi.x * pi.x + pi.y * pi.y;

						p__2 = pi_2;

						if (qm_2 < pi_2)
						{
							pi = qm;
							pi_2 = qm_2;
						}

						if (q0_2 < pi_2)
						{
							pi = q0;
							pi_2 = q0_2;
						}

						if (pj_2 < pi_2)
						{
							pi = pj;
							pi_2 = pj_2;
						}

						// Column 0 has no below-left neighbour.
						if (j != i)
						{
							qp = vertices[j + width - 1];
							--qp.x;
							++qp.y;
							qp_2 = qp.x * qp.x + qp.y * qp.y;

							if (qp_2 < pi_2)
							{
								pi = qp;
								pi_2 = qp_2;
							}

							// PopUp
							qm = q0;
							++qm.x;
							qm_2 = q0_2 + 1 + (q0.x + q0.x);

							q0 = qp;
							++q0.x;
							q0_2 = qp_2 + 1 + (qp.x + qp.x);

							pj = pi;
							++pj.x;
							pj_2 = pi_2 + 1 + (pi.x + pi.x);
						}

						if (pi_2 != p__2)
						{
							vertices[j] = pi;
						}
					}
				}

				// scan in -x direction
				pj = vertices[i];
				--pj.x;
				pj_2 = pj.x * pj.x + pj.y * pj.y;
				for (j = i + 1; j <= k; ++j)
				{
					pi = vertices[j];
					pi_2 = pi.x * pi.x + pi.y * pi.y;
					if (pj_2 < pi_2)
					{
						pi = pj;
						pi_2 = pj_2;
						vertices[j] = pi;
					}
					// PopUp
					pj = pi;
					--pj.x;
					pj_2 = pi_2 + 1 - (pi.x + pi.x);
				}

				i -= width;
			}
		}

		/// <summary>
		/// Seeds df with conversion results; negatives become a, one more than the squared diagonal
		/// of a (w + 1) by (h + 1) box and so above any squared distance in the image. Kept values
		/// act as starting costs, 0 for seeds.
		/// </summary>
		public static void DistanceTransform<T>(this Pixmap<int> df, Pixmap<T> pixmap, Func<T, int> conversion)
		{
			var pixels = pixmap.pixels;
			var df_pixels = df.pixels;
			var count = df.count;

			var a = (df.w + 1) * (df.w + 1) + (df.h + 1) * (df.h + 1) + 1;

			for (int i = 0; i < count; ++i)
			{
				var v = conversion(pixels[i]);
				df_pixels[i] = v < 0 ? a : v;
			}

			df.DistanceTransform();
		}


		/// <summary>
		/// Squared Euclidean transform in two separable passes over int costs: down and up each
		/// column, then a lower envelope of parabolas along each row. Each value ends as a minimum
		/// of squared distance plus a starting cost.
		/// </summary>
		public static void DistanceTransform(this Pixmap<int> im)
		{
			var _height = im.h;
			var _width = im.w;
			var data = im.pixels;
			var count = im.count;

			var _s = _width;

			// transform along columns
			{
				int x, yx;
				int diff, diff2;

				for (x = 0; x < _width; x++)
				{
					// Going down, each improving step adds the next odd number (1, 3, 5) to the
					// cell above, so a seed's column reads 0, 1, 4, 9; a cell that does not
					// improve resets diff to 1.
					diff = 1;
					yx = x + _s;
					for (; yx < count; yx += _s)
					{
						diff2 = data[yx - _s] + diff;
						if (data[yx] > diff2)
						{
							data[yx] = diff2;
							diff += 2;
						}
						else diff = 1;
					}

					diff = 1;
					// The downward loop leaves yx one row past the end; stepping back two rows
					// starts the upward loop on the second-to-last row.
					yx -= _s + _s;
					for (; yx >= 0; yx -= _s)
					{
						diff2 = data[yx + _s] + diff;
						if (data[yx] > diff2)
						{
							data[yx] = diff2;
							diff += 2;
						}
						else diff = 1;
					}
				}
			}

			// transform along rows

			var q = new int[_width];
			var a = new int[_width];
			var s = new int[_width];

			int offset = 0;
			for (int y = 0; y < _height; y++)
			{
				int p, i, c, t;
				int w;
				q[0] = a[0] = 0;
				w = p = t = 0;
				for (i = 1; i < _width; ++i)
				{
					c = data[i + offset];
					// Pops parabolas that the new one at i undercuts at the top segment's start
					// column t.
					while ((t - p) * (t - p) + data[p + offset] > (t - i) * (t - i) + c)
					{
						if ((--w) == (-1)) break;
						p = q[w];
						t = a[w];
					}
					// Everything was popped, so the parabola at i becomes the whole envelope.
					if (w == -1)
					{
						w = 0;
						q[0] = p = i;
						t = a[0];
					}
					else
					{
						// First column past where the parabola at i drops below the one at p, by
						// integer division; it is pushed only if that column lies inside the row.
						var u = 1 + (i * i + c - (p * p + data[p + offset])) / (2 * (i - p));
						if (u < _width)
						{
							++w;
							q[w] = p = i;
							a[w] = t = u;
						}
					}
				}

				Array.Copy(data, offset, s, 0, _width);

				// Fills the row right to left: each column takes (k - p)² plus the original value
				// at p, and reaching a segment's start column t pops to the previous parabola.
				for (int k = _width - 1; k != -1; --k)
				{
					data[k + offset] = (k - p) * (k - p) + s[p];
					if (k == t)
					{
						if ((--w) == (-1)) break;
						p = q[w];
						t = a[w];
					}
				}

				offset += _width;
			}
		}

		// FloatPixmap.DistanceTransform

		public static void DistanceTransform<T>(this Pixmap<float> df, Pixmap<T> pixmap, Func<T, float> conversion)
		{
			var pixels = pixmap.pixels;
			var df_pixels = df.pixels;
			var count = df.count;

			// Same seeding as the int overload; v >= 0 also sends NaN to a, because comparisons
			// with NaN are false.
			var a = (df.w + 1) * (df.w + 1) + (df.h + 1) * (df.h + 1) + 1;

			for (int i = 0; i < count; ++i)
			{
				var v = conversion(pixels[i]);
				df_pixels[i] = v >= 0.0f ? v : a;
			}

			df.DistanceTransform();
		}

		/// <summary>
		/// Float version running the same one-dimensional envelope on each column, then each row.
		/// Scratch arrays are sized for the longer side so both passes share them; f holds the
		/// line's values because phase two overwrites data.
		/// </summary>
		public static void DistanceTransform(this Pixmap<float> im)
		{
			var _width = im.w;
			var _height = im.h;
			var _s = Mathf.Max(_width, _height);

			var data = im.pixels;

			var f = new float[_s];

			var g = new int[_s];

			// t needs one more slot than g because t[k + 1] is set after each push.
			var t = new float[_s + 1];

			for (int _x = 0; _x < _width; ++_x)
			{
				int i = _x;
				for (int j = 0; j < _height; j++)
				{
					f[j] = data[i];
					i += _width;
				}

				// phase1
				int n = _height;

				g[0] = 0;
				// Since s > t[0] for any finite s, the pop loop stops at k = 0 at worst; t[k + 1]
				// closes the last segment.
				t[0] = -F_INF;
				t[1] = +F_INF;

				int k = 0;

				for (int q = 1; q < n; q++)
				{
					float fq = q * q + f[q];

					while (true)
					{
						int g_k = g[k];
						// s is where the parabola at q drops below the one at g[k]; if that is not
						// past the start of g[k]'s segment, g[k] is never lowest and is popped.
						float s = (fq - (g_k * g_k + f[g_k])) / (2 * (q - g_k));
						if (s > t[k])
						{
							++k;
							g[k] = q;
							t[k] = s;
							t[k + 1] = +F_INF;
							break;
						}
						--k;
					}
				}

				// phase2
				k = 1;
				i = _x;
				for (int q = 0; q < n; q++)
				{
					// Advances to the segment containing q, whose parabola is g[k - 1]. Example: a
					// column 0, a, a yields 0, 1, 4.
					for (; t[k] < q; k++) ;
					int g_k1 = g[k - 1];
					data[i] = (q - g_k1) * (q - g_k1) + f[g_k1];
					i += _width;
				}
			}

			for (int _y = 0; _y < _height; ++_y)
			{
				var _yx = _y * _width;
				// Rows are contiguous, so each is copied with Array.Copy instead of the strided
				// gather used for columns.
				Array.Copy(data, _yx, f, 0, _width);

				// phase1
				var _h = _width;

				g[0] = 0;
				t[0] = -F_INF;
				t[1] = +F_INF;

				int k = 0;

				for (int q = 1; q < _h; q++)
				{
					float fq = q * q + f[q];

					while (true)
					{
						int g_k = g[k];
						float s = (fq - (g_k * g_k + f[g_k])) / (2 * (q - g_k));
						if (s > t[k])
						{
							++k;
							g[k] = q;
							t[k] = s;
							t[k + 1] = +F_INF;
							break;
						}
						--k;
					}
				}

				// phase2
				k = 1;
				for (int q = 0; q < _h; q++)
				{
					for (; t[k] < q; k++) ;
					int g_k1 = g[k - 1];
					data[_yx + q] = (q - g_k1) * (q - g_k1) + f[g_k1];
				}
			}
		}

		// Buffer resampling : Generic implements


		public static Pixmap<byte> Resampled(this Pixmap<byte> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			// Each typed overload below passes a new accumulator for its element type to the
			// generic Resampled or Resample taking an accumulator.
			return pixmap.Resampled(new ByteAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<byte> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new ByteAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<sbyte> Resampled(this Pixmap<sbyte> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new SByteAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<sbyte> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new SByteAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<UInt16> Resampled(this Pixmap<UInt16> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new UShortAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<UInt16> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new UShortAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<Int16> Resampled(this Pixmap<Int16> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new ShortAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Int16> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new ShortAccumulator(), w_new, h_new, keep_aspect);
		}


		public static Pixmap<UInt32> Resampled(this Pixmap<UInt32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new UIntAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<UInt32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new UIntAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<Int32> Resampled(this Pixmap<Int32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new IntAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Int32> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new IntAccumulator(), w_new, h_new, keep_aspect);
		}


		public static Pixmap<UInt64> Resampled(this Pixmap<UInt64> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new ULongAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<UInt64> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new ULongAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<Int64> Resampled(this Pixmap<Int64> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new LongAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Int64> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new LongAccumulator(), w_new, h_new, keep_aspect);
		}

		// double, float

		public static Pixmap<float> Resampled(this Pixmap<float> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			// Floating-point element types follow the same pattern.
			return pixmap.Resampled(new FloatAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<float> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new FloatAccumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<double> Resampled(this Pixmap<double> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new DoubleAccumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<double> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new DoubleAccumulator(), w_new, h_new, keep_aspect);
		}

		// Vector

		public static Pixmap<Vector4> Resampled(this Pixmap<Vector4> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			// Vector element types use their own accumulators the same way.
			return pixmap.Resampled(new Vector4Accumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Vector4> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new Vector4Accumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<Vector3> Resampled(this Pixmap<Vector3> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new Vector3Accumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Vector3> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new Vector3Accumulator(), w_new, h_new, keep_aspect);
		}

		public static Pixmap<Vector2> Resampled(this Pixmap<Vector2> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			return pixmap.Resampled(new Vector2Accumulator(), w_new, h_new, keep_aspect);
		}

		public static void Resample(this Pixmap<Vector2> pixmap, int w_new, int h_new, bool keep_aspect = false)
		{
			pixmap.Resample(new Vector2Accumulator(), w_new, h_new, keep_aspect);
		}
	}
}
