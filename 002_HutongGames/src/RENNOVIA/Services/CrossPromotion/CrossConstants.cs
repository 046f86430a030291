// The maker's cross-promotion constants: the size, in world units, that every promo icon is fitted into before its
// copies are scaled to their places.
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public static class CrossConstants
	{
		public static readonly Vector3 icoBaseSize = Vector3.one;
	}
}
