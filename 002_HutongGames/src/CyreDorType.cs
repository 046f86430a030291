/*
 * Pricing models; paywall is fixed at 4, so no member is 3.
 */
using System;

[Serializable]
public enum CyreDorType
{
	freemium,
	paid,
	free,
	paywall = 4
}
