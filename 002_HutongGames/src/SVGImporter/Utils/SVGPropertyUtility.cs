/*
 * Change-detecting setters: each writes the new value into the referenced field only when it
 * differs, and returns whether it wrote. Callers can use that result to skip follow-up work when
 * nothing changed.
 */
using UnityEngine;

namespace SVGImporter.Utils
{
	/// <summary>
	/// Utility class to simplify setting properties. 
	/// </summary>
	public static class SVGPropertyUtility
	{
		public static bool SetColor(ref Color currentValue, Color newValue)
		{
			// This is an exact per-channel float comparison, so even a tiny difference in any
			// channel counts as a change.
			if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
				return false;

			currentValue = newValue;
			return true;
		}

		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (currentValue.Equals(newValue))
				return false;

			currentValue = newValue;
			return true;
		}

		public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
		{
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
				return false;

			currentValue = newValue;
			return true;
		}
	}
}
