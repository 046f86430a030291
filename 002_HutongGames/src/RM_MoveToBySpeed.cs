/*
 * Moves its object in a straight line to destinationPosition at speed units per second, while
 * scaling it toward destiantionScale so both arrive together. On the last step it snaps to the
 * target position and scale, broadcasts finishEvent if one is named, and destroys itself.
 */
using System;
using UnityEngine;

public class RM_MoveToBySpeed : MonoBehaviour
{
	public Vector3 destinationPosition;
	public float speed;
	public string finishEvent;
	public Vector3 destiantionScale;
	private Vector3 direction;
	private Vector3 scaleDirection;
	private float scaleSpeed;
	private Vector3 lastDirection;
	private Vector3 newDirection;
	private Component thisComponent;

	private void Start()
	{
		this.direction = (this.destinationPosition - base.transform.position) / (this.destinationPosition - base.transform.position).magnitude;
		this.scaleDirection = (this.destiantionScale - base.transform.lossyScale).normalized;
		// Scale rate is the scale change per unit of travel times speed. Moving 10 units at speed
		// 2 while the scale changes by 1 gives 0.2 per second, so the scale finishes with the move
		// after 5 s.
		this.scaleSpeed = (this.destiantionScale - base.transform.lossyScale).magnitude / (this.destinationPosition - base.transform.position).magnitude * this.speed;
	}

	private void Update()
	{
		// Steps while this frame's move is shorter than the remaining distance; the last, shorter
		// step is replaced by the snap.
		if (Time.deltaTime * this.speed < Vector3.Distance(this.destinationPosition, base.transform.position))
		{
			base.transform.position += this.direction * this.speed * Time.deltaTime;
			RZExtensions.SetGlobalScale(base.transform.gameObject, base.transform.lossyScale + this.scaleDirection * this.scaleSpeed * Time.deltaTime);
		}
		else
		{
			base.transform.position = this.destinationPosition;
			RZExtensions.SetGlobalScale(base.transform.gameObject, this.destiantionScale);
			if (this.finishEvent.Length > 0)
			{
				PlayMakerFSM.BroadcastEvent(this.finishEvent);
			}
			this.thisComponent = base.transform.GetComponent<RM_MoveToBySpeed>();
			// Destroying the component stops further Update calls, so the finish runs only once.
			UnityEngine.Object.DestroyObject(this.thisComponent);
		}
	}
}
