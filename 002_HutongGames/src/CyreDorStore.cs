/*
 * Store ids run from 1 to 5 in mixed order, so the default 0 is no member.
 */
using System;

[Serializable]
public enum CyreDorStore
{
	std = 1,
	google = 3,
	apple = 2,
	amazon = 5,
	appletv = 4
}
