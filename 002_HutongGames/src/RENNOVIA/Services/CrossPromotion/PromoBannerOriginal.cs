/*
 * Builds the banner variant of a promo prefab. It tells the base class it is not an icon and
 * supplies its bundle revision and banner animation settings. It also measures the banner and
 * wires up the close and open-app buttons. ShowCustomBanner and ShowInAppBanner both go through
 * CreateBannerCopy and differ only in the analytics event type they pass. AddTouchComponents reads
 * size and centerShift to place the close control in depth, so it relies on ScalePrefabAtStart
 * having set them; until then they are zero vectors.
 */
using UnityEngine;


namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoBannerOriginal : PromoPrefabOriginal
	{
		/// <summary>
		/// Handed to OpenAppLinkButton.appKey on the store button in AddTouchComponents.
		/// </summary>
		public string appTag;

		public int bundleRevision;

		/// <summary>
		/// Full size of the measured banner bounds after they are stretched down to the store
		/// button and 3 units toward -z.
		/// </summary>
		public Vector3 size
		{
			get;
			private set;
		}

		/// <summary>
		/// World offset from the real root object's position to the center of the stretched bounds.
		/// </summary>
		public Vector3 centerShift
		{
			get;
			private set;
		}

		/// <summary>
		/// Only x is ever written, with the horizontal offset of the store button from the banner
		/// center; y and z stay zero.
		/// </summary>
		public Vector3 extraShift
		{
			get;
			private set;
		}

		protected override bool _isIcon
		{
			get
			{
				return false;
			}
		}

		protected override int _bundleRevision
		{
			get
			{
				return bundleRevision;
			}
		}

		protected override PromoAnimationSettings _animationSettings
		{
			get
			{
				return CPAnimRemoteSettings.bannerSettings;
			}
		}

		public PromoBannerCopy ShowCustomBanner()
		{
			return CreateBannerCopy(CPAnalytics.bannerCustomEvent);
		}

		public PromoBannerCopy ShowInAppBanner()
		{
			PromoBannerCopy promoBannerCopy = CreateBannerCopy(CPAnalytics.bannerInappEvent);
			if (promoBannerCopy != null)
			{
				// Only in-app banners get PromoBannerRennoviaEvents; custom banners return without
				// it.
				promoBannerCopy.gameObject.AddComponent<PromoBannerRennoviaEvents>();
			}
			return promoBannerCopy;
		}

		/// <summary>
		/// A copy that already carries PromoBannerCopy is returned untouched, with no new Init or
		/// Activate call. Only a fresh copy is initialised, activated with the event type and
		/// switched on. The result is null whenever RequestPrefabCopy yields nothing.
		/// </summary>
		private PromoBannerCopy CreateBannerCopy(string uaEventType)
		{
			GameObject go = RequestPrefabCopy();
			if (go == null)
			{
				return null;
			}
			PromoBannerCopy promoBannerCopy = go.GetComponent<PromoBannerCopy>();
			if (promoBannerCopy == null)
			{
				promoBannerCopy = go.AddComponent<PromoBannerCopy>();
				promoBannerCopy.Init(this);
				// The copy is parented under the AppState uiContainer when that exists, and passes
				// null otherwise.
				promoBannerCopy.Activate(uaEventType, (!(GlobalSingletonBehaviour<AppState>.instance.uiContainer != null)) ? null : GlobalSingletonBehaviour<AppState>.instance.uiContainer.transform);
				go.SetActive(true);
			}
			return promoBannerCopy;
		}

		protected override void ScalePrefabAtStart()
		{
			GameObject storeButton = _prefabRealRootObj.FindChild("button_open_app_link");
			if (storeButton == null)
			{
				return;
			}
			Bounds bannerBounds = CrossUtils.GetBoundsOfFilteredObjectGroup(_prefabRealRootObj);
			Bounds buttonBounds = CrossUtils.GetBoundsOfFilteredObjectGroup(storeButton);
			// Setting min keeps max, so the box grows: with banner min y 0 and button min y -2,
			// min y becomes -2 and min z drops by 3.
			bannerBounds.min = new Vector3(bannerBounds.min.x, buttonBounds.min.y, bannerBounds.min.z - 3f);
			Vector3 shift = extraShift;
			// With the banner center x at 0 and the button center x at 1.5, extraShift.x becomes
			// 1.5.
			shift.x = buttonBounds.center.x - bannerBounds.center.x;
			extraShift = shift;
			size = bannerBounds.size;
			centerShift = bannerBounds.center - _prefabRealRootObj.transform.position;
		}

		/// <summary>
		/// Any failure to load or instantiate the close prefab, or to find close_comp, only logs
		/// and skips the close setup; the store-button setup below still runs.
		/// </summary>
		protected override void AddTouchComponents()
		{
			GameObject prefab = Resources.Load<GameObject>("UI/cp_banner_close_ctrl");
			if (prefab != null)
			{
				prefab = UnityEngine.Object.Instantiate(prefab);
				if (prefab != null)
				{
					CrossUtils.SetParent(prefab.transform, _prefabRealRootObj.transform, Vector3.forward, Vector3.one);
					Vector3 position = prefab.transform.position;
					// This places the close control one unit past the +z face of the measured
					// bounds. With z 0, centerShift.z 2 and size.z 6, it lands at 0+2+3+1 = 6.
					position.z = base.transform.position.z + centerShift.z + 0.5f * size.z + 1f;
					prefab.transform.position = position;
					GameObject closeButton = prefab.FindChild("CLOSE_BTN_CTRL");
					if (closeButton != null)
					{
						position = closeButton.transform.position;
						// The close button goes one unit in front of the -z face instead; the same
						// numbers give 0+2-3+1 = 0.
						position.z = _prefabRealRootObj.transform.position.z + centerShift.z - 0.5f * size.z + 1f;
						closeButton.transform.position = position;
					}
					// A CloseUIViewBanner inside the loaded prefab is preferred; only if none
					// exists is one added to close_comp on the banner.
					CloseUIViewBanner closeUIViewBanner = prefab.GetComponentInChildren<CloseUIViewBanner>();
					if (closeUIViewBanner == null)
					{
						GameObject closeComp = _prefabRealRootObj.FindChild("close_comp");
						if (closeComp != null)
						{
							closeUIViewBanner = closeComp.AddComponent<CloseUIViewBanner>();
						}
						else
						{
							Debug.LogError(base.gameObject.name + ": Can not find 'close_comp' obj. Won't add close banner component. At " + Time.time);
						}
					}
					if (closeUIViewBanner != null)
					{
						// The settings object is replaced first, so the widget assigned below
						// lands on this new instance.
						closeUIViewBanner.widgetSettings = new ButtonWidget.ButtonWidgetSettings();
						closeUIViewBanner.enabled = true;
						closeUIViewBanner.isHookEsc = true;
						closeUIViewBanner.UIView = _prefabRealRootObj;
						closeUIViewBanner.UIViewMode = CyreDorUIViewMode.CrossPromotionView;
						closeUIViewBanner.widgetSettings.widget = _prefabRealRootObj.FindChild("btn_close_widget");
					}
				}
				else
				{
					Debug.LogError(base.gameObject.name + ": Can not instantiate 'UI/cp_banner_close_ctrl' prefab. Won't add close banner component. At " + Time.time);
				}
			}
			else
			{
				Debug.LogError(base.gameObject.name + ": Can not load 'UI/cp_banner_close_ctrl' prefab. Won't add close banner component. At " + Time.time);
			}
			GameObject storeButton = _prefabRealRootObj.FindChild("button_open_app_link");
			if (!(storeButton == null))
			{
				OpenAppLinkButton openAppLinkButton = storeButton.AddComponent<OpenAppLinkButton>();
				if (openAppLinkButton != null)
				{
					openAppLinkButton.referalsSource = CyreDorReferalsSource.Cross;
					openAppLinkButton.widgetSettings = new ButtonWidget.ButtonWidgetSettings();
					openAppLinkButton.enabled = true;
					openAppLinkButton.appKey = appTag;
				}
			}
		}
	}
}
