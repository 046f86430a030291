/*
 * Holds event name strings as compile-time constants for UI views, purchases, notifications and
 * ads. Most names group by a short prefix after "mg_", and several groups list their own view
 * lifecycle from before-create to after-close. The view lifecycle names without a prefix are
 * "CyreDorUIViewEvent." followed by a member name of that enum. Const strings are copied into
 * callers at compile time, so changing a value changes which event is matched.
 */
using System;

namespace ZalteRex.EventTypes
{
	public static class AMEvents
	{
		public const string sysRestartApp = "mg_SysRestartApp";
		public const string uiViewMode = "CyreDorUIViewMode";

		/// <summary>
		/// Same string as uiViewMode, so both name one event; using this field raises an obsolete
		/// warning at compile time.
		/// </summary>
		[Obsolete("use field uiViewMode")]
		public const string UIViewMode = "CyreDorUIViewMode";

		public const string langUI = "CyreDorUIViewEvent.LangUI";

		public const string beforeCreateUIView = "CyreDorUIViewEvent.BeforeCreateUIView";

		public const string cancelCreateUIView = "CyreDorUIViewEvent.CancelCreateUIView";

		public const string createUIView = "CyreDorUIViewEvent.CreateUIView";

		public const string showUIView = "CyreDorUIViewEvent.ShowUIView";

		/// <summary>
		/// Its suffix starts in lower case and names no CyreDorUIViewEvent member, so it cannot be
		/// produced from that enum's names.
		/// </summary>
		public const string breakCloseUIView = "CyreDorUIViewEvent.breakCloseUIView";

		public const string closeUIView = "CyreDorUIViewEvent.CloseUIView";

		public const string afterCloseUIView = "CyreDorUIViewEvent.AfterCloseUIView";

		public const string uiCameraSizeToUIView = "mg_uiCamSizeToUIView";

		public const string uiActiveMainSceneObjects = "mg_uiActiveMSObjects";

		public const string uiEnableMainScenario = "mg_uiEnableMainScenario";

		/// <summary>
		/// Screen fading is split into separate start, run and end events.
		/// </summary>
		public const string uiStartScreenFading = "mg_uiStartFading";

		public const string uiRunScreenFading = "mg_uiRunFading";

		public const string uiEndScreenFading = "mg_uiEndFading";

		public const string uiSPTapActiveItem = "mg_uiSPTapActiveItem";

		public const string uiSPTapNavItem = "mg_uiSPTapNavItem";

		public const string uiSPLongTapNavItem = "mg_uiSPLongTapNavItem";

		public const string uiSPMoveFinished = "mg_uiSPMoveFinished";

		/// <summary>
		/// The pg group has success, reject and close outcomes, the same three callbacks that
		/// IParentalGateService accepts.
		/// </summary>
		public const string pgShowUIView = "mg_pgShowUIView";

		public const string pgSuccess = "mg_pgSuccess";

		public const string pgReject = "mg_pgReject";

		public const string pgClose = "mg_pgClose";

		public const string raClose = "mg_raClose";

		public const string raSuccess = "ma_raSuccess";

		public const string cpRemoteUpdateData = "mg_cpRemoteUpdateData";

		public const string cpStampAction = "mg_cpStampAction";

		public const string cpStampUpdate = "mg_cpStampUpdate";

		/// <summary>
		/// The cp, gfv and iap groups repeat the same lifecycle steps: before create, cancel
		/// create, create, show, close, after close.
		/// </summary>
		public const string cpBeforeCreateUIView = "mg_cpBeforeCreateUIView";

		public const string cpCancelCreateUIView = "mg_cpCancelCreateUIView";

		public const string cpCreateUIView = "mg_cpCreateUIView";

		public const string cpShowUIView = "mg_cpShowUIView";

		public const string cpCloseUIView = "mg_cpCloseUIView";

		public const string cpAfterCloseUIView = "mg_cpAfterCloseUIView";

		public const string fvtOpen = "mg_fvtOpen";

		public const string gfvBeforeCreateUIView = "mg_gfvBeforeCreateUIView";

		public const string gfvCancelCreateUIView = "mg_gfvCancelCreateUIView";

		public const string gfvCreateUIView = "mg_gfvCreateUIView";

		public const string gfvShowUIView = "mg_gfvShowUIView";

		public const string gfvCloseUIView = "mg_gfvCloseUIView";

		public const string gfvAfterCloseUIView = "mg_gfvAfterCloseUIView";

		/// <summary>
		/// Each request or action is paired with a matching Complete event.
		/// </summary>
		public const string iapRequestProductData = "mg_iapReqProduct";

		public const string iapRequestProductDataComplete = "mg_iapReqProductComplete";

		public const string iapAction = "mg_iapAction";

		public const string iapActionComplete = "mg_iapActionComplete";

		public const string iapIdleRestored = "mg_iapIdleRestored";

		public const string iapBeforeCreateUIView = "mg_iapBeforeCreateUIView";

		public const string iapCancelCreateUIView = "mg_iapCancelCreateUIView";

		public const string iapCreateUIView = "mg_iapCreateUIView";

		public const string iapShowUIView = "mg_iapShowUIView";

		public const string iapCloseUIView = "mg_iapCloseUIView";

		/// <summary>
		/// Its string reads "UIViewBeforeClose", reversing the word order of the field name, and
		/// iapAfterCloseUIView below does the same.
		/// </summary>
		public const string iapBeforeCloseUIView = "mg_iapUIViewBeforeClose";

		public const string iapAfterCloseUIView = "mg_iapUIViewAfterClose";

		public const string iapUICommand = "mg_iapUICommand";

		public const string iapUICommandCanExecute = "mg_iapUICmdCanExecute";

		public const string iapUIPurchaseComplete = "mg_iapUIPurchaseComplete";

		public const string iapUnlockProductComplete = "mg_iapUnlockProductComplete";

		public const string pnsNotificationOpened = "mg_pnsNotification";

		public const string adChangeStateAppLink = "mg_adChangeStateAppLink";

		/// <summary>
		/// These two use the "rennovia_" prefix instead of "mg_".
		/// </summary>
		public const string adsShowUnityAds = "rennovia_adsShowUnityAds";

		public const string adsShowResultUnityAds = "rennovia_adsShowResultUnityAds";
	}
}
