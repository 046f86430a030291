/*
 * Down is 16, so Vertical is 4 | 16 = 20 and All is 23.
 */
using System;

[Flags]
public enum TKSwipeDirection
{
	Left = 1,
	Right = 2,
	Up = 4,
	Down = 0x10,
	Horizontal = 3,
	Vertical = 0x14,
	All = 0x17
}
