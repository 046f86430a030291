// The maker's UI-view events of a shown in-app promo banner: while the banner is up its view bit
// (CrossPromotionView) is held in AppState, so other widgets wait, and the scene's FSMs hear MG_CP_OPEN_UIVIEW when it
// appears and MG_CP_CLOSE_UIVIEW when it goes.
using UnityEngine;
using ZalteRex.EventTypes;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoBannerRennoviaEvents : MonoBehaviour
	{
		private const CyreDorUIViewMode _uiViewMode = CyreDorUIViewMode.CrossPromotionView;

		private AppState _appState;

		private void Start()
		{
			_appState = AppState.instance;
			_appState.uiViewMode |= _uiViewMode;
			PlayMakerFSM.BroadcastEvent(PMEvents.cpOpenUIView);
		}

		private void OnDestroy()
		{
			// Only a banner that was shown (Start ran) gives its bit back.
			if (_appState == null)
			{
				return;
			}
			_appState.uiViewMode &= ~_uiViewMode;
			_appState = null;
			PlayMakerFSM.BroadcastEvent(PMEvents.cpCloseUIView);
		}
	}
}
