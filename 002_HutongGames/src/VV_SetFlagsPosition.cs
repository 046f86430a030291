/*
 * Adapts two flag decorations to the screen aspect. On 4:3 both flags are hidden, on 2:1 each flag
 * moves to its configured local x, and the other aspects leave the flags untouched. Unassigned
 * flags are skipped.
 */
using UnityEngine;

public class VV_SetFlagsPosition : VV_UiToCameraAspectAdapter
{
	[SerializeField] private GameObject RightFlag;
	[SerializeField] private float RightFlagPosition;
	[SerializeField] private GameObject LeftFlag;
	[SerializeField] private float LeftFlagPosition;
	
	public override void AdaptFor16to10Aspect()
	{
	}

	public override void AdaptFor16to9Aspect()
	{
	}

	public override void AdaptFor4to3Aspect()
	{
		if (RightFlag)
		{
			RightFlag.SetActive(false);
		}

		if (LeftFlag)
		{
			LeftFlag.SetActive(false);
		}
	}

	public override void AdaptFor3to2Aspect()
	{
	}

	public override void AdaptFor2to1Aspect()
	{
		if (RightFlag)
		{
			// Only x changes, and it is in the parent's local space; y and z are kept.
			RightFlag.transform.localPosition = new Vector3(RightFlagPosition, RightFlag.transform.localPosition.y,
				RightFlag.transform.localPosition.z);
		}

		if (LeftFlag)
		{
			LeftFlag.transform.localPosition =
				new Vector3(LeftFlagPosition, LeftFlag.transform.localPosition.y, LeftFlag.transform.localPosition.z);
		}
	}
}
