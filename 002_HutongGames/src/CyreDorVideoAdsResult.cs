/*
 * reject is -1, so failed takes 0, the default value.
 */
using System;

[Serializable]
public enum CyreDorVideoAdsResult
{
	reject = -1,
	failed,
	skipped,
	finished
}
