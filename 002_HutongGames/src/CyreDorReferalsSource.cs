/*
 * Push is 0, Cross is 1, and Other is fixed at 5.
 */
using System;

[Serializable]
public enum CyreDorReferalsSource
{
	Push,
	Cross,
	Other = 5
}
