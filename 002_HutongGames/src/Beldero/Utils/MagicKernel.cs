// The maker's Magic Kernel tables: for each target column (kx) and row (ky), the range of source pixels it reads and where its weights start in wx / wy.
using System;
using System.Collections.Generic;

namespace Beldero.Utils
{
	public static class MagicKernel
	{
		public struct Kernel
		{
			/// <summary>First and last source index read (both included).</summary>
			public int min, max;
			/// <summary>Index of the weight of source index min in wx / wy; the next ones follow.</summary>
			public int ki;
		}

		public static Kernel[] kx = new Kernel[0];
		public static Kernel[] ky = new Kernel[0];
		public static float[] wx = new float[0];
		public static float[] wy = new float[0];

		/// <summary>
		/// The magic kernel: 3/4 - x^2 for |x| &lt;= 1/2, (|x| - 3/2)^2 / 2 for 1/2 &lt;= |x| &lt;= 3/2, else 0.
		/// </summary>
		static double M( double x )
		{
			x = Math.Abs( x );
			if( x <= 0.5 ) return 0.75 - x * x;
			if( x < 1.5 ) return 0.5 * (x - 1.5) * (x - 1.5);
			return 0.0;
		}

		/// <summary>
		/// Fills the tables for resampling a w x h source to w_new x h_new.
		/// </summary>
		public static void CalcKernels( int w, int h, int w_new, int h_new )
		{
			Calc( w, w_new, out kx, out wx );
			Calc( h, h_new, out ky, out wy );
		}

		/// <summary>
		/// Target pixel i has its centre at (i + 1/2) * n / n_new - 1/2 in source pixels. The kernel is taken at
		/// source spacing when enlarging and stretched by n / n_new when reducing, so each target pixel averages
		/// the source pixels it covers. Samples past an edge take the edge pixel (their weight goes to it), and
		/// the weights are normalised to sum 1.
		/// </summary>
		static void Calc( int n, int n_new, out Kernel[] kernels, out float[] weights )
		{
			kernels = new Kernel[Math.Max( n_new, 0 )];
			var list = new List<float>();
			if( n <= 0 )
			{
				weights = new float[0];
				for( int i = 0; i < kernels.Length; ++i ) kernels[i] = new Kernel { min = 0, max = -1, ki = 0 };
				return;
			}
			var scale = (double)n / n_new;
			var stretch = Math.Max( scale, 1.0 );
			var support = 1.5 * stretch;
			for( int i = 0; i < kernels.Length; ++i )
			{
				var c = (i + 0.5) * scale - 0.5;
				var s0 = (int)Math.Ceiling( c - support );
				var s1 = (int)Math.Floor( c + support );
				var min = Math.Min( Math.Max( 0, s0 ), n - 1 );
				var max = Math.Max( Math.Min( n - 1, s1 ), min );
				var ki = list.Count;
				for( int s = min; s <= max; ++s ) list.Add( 0f );
				var sum = 0.0;
				for( int s = s0; s <= s1; ++s )
				{
					var wgt = M( (s - c) / stretch );
					list[ki + Math.Min( Math.Max( s, min ), max ) - min] += (float)wgt;
					sum += wgt;
				}
				if( sum > 0.0 )
				{
					for( int s = ki; s < list.Count; ++s ) list[s] = (float)(list[s] / sum);
				}
				kernels[i] = new Kernel { min = min, max = max, ki = ki };
			}
			weights = list.ToArray();
		}
	}
}
