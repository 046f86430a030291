/*
 * Fading phases numbered 0 to 3: In, InContinued, Out, OutContinued.
 */
using System;
using UnityEngine;

namespace Mage.Effects
{
	[Serializable]
	public enum CyreDorFadingMode
	{
		In,
		InContinued,
		Out,
		OutContinued
	}
}
