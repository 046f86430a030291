/*
 * Spreads top-bar icons outward on 4:3, 16:10 and 3:2, which all share one routine; 16:9 and 2:1
 * leave the icons as they are. Each icon in a list sits one indent step further out than the one
 * before it.
 */
using System.Collections.Generic;
using UnityEngine;

public class VV_SetIndetnForTopIcons : VV_UiToCameraAspectAdapter
{
	[SerializeField] private List<GameObject> LeftIcons = new List<GameObject>();
	[SerializeField] private List<GameObject> RightIcons = new List<GameObject>();
	[SerializeField] private float XAxisIndent;
	[SerializeField] private bool UsePivotPoint;
	[SerializeField] private GameObject PivotPoint;

	public override void AdaptFor16to10Aspect()
	{
		AdaptFor4to3Aspect();
	}

	public override void AdaptFor16to9Aspect()
	{
	}

	public override void AdaptFor4to3Aspect()
	{
		var leftIconIndent = -XAxisIndent;
		foreach (var leftIcon in LeftIcons)
		{
			var l = leftIcon.transform.localPosition;
			// With a pivot at x = 10 and indent 2, left icons land at 8, 6, 4. With no pivot
			// object they land at -2, -4, -6. With UsePivotPoint off, each icon shifts right by
			// one indent from its current x, so repeated calls keep shifting it.
			leftIcon.transform.localPosition =
				new Vector3(UsePivotPoint ? (PivotPoint != null ? PivotPoint.transform.localPosition.x - Mathf.Abs(leftIconIndent) : leftIconIndent) : leftIcon.transform.localPosition.x + XAxisIndent, l.y, l.z);
			leftIconIndent -= XAxisIndent;
		}

		var rightIconIndent = XAxisIndent;
		foreach (var rightIcon in RightIcons)
		{
			var l = rightIcon.transform.localPosition;
			rightIcon.transform.localPosition =
				new Vector3(UsePivotPoint ? (PivotPoint != null ? PivotPoint.transform.localPosition.x + Mathf.Abs(rightIconIndent) : rightIconIndent) : rightIcon.transform.localPosition.x - XAxisIndent, l.y, l.z);
			rightIconIndent += XAxisIndent;
		}
	}

	public override void AdaptFor3to2Aspect()
	{
		AdaptFor4to3Aspect();
	}

	public override void AdaptFor2to1Aspect()
	{
	}
}
