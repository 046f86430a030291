/*
 * Centres the object on the main camera and rescales it so its rendered bounds match the camera's
 * orthographic view plus a 50-unit margin per axis; nothing happens without a main camera.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion 
{
	public class AdaptToScreenSize : MonoBehaviour
	{
		public void Refresh()
		{
			Camera cam = Camera.main;
			if(cam == null)
			{
				return;
			}

			// Example: orthographicSize 5 and aspect 2 give a target of 70 by 60 units.
			Vector2 lockScreenSize = new Vector2(cam.orthographicSize * cam.aspect * 2 + 50f, cam.orthographicSize * 2 + 50f);
			Vector2 lockScreenPos = new Vector2(cam.transform.position.x, cam.transform.position.y);

			transform.position = new Vector3(lockScreenPos.x, lockScreenPos.y, transform.position.z);

            Vector3 llBoundsSize = CrossUtils.GetRendSize(gameObject, true);
			if(llBoundsSize.x > 0 && llBoundsSize.y > 0)
			{
				// The target-to-bounds ratio replaces localScale on both axes once either axis is
				// short, so an axis that is already larger shrinks.
				if(llBoundsSize.x < lockScreenSize.x || llBoundsSize.y < lockScreenSize.y)
					transform.localScale = new Vector3(lockScreenSize.x / llBoundsSize.x, lockScreenSize.y / llBoundsSize.y, 1);
			}
		}
	}
}
