// The maker's pixmap: a w x h grid of pixels of any type, row by row from (0, 0), with the generic copy, crop, flood fill and Magic Kernel resampling that GraphicsExtensions builds on.
using System;
using System.Collections.Generic;

namespace Beldero.Utils
{
	public class Pixmap<T>
	{
		public int w;
		public int h;
		public T[] pixels;

		public int count { get { return w * h; } }

		public Pixmap( int w, int h )
		{
			this.w = w;
			this.h = h;
			pixels = new T[w * h];
		}

		public Pixmap<T> Copy()
		{
			var pix = new Pixmap<T>( w, h );
			Array.Copy( pixels, pix.pixels, count );
			return pix;
		}

		/// <summary>
		/// With keep_aspect, shrinks one of w_new / h_new so the new size has this pixmap's aspect and fits in
		/// the one asked for. True when the (adjusted) size is this pixmap's own, so there is nothing to resample.
		/// </summary>
		public bool _AspectSizeSame( ref int w_new, ref int h_new, bool keep_aspect )
		{
			if( keep_aspect && w > 0 && h > 0 )
			{
				if( (long)w_new * h > (long)h_new * w )
				{
					w_new = Math.Max( 1, (int)Math.Round( (double)h_new * w / h ) );
				}
				else
				{
					h_new = Math.Max( 1, (int)Math.Round( (double)w_new * h / w ) );
				}
			}
			return w_new == w && h_new == h;
		}

		/// <summary>
		/// The smallest rectangle holding every pixel for which inside is true, as a new pixmap (0 x 0 when none is).
		/// </summary>
		public Pixmap<T> Crop( Func<T, bool> inside )
		{
			int x0 = w, y0 = h, x1 = -1, y1 = -1;
			for( int j = 0, k = 0; j < h; ++j )
			{
				for( int i = 0; i < w; ++i, ++k )
				{
					if( inside( pixels[k] ) )
					{
						x0 = Math.Min( x0, i ); x1 = Math.Max( x1, i );
						y0 = Math.Min( y0, j ); y1 = Math.Max( y1, j );
					}
				}
			}
			if( x1 < 0 )
			{
				return new Pixmap<T>( 0, 0 );
			}
			var pix = new Pixmap<T>( x1 - x0 + 1, y1 - y0 + 1 );
			for( int j = 0; j < pix.h; ++j )
			{
				Array.Copy( pixels, x0 + (y0 + j) * w, pix.pixels, j * pix.w, pix.w );
			}
			return pix;
		}

		/// <summary>
		/// Replaces the 4-connected region of pixels equal (by same) to the one at (sx, sy) with replacement.
		/// </summary>
		public void FloodFill( int sx, int sy, T replacement, Func<T, T, bool> same )
		{
			if( sx < 0 || sy < 0 || sx >= w || sy >= h )
			{
				return;
			}
			var target = pixels[sx + sy * w];
			if( same( target, replacement ) )
			{
				return;
			}
			var stack = new Stack<int>();
			stack.Push( sx + sy * w );
			while( stack.Count > 0 )
			{
				var k = stack.Pop();
				if( !same( pixels[k], target ) )
				{
					continue;
				}
				pixels[k] = replacement;
				int x = k % w, y = k / w;
				if( x > 0 ) stack.Push( k - 1 );
				if( x < w - 1 ) stack.Push( k + 1 );
				if( y > 0 ) stack.Push( k - w );
				if( y < h - 1 ) stack.Push( k + w );
			}
		}

		/// <summary>
		/// A new pixmap of the new size: each pixel is the sum of the source pixels under the MagicKernel
		/// tables, weighted by the row weight wx times the column weight wy, summed by the accumulator.
		/// </summary>
		public Pixmap<T> Resampled( IAccumulator<T> accumulator, int w_new, int h_new, bool keep_aspect = false )
		{
			if( _AspectSizeSame( ref w_new, ref h_new, keep_aspect ) )
			{
				return Copy();
			}
			MagicKernel.CalcKernels( w, h, w_new, h_new );
			var pix = new Pixmap<T>( w_new, h_new );
			var k = 0;
			for( var j = 0; j < h_new; ++j )
			{
				var ky = MagicKernel.ky[j];
				for( var i = 0; i < w_new; ++i )
				{
					var kx = MagicKernel.kx[i];
					accumulator.Clear();
					for( int jc = ky.min, jc_i = ky.ki; jc <= ky.max; ++jc, ++jc_i )
					{
						var jc_w = MagicKernel.wy[jc_i];
						for( int ic = kx.min, ic_i = kx.ki; ic <= kx.max; ++ic, ++ic_i )
						{
							accumulator.Add( pixels[ic + jc * w], MagicKernel.wx[ic_i] * jc_w );
						}
					}
					pix.pixels[k++] = accumulator.value;
				}
			}
			return pix;
		}

		public void Resample( IAccumulator<T> accumulator, int w_new, int h_new, bool keep_aspect = false )
		{
			if( _AspectSizeSame( ref w_new, ref h_new, keep_aspect ) )
			{
				return;
			}
			var tmp = Resampled( accumulator, w_new, h_new );
			pixels = tmp.pixels;
			w = tmp.w;
			h = tmp.h;
		}
	}
}
