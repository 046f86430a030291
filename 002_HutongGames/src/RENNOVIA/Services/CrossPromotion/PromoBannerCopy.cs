/*
 * Positions and scales a banner instance relative to the main camera's orthographic view, and
 * starts its animation. A PromoBannerOriginal hands itself in through Init, which also rebuilds
 * the nested animation controller. Activate records the container and the click event type.
 * Refresh fits the CTRL child into the visible frame and keeps it inside the screen horizontally.
 * It then lays out the close button from the banner's computed top, height and depth. Start plays
 * the sequence, so Init must run before the object's first frame.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoBannerCopy : MonoBehaviour
    {
        #region vars
        private PromoBannerOriginal _original;
        private Transform _container;
        private PromoAnimationBehaviour __animationController;
        #endregion

        /// <summary>
        /// Searches the children until a controller is found, then caches it. While none exists,
        /// every access searches again.
        /// </summary>
        private PromoAnimationBehaviour _animationController
        {
            get
            {
                if (__animationController == null)
                    __animationController = gameObject.GetComponentInChildren<PromoAnimationBehaviour>();
                return __animationController;
            }
        }

        /// <summary>
        /// RefreshSettings rebuilds the controller's clip objects from its serialized settings.
        /// Without this call the controller stays in Init state and the play request in Start is
        /// refused.
        /// </summary>
        public void Init(PromoBannerOriginal comp)
        {
            _original = comp;

            if (_animationController != null)
                _animationController.RefreshSettings();
        }

        #region public
        public void ReleaseCopy()
        {
            // Releasing is left to the original, which owns its copies.
            _original.ReleaseCopy();
        }

        public void AdaptToScreenSize()
        {
            Refresh();
        }

        /// <summary>
        /// The click button found in the children reports the given event type with the Cross
        /// referral source. The container becomes the depth reference and the parent used by
        /// Refresh.
        /// </summary>
        public void Activate(string uaEventType, Transform container)
        {
            _container = container;

            // setup open app link
            OpenAppLinkButton openAppBtnComp = gameObject.GetComponentInChildren<OpenAppLinkButton>();
            if (openAppBtnComp != null)
            {
                openAppBtnComp.uaEvent = uaEventType;
                openAppBtnComp.referalsSource = CyreDorReferalsSource.Cross;
            }

            Refresh();
        }

        public void Refresh()
        {
            // Without a main camera nothing is laid out, not even the scaler or the close button.
            Camera uiCam = Camera.main;
            if (uiCam == null)
                return;

            #region banner scaling
            // These sentinels reach the close button unchanged when there is no CTRL child.
            float bannerTop = -1;
            float bannerHeight = -1;
            float bannerRearZ = 0;
            float bannerFrontZ = 0;

            Transform ctrlObj = transform.Find("CTRL");
            if (ctrlObj != null)
            {
                #region camera and position
                Vector3 destPos = uiCam.transform.position;
                float destPosDepth;
                // With no container, the banner sits 15 units beyond the camera's near clip plane.
                // Otherwise it takes the container's depth.
                if (_container == null)
                    destPosDepth = destPos.z + uiCam.nearClipPlane + 15f;
                else
                    destPosDepth = _container.transform.position.z;
                destPos.z = destPosDepth;
                // Visible world frame of the orthographic camera. For example, orthographicSize 5
                // and aspect 0.5625 give 5.625 by 10, with a fixed depth of 10.
                Vector3 cameraFrameSize = new Vector3(2f * uiCam.orthographicSize * uiCam.aspect, 2f * uiCam.orthographicSize, 10f);

                if (uiCam.aspect > 1f) // landscape screen like horizontal ipad or vertical iphoneX
                {
                    if (CrossUtils.isTablet) // tablet device
                    {
                        cameraFrameSize.y *= 0.75f; // cut with of black bars from top and bottom
                    }
                    else
                    {
                        // iphone X screen, force lower banner screen placement
                        float dpi = SysUtilsProxy.dpi;
                        // 0.3 × dpi pixels are converted to world units through frame height per
                        // screen pixel. Example: frame height 10, Screen.height 1125, dpi 458 →
                        // 137.4 px × 0.00889 ≈ 1.22, leaving ≈ 8.78.
                        cameraFrameSize.y -= 0.3f * dpi * (cameraFrameSize.y / Screen.height);
                    }
                }

                #endregion

                CrossUtils.SetSize(ctrlObj, _original.size, cameraFrameSize);

                #region banner positioning
                Vector3 ctrlObjScale = ctrlObj.localScale;
                // Half extents of the banner after scaling, since CTRL's scale was just set by
                // SetSize.
                Vector3 scaledBannerSize = 0.5f * Vector3.Scale(ctrlObjScale, _original.size);
                Vector3 scaledBannerCenterShift = Vector3.Scale(_original.centerShift, ctrlObjScale); // at what point need to set placement of banner on the screen
                Vector3 scaledBannerExtraShift = Vector3.Scale(_original.extraShift, ctrlObjScale);

                // The shifts are scaled like the banner, so the banner's placement point lands on
                // destPos.
                Vector3 newPosition = destPos - (scaledBannerCenterShift + scaledBannerExtraShift);

                Vector3 bannerCenter = destPos - scaledBannerExtraShift; // banner center after scaling
                // cut banner if it exceed the screen limits
                float screenMaxLimit = destPos.x + 0.5f * cameraFrameSize.x; // maximum x of banner within the screen
                float screenHalfBannerSize = bannerCenter.x + scaledBannerSize.x; // x of banner edge after scaling
                // Only one edge is corrected. For example, with the frame width 5.625 the right
                // limit is 2.8125; a center at 0.5 with half-width 2.5 reaches 3.0, so x moves by
                // −0.1875. The left edge is checked only when the right one fits.
                if (screenHalfBannerSize > screenMaxLimit)
                    newPosition.x += screenMaxLimit - screenHalfBannerSize;
                else
                {
                    screenMaxLimit = destPos.x - 0.5f * cameraFrameSize.x;
                    screenHalfBannerSize = bannerCenter.x - scaledBannerSize.x;
                    if (screenHalfBannerSize < screenMaxLimit)
                        newPosition.x += screenMaxLimit - screenHalfBannerSize;
                }

                transform.position = newPosition;
                // Setting parent through the property keeps the world position just assigned.
                transform.parent = _container;

                // Top, height and front and rear depth come from the unclamped banner center, and
                // the close button is laid out from them.
                bannerTop = bannerCenter.y + scaledBannerSize.y;
                bannerRearZ = bannerCenter.z - scaledBannerSize.z;
                bannerFrontZ = bannerCenter.z + scaledBannerSize.z;

                bannerHeight = 2 * (scaledBannerSize.y);
                #endregion
            }
            #endregion

            #region adapt screen size
            // Any screen-size scaler below the banner is refreshed after the banner has been
            // placed.
            AdaptToScreenSize scalerCmp = GetComponentInChildren<AdaptToScreenSize>();
            if (scalerCmp != null)
                scalerCmp.Refresh();
            #endregion

            #region banner close button

            // refresh cross size and position if presented

            PromoBannerCloseBtn closeBtnCmp = GetComponentInChildren<PromoBannerCloseBtn>();
            if (closeBtnCmp != null)
            {
                // refresh parent position
                Vector3 bCloseBtnParentWorldPos = closeBtnCmp.transform.parent.position;
                // The button's parent goes one unit in front of the banner's front face, and the
                // button itself one unit behind its rear face.
                bCloseBtnParentWorldPos.z = bannerFrontZ + 1;
                closeBtnCmp.transform.parent.position = bCloseBtnParentWorldPos;

                // refresh child position
                bCloseBtnParentWorldPos = closeBtnCmp.transform.position;
                bCloseBtnParentWorldPos.z = bannerRearZ - 1;
                closeBtnCmp.transform.position = bCloseBtnParentWorldPos;

                // refresh size
                closeBtnCmp.Refresh(bannerTop, bannerHeight);

                Transform closeBtnMarker = transform.Find("(tech)serverMarker");
                if (closeBtnMarker != null)
                {
                    // The marker takes the button's x mirrored about zero and the button's y,
                    // keeps its own z, and is then shown.
                    closeBtnMarker.position = new Vector3(-1f * closeBtnCmp.transform.position.x, closeBtnCmp.transform.position.y, closeBtnMarker.position.z);
                    closeBtnMarker.gameObject.SetActive(true);
                }
            }
            #endregion
        }
        #endregion

        void Start()
        {
            // Playback starts on the first frame. It succeeds only if Init has already refreshed
            // the controller.
            if (_animationController != null)
                _animationController.PlayAnimationSequence();
        }
    }
}
