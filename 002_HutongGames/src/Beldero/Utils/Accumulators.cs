// The maker's pixel accumulators: each sums weighted pixels of one type for Pixmap<T>.Resampled and gives back the sum as that type (integer types rounded and held to their range).
using System;
using UnityEngine;

namespace Beldero.Utils
{
	public interface IAccumulator<T>
	{
		void Clear();
		void Add( T v, float weight );
		T value { get; }
	}

	static class Acc
	{
		public static double Hold( double s, double min, double max )
		{
			return Math.Min( Math.Max( Math.Round( s ), min ), max );
		}
	}

	public sealed class ByteAccumulator: IAccumulator<byte>
	{
		/// <summary>
		/// The sum is kept in double rather than in the pixel type, so the fractional weighted
		/// parts add up first and are rounded only once, when value is read.
		/// </summary>
		double s;
		public void Clear() { s = 0; }
		public void Add( byte v, float weight ) { s += v * (double)weight; }
		public byte value { get { return (byte)Acc.Hold( s, byte.MinValue, byte.MaxValue ); } }
	}

	public sealed class SByteAccumulator: IAccumulator<sbyte>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( sbyte v, float weight ) { s += v * (double)weight; }
		public sbyte value { get { return (sbyte)Acc.Hold( s, sbyte.MinValue, sbyte.MaxValue ); } }
	}

	public sealed class UShortAccumulator: IAccumulator<ushort>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( ushort v, float weight ) { s += v * (double)weight; }
		public ushort value { get { return (ushort)Acc.Hold( s, ushort.MinValue, ushort.MaxValue ); } }
	}

	public sealed class ShortAccumulator: IAccumulator<short>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( short v, float weight ) { s += v * (double)weight; }
		public short value { get { return (short)Acc.Hold( s, short.MinValue, short.MaxValue ); } }
	}

	public sealed class UIntAccumulator: IAccumulator<uint>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( uint v, float weight ) { s += v * (double)weight; }
		public uint value { get { return (uint)Acc.Hold( s, uint.MinValue, uint.MaxValue ); } }
	}

	public sealed class IntAccumulator: IAccumulator<int>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( int v, float weight ) { s += v * (double)weight; }
		/// <summary>
		/// int.MinValue and int.MaxValue are exact as doubles, so the cast after Hold cannot
		/// overflow; the same holds for uint and for the narrower types above.
		/// </summary>
		public int value { get { return (int)Acc.Hold( s, int.MinValue, int.MaxValue ); } }
	}

	// 64-bit sums are kept in double: past 2^53 they lose the low bits. The range ends are tested before the
	// cast, since ulong.MaxValue and long.MaxValue round up to 2^64 and 2^63 as doubles.
	public sealed class ULongAccumulator: IAccumulator<ulong>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( ulong v, float weight ) { s += v * (double)weight; }
		public ulong value { get { var r = Math.Round( s ); return r <= 0 ? 0UL : r >= 18446744073709551615.0 ? ulong.MaxValue : (ulong)r; } }
	}

	public sealed class LongAccumulator: IAccumulator<long>
	{
		double s;
		public void Clear() { s = 0; }
		public void Add( long v, float weight ) { s += v * (double)weight; }
		public long value { get { var r = Math.Round( s ); return r <= long.MinValue ? long.MinValue : r >= 9223372036854775807.0 ? long.MaxValue : (long)r; } }
	}

	public sealed class FloatAccumulator: IAccumulator<float>
	{
		/// <summary>
		/// The sum stays in float, and value returns it as it is, with no rounding or clamping.
		/// </summary>
		float s;
		public void Clear() { s = 0; }
		public void Add( float v, float weight ) { s += v * weight; }
		public float value { get { return s; } }
	}

	public sealed class DoubleAccumulator: IAccumulator<double>
	{
		double s;
		public void Clear() { s = 0; }
		/// <summary>
		/// The float weight widens to double before the multiply, so only its own float precision
		/// is carried into the sum.
		/// </summary>
		public void Add( double v, float weight ) { s += v * weight; }
		public double value { get { return s; } }
	}

	public sealed class Vector4Accumulator: IAccumulator<Vector4>
	{
		Vector4 s;
		public void Clear() { s = Vector4.zero; }
		/// <summary>
		/// Each component is summed on its own with the same weight; nothing is clamped, so value
		/// is exactly the weighted sum.
		/// </summary>
		public void Add( Vector4 v, float weight ) { s += v * weight; }
		public Vector4 value { get { return s; } }
	}

	public sealed class Vector3Accumulator: IAccumulator<Vector3>
	{
		Vector3 s;
		public void Clear() { s = Vector3.zero; }
		public void Add( Vector3 v, float weight ) { s += v * weight; }
		public Vector3 value { get { return s; } }
	}

	public sealed class Vector2Accumulator: IAccumulator<Vector2>
	{
		Vector2 s;
		public void Clear() { s = Vector2.zero; }
		public void Add( Vector2 v, float weight ) { s += v * weight; }
		public Vector2 value { get { return s; } }
	}
}
