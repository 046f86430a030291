/*
 * AspectOthers is -2, so Aspect5by4 is -1 and Aspect4by3 is 0.
 */
using System;

[Serializable]
public enum CyreDorAspectRatio
{
	AspectOthers = -2,
	Aspect5by4,
	Aspect4by3,
	Aspect3by2,
	Aspect16by10,
	Aspect16by9
}
