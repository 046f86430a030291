// The maker's platform helpers: the screen's pixel density.
using UnityEngine;

namespace Beldero.Utils
{
	public static class PlatformUtils
	{
		/// <summary>
		/// Screen pixels per centimetre, from Screen.dpi; 160 dpi (the mobile baseline) when the platform does not
		/// report it.
		/// </summary>
		public static float PixelsPerCm
		{
			get { return (Screen.dpi > 0f ? Screen.dpi : 160f) / 2.54f; }
		}
	}
}
