// The maker's way to the store review: opens this app's page in the store, where the player can rate it.
using UnityEngine;

namespace RENNOVIA.Services.ReviewRequest
{
	public static class ReviewRequestProxy
	{
		public static void OpenReview()
		{
			Application.OpenURL(MgCommonUtils.GetAppStoreUriWithoutRef(AppSettings.instance.appInfo.appId));
		}
	}
}
