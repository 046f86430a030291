// The maker's button on a promo icon (a ButtonWidget like OpenUIView): a tap on an icon copy opens the banner of the
// icon's app as the cross-promotion UI view, holding its view bit in AppState until the banner's close button closes it;
// listeners hear of the click, the banner opening and closing, and the button's end.
using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	[DisallowMultipleComponent]
	public class OpenUIViewPromo : ButtonWidget
	{
		private const CyreDorUIViewMode _uiViewMode = CyreDorUIViewMode.CrossPromotionView;

		public event EventHandler<PromoItemEventArgs> Clicked;
		public event EventHandler<PromoItemEventArgs> BannerOpened;
		public event EventHandler<PromoItemEventArgs> BannerClosed;
		public event EventHandler<PromoItemEventArgs> Destroyed;

		private AppState _appState;
		private string _appTag;
		private GameObject _openedBanner;

		protected override void DoAwake()
		{
			base.DoAwake();
			_appState = AppState.instance;
			Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
		}

		protected override bool DoBreakTouch()
		{
			return !widgetSettings.canExecute || _appState.isShowUIView || _appState.lockWidgets;
		}

		protected override void DoTouch()
		{
			// Only copies are shown and tapped; the icon original keeps its button for them to be cloned from.
			PromoIconCopy icon = GetComponentInParent<PromoIconCopy>();
			if (icon == null)
			{
				return;
			}

			_appTag = icon.appTag;
			Raise(Clicked, icon.gameObject);

			// The bit is held before the gate, as OpenUIView does, and given back when nothing opens.
			_appState.uiViewMode |= _uiViewMode;
			if (widgetSettings.parentalGate)
			{
				_appState.parentalGateSvc.CreateUIView(p => OpenBanner(icon), r => _appState.uiViewMode &= ~_uiViewMode);
			}
			else
			{
				OpenBanner(icon);
			}
		}

		private void OpenBanner(PromoIconCopy icon)
		{
			// The banner original is null until its bundle is loaded and ready.
			PromoBannerOriginal banner = icon != null ? icon.banner : null;
			PromoBannerCopy copy = banner != null ? banner.ShowCustomBanner() : null;
			if (copy == null)
			{
				_appState.uiViewMode &= ~_uiViewMode;
				return;
			}

			_openedBanner = copy.gameObject;
			Raise(BannerOpened, _openedBanner);
		}

		/// <summary>
		/// The banner's close button (CloseUIViewBanner) announces the close before it destroys the banner.
		/// </summary>
		private void OnCloseUIView(CyreDorUIViewMode mode)
		{
			if (mode != _uiViewMode || _openedBanner == null)
			{
				return;
			}

			_appState.uiViewMode &= ~_uiViewMode;
			GameObject banner = _openedBanner;
			_openedBanner = null;
			Raise(BannerClosed, banner);
		}

		private void Raise(EventHandler<PromoItemEventArgs> handler, GameObject item)
		{
			if (handler != null)
			{
				handler(this, new PromoItemEventArgs(_appTag, item));
			}
		}

		protected override void DoDestroy()
		{
			base.DoDestroy();
			if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.CloseUIView"))
			{
				Messenger.RemoveListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", OnCloseUIView);
			}
			Raise(Destroyed, gameObject);
		}
	}
}
