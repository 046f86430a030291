/*
 * Explicit, gapped values, so inserting members never shifts existing numbers.
 */
using System;

[Serializable]
public enum CyreDorPlatform
{
	unityeditor = 0,
	ios = 8,
	android = 11,
	wsa = 18,
	tvos = 31
}
