/*
 * Close button for a promo banner copy. A touch fires beforePrefabCloseEvent, broadcasts the close
 * message, releases the banner copy found on a parent, runs the base close action, and then
 * broadcasts the after-close message.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class CloseUIViewBanner : CloseUIView
    {
        AppState _appState;
        PromoBannerCopy _ctrlCompContainer;

        /// <summary>
        /// Found in the parents on first use and cached; the lookup repeats while it is still null.
        /// </summary>
        private PromoBannerCopy _ctrlComp
        {
            get
            {
                if(_ctrlCompContainer == null)
                    _ctrlCompContainer = gameObject.GetComponentInParent<PromoBannerCopy>();
                return _ctrlCompContainer;
            }
        }

        void OverrideOnAction()
        {
            // The copy is released before the base OnAction runs.
            _ctrlComp.ReleaseCopy();
            OnAction();
        }

        protected override void DoTouch()
        {
            if (beforePrefabCloseEvent != null)
                beforePrefabCloseEvent(this);

            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.CloseUIView", UIViewMode);
            OverrideOnAction();
            Messenger.Broadcast<CyreDorUIViewMode>("CyreDorUIViewEvent.AfterCloseUIView", UIViewMode);
        }
    }
}
