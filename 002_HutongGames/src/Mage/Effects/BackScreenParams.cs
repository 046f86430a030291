/*
 * Serializable colour setting for a backing screen, defaulting to black at 0.67 alpha, with copy
 * and reset helpers.
 */
using UnityEngine;
using System;

namespace Mage.Effects
{
	[Serializable]
	public class BackScreenParams
	{
		public Color color = new Color(0f, 0f, 0f, 0.67f);

		public BackScreenParams ShallowCopy()
		{
			return (BackScreenParams)this.MemberwiseClone();
		}

		public void SetDefaultValues()
		{
			color = new Color(0f, 0f, 0f, 0.67f);
		}
	}
}
