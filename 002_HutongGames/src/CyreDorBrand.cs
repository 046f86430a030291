/*
 * Brand ids start at 1 and PUBLISHER is 6, so no member is 0 or 5.
 */
using System;

[Serializable]
public enum CyreDorBrand
{
	MAGE = 1,
	BELDERO,
	TALNETOR,
	WOOOW,
	PUBLISHER = 6
}
