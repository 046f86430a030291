// The maker's looker (an eye's pupil): shifts this object from its rest place towards lookObject, at most maxOffset
// away, and back to rest when there is nothing to look at.
using UnityEngine;

public class Looker : MonoBehaviour
{
	public Transform lookObject;

	/// <summary>
	/// How far, in the parent's units, the object may move from its rest place.
	/// </summary>
	public float maxOffset = 0.1f;

	/// <summary>
	/// The share of the remaining way covered per second.
	/// </summary>
	public float speed = 10f;

	private Vector3 _rest;

	void Awake()
	{
		_rest = transform.localPosition;
	}

	void LateUpdate()
	{
		Vector3 offset = Vector3.zero;
		if (lookObject != null)
		{
			Vector3 target = transform.parent != null ? transform.parent.InverseTransformPoint(lookObject.position) : lookObject.position;
			offset = target - _rest;
			offset.z = 0f;
			float length = offset.magnitude;
			if (length > maxOffset)
			{
				offset = offset * (maxOffset / length);
			}
		}
		transform.localPosition = Vector3.Lerp(transform.localPosition, _rest + offset, Mathf.Clamp01(speed * Time.deltaTime));
	}
}
