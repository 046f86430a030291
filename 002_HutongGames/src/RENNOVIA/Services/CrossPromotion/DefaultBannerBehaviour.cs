/*
 * Sizes and places a banner container against the main orthographic camera, then refreshes the
 * lock-screen resizer. Start checks the required links, sets the close component's view mode, and
 * records the container's local position and world scale while it is hidden. It then adapts the
 * container and shows it again. Later calls to AdaptToScreenSize reuse the recorded values.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class DefaultBannerBehaviour : MonoBehaviour
    {
        public Transform            containerTr;
        public CloseUIView          closeComp;
        public AdaptToScreenSize    lockScreenResizer;

        /// <summary>
        /// Set in Start; AdaptToScreenSize divides by this, so it depends on Start having run.
        /// </summary>
        Vector3 _lossyScale;
        Vector3 _localPos;

        public void AdaptToScreenSize()
        {
            if (!TestObjectLinks())
                return;

            Camera cam = Camera.main;

            // Локальный масштаб
            float lScale = 1f;

            // Landscape uses orthographicSize/768 and scales up on non-tablets wider than 4:3 by
            // over 10%. Example: size 384 and aspect 1.78 give 0.5 × 1.34, about 0.67.
            if (cam.aspect > 1f)
            {
                // авторасчет масштаба для формата пейзажа
                lScale = cam.orthographicSize / 768f;

				float keepScreenSize = cam.aspect / 1.33f;
                if (keepScreenSize > 1.1f && !CrossUtils.isTablet)
                    lScale *= keepScreenSize;
            }
            else
            {
                // авторасчет масштаба для формата портрета
                lScale = cam.orthographicSize / 1024f;
				
				// In portrait, views narrower than 3:4 by over 10% shrink by that ratio on
				// tablets; elsewhere the visible width divided by 460 is used.
				float keepScreenSize = cam.aspect / 0.75f;
                if (keepScreenSize < 0.9f)
                {
                    if (CrossUtils.isTablet)
                    {
                        lScale *= keepScreenSize;
                    }
                    else
                        lScale = cam.orthographicSize * cam.aspect / 460f;
                }
            }

			// Dividing by the recorded world scale makes the container's world scale about lScale.
			Vector3 llScale = new Vector3(lScale / _lossyScale.x, lScale / _lossyScale.y, 1f / _lossyScale.z);
			// Centres the container on the camera in this object's space, offset by its original
			// local position at the new scale.
			Vector3 newPos = transform.InverseTransformPoint(cam.transform.position) + Vector3.Scale(_localPos, llScale);
			newPos.z = containerTr.localPosition.z;
			
			containerTr.localScale = llScale;
			containerTr.localPosition = newPos;

            lockScreenResizer.Refresh();
        }

        /// <summary>
        /// Logs every missing link instead of stopping at the first one.
        /// </summary>
        bool TestObjectLinks()
        {
            bool ok = true;

            if (closeComp == null)
            {
                LogError("No close button component (CloseUIView) assigned! Fix this!");
                ok = false;
            }
            if (lockScreenResizer == null)
            {
                LogError("No lock screen resizer component (AdaptToScreenSize) assigned! Fix this!");
                ok = false;
            }
            if (containerTr == null)
            {
                LogError("No container object assigned! Fix this!");
                ok = false;
            }
			if(Camera.main == null)
			{
				LogError("No Main Camera on this scene! Script needs it!");
                ok = false;
			}

            return ok;
        }

        void LogError(params System.Object[] text)
        {
            CrossLogger.LogErrorMsg("CPDefaultBanner", text);
        }

        void Start()
        {
            // проверки готовности компонентов для работы скрипта
            if (!TestObjectLinks())
                return;

            // Заполняем режим отображения в компоненте закрытия
            closeComp.UIViewMode = CyreDorUIViewMode.CrossPromotionView;

            containerTr.gameObject.SetActive(false);
            // Сбор локальных данных
            _localPos = containerTr.localPosition;
            _lossyScale = containerTr.lossyScale;

            AdaptToScreenSize();
            containerTr.gameObject.SetActive(true);
        }
    }
}
