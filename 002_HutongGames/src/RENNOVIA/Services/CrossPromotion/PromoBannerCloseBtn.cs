// The maker's close button of a shown promo banner: each time the banner is fitted to the screen, the button is sized
// to a share of the banner's height and its top edge is put on the banner's top edge.
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoBannerCloseBtn : MonoBehaviour
	{
		/// <summary>
		/// The button's height as a share of the banner's height.
		/// </summary>
		public float heightShare = 0.15f;

		/// <summary>
		/// top and height are the banner's top edge and height in world units; a banner that could not be measured
		/// passes negative values and the button is left as it is.
		/// </summary>
		public void Refresh(float top, float height)
		{
			if (height <= 0f)
			{
				return;
			}

			Bounds bounds = CrossUtils.GetBoundsOfObjectGroup(gameObject);
			if (bounds.size.y <= 0f)
			{
				return;
			}
			transform.localScale *= heightShare * height / bounds.size.y;

			bounds = CrossUtils.GetBoundsOfObjectGroup(gameObject);
			Vector3 position = transform.position;
			position.y += top - bounds.max.y;
			transform.position = position;
		}
	}
}
