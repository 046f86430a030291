/*
 * Serializable fade settings that MgScreenFader and its controller copy before use.
 * SetDefaultValues resets duration, mode and the view-mode flag but keeps the current colour.
 */
using UnityEngine;
using System;

namespace Mage.Effects
{
	[Serializable]
	public class FadingParams
	{
		public float duration = 0.5f;
		public CyreDorFadingMode mode = CyreDorFadingMode.OutContinued;
		public Color color = Color.white;
		public bool isAutoSetUIViewMode = true;

		public FadingParams ShallowCopy()
		{
			return (FadingParams)this.MemberwiseClone();
		}

		public void SetDefaultValues()
		{
			duration = 0.5f;
			mode = CyreDorFadingMode.OutContinued;
			isAutoSetUIViewMode = true;
		}
	}
}
