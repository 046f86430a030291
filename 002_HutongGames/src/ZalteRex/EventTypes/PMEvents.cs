/*
 * Holds upper-case, underscore-separated event names, all starting with "MG_". Several fields
 * share a name with an AMEvents field, such as pgSuccess or raClose, but the strings differ. The
 * two are therefore separate events, and one never matches the other.
 */
namespace ZalteRex.EventTypes
{
	public static class PMEvents
	{
		public const string gfvGetButtonDoTouch = "MG_GFV_BUTTON_DO_TOUCH";

		public const string gfvBeforeCloseUIView = "MG_GFV_BEFORE_CLOSE_UIVIEW";

		public const string gfvCloseUIView = "MG_GFV_CLOSE_UIVIEW";

		public const string cpOpenUIView = "MG_CP_OPEN_UIVIEW";

		public const string cpCloseUIView = "MG_CP_CLOSE_UIVIEW";

		public const string iapOpenUIView = "MG_IAP_OPEN_UIVIEW";

		public const string iapBeforeCloseUIView = "MG_IAP_BEFORE_CLOSE_UIVIEW";

		public const string iapCloseUIView = "MG_IAP_CLOSE_UIVIEW";

		public const string iapUnlockProductComplete = "MG_IAP_UNLOCK_PRODUCT_COMPLETE";

		public const string pgOpenUIView = "MG_PG_OPEN_UIVIEW";

		public const string pgSuccess = "MG_PG_SUCCESS";

		public const string pgReject = "MG_PG_REJECT";

		public const string pgClose = "MG_PG_CLOSE";

		public const string pgCloseUIView = "MG_PG_CLOSE_UIVIEW";

		public const string raClose = "MG_RA_CLOSE";

		public const string raSuccess = "MG_RA_SUCCESS";
	}
}
