/*
 * Holds the loaded template for one promo icon: its app tag, language and bundle revision. It
 * hands out copies through RequestCopy and unloads itself and its banner once it has stayed unused
 * for CrossManager's unloadUnusedPromoDelay. Its override hooks restructure and measure the
 * prefab. ChangeHierarchy wraps the first child under a new root named TOUCH_CTRL,
 * ScalePrefabAtStart fits CTRL to the icon base size from two marker children, and
 * AddTouchComponents adds the collider and open-view button. The analytics bounds template is
 * built in ScalePrefabAtStart or AddTouchComponents, depending on the remote bounds type, and
 * PromoIconCopy clones it.
 */
using UnityEngine;

using System.Collections;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoIconOriginal : PromoPrefabOriginal
	{
		/// <summary>
		/// Prevents a second unload coroutine from starting; RequestCopy clears it.
		/// </summary>
		private bool _markedAsUnused;

		/// <summary>
		/// Set by Unload; from then on RequestCopy returns null.
		/// </summary>
		private bool _destroying;

		private int __bundleRevision;

		private PromoBannerOriginal _banner;

		public string appTag
		{
			get;
			private set;
		}

		public CyreDorUILang language
		{
			get;
			private set;
		}

		public PromoIconBounds boundsForAnalytics
		{
			get;
			private set;
		}

		public PromoIconBounds boundsForAnimation
		{
			get;
			private set;
		}

		/// <summary>
		/// The banner is looked up lazily under CrossManager by a name built from tag and language.
		/// The getter returns null until that banner reports isReady, even when it has been found.
		/// </summary>
		public PromoBannerOriginal banner
		{
			get
			{
				if (_banner == null)
				{
					Transform bannerTransform = GlobalSingletonBehaviour<CrossManager>.instance.transform.Find(StringUtils.GetBannerObjName(appTag, language));
					if (bannerTransform != null)
					{
						_banner = bannerTransform.GetComponentInChildren<PromoBannerOriginal>();
					}
				}
				return (!(_banner != null) || !_banner.isReady) ? null : _banner;
			}
		}

		protected override bool _isIcon
		{
			get
			{
				return true;
			}
		}

		protected override int _bundleRevision
		{
			get
			{
				return __bundleRevision;
			}
		}

		protected override PromoAnimationSettings _animationSettings
		{
			get
			{
				return CPAnimRemoteSettings.iconSettings;
			}
		}

		/// <summary>
		/// Only the first call that sets a non-empty tag sticks; an empty appTagValue leaves the
		/// object open to a later Init.
		/// </summary>
		public void Init(string appTagValue, CyreDorUILang langValue, int bundleRevision)
		{
			if (!string.IsNullOrEmpty(appTag))
			{
				return;
			}
			appTag = appTagValue;
			language = langValue;
			__bundleRevision = bundleRevision;
		}

		public void AssignLoadedBanner(PromoBannerOriginal bannerCtrlComp)
		{
			_banner = bannerCtrlComp;
		}

		public PromoIconCopy RequestCopy()
		{
			if (_destroying)
			{
				return null;
			}
			// A new request cancels any pending unload from MarkAsUnused.
			_markedAsUnused = false;
			StopCoroutine("WaitToUnloadSinceUnused");
			GameObject go = RequestPrefabCopy();
			if (go == null)
			{
				return null;
			}
			PromoIconCopy promoIconCopy = go.GetComponent<PromoIconCopy>();
			if (promoIconCopy == null)
			{
				promoIconCopy = go.AddComponent<PromoIconCopy>();
				promoIconCopy.Init(this);
				go.SetActive(true);
			}
			return promoIconCopy;
		}

		public void RemoveCopy()
		{
			// Does nothing while no copy is active.
			if (!isActive)
			{
				return;
			}
			DestroyCopy();
		}

		public void MarkAsUnused()
		{
			// The unload timer starts only when no copy is active and it is not already running.
			if (!isActive && !_markedAsUnused)
			{
				_markedAsUnused = true;
				StartCoroutine("WaitToUnloadSinceUnused");
			}
		}

		public void Unload()
		{
			_destroying = true;
			DestroyCopy();
			// The banner is destroyed only if it is ready, because the getter hides one that is
			// not.
			if (banner != null)
			{
				UnityEngine.Object.Destroy(banner.gameObject);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}

		protected override void ChangeHierarchy()
		{
			Transform child = base.transform.GetChild(0);
			if (!(child == null))
			{
				GameObject root = new GameObject(base.gameObject.name);
				// The new root takes over the original object name; the old first child becomes
				// TOUCH_CTRL under it.
				CrossUtils.SetParent(root.transform, base.transform, true);
				CrossUtils.SetParent(child, root.transform, false);
				child.name = "TOUCH_CTRL";
			}
		}

		protected override void ScalePrefabAtStart()
		{
			Transform ctrl = _prefabRealRootObj.transform.Find("TOUCH_CTRL/CTRL");
			if (ctrl == null)
			{
				return;
			}
			Transform leftTop = ctrl.transform.Find("Bounds/left_top");
			Transform rightBottom = ctrl.transform.Find("Bounds/right_bottom");
			if (!(leftTop == null) && !(rightBottom == null))
			{
				// The markers span the icon face. With leftTop (0,2), rightBottom (3,0) and a base
				// size of (1,1), the extent is (3,2) and planeScale is min(1/3, 1/2) = 0.333, so
				// the wider side fits.
				Vector3 extent = rightBottom.position - leftTop.position;
				extent.x = Mathf.Abs(extent.x);
				extent.y = Mathf.Abs(extent.y);
				// Markers closer than 0.01 on either axis are skipped, to avoid a near-infinite
				// scale.
				if (!(Mathf.Min(extent.x, extent.y) < 0.01f))
				{
					float planeScale = Mathf.Min(CrossConstants.icoBaseSize.x / extent.x, CrossConstants.icoBaseSize.y / extent.y);
					Vector3 scale = new Vector3(planeScale, planeScale, 1f);
					Bounds boundsOfFilteredObjectGroup = CrossUtils.GetBoundsOfFilteredObjectGroup(_prefabRealRootObj);
					if (boundsOfFilteredObjectGroup.size.z > 0.01f)
					{
						scale.z = CrossConstants.icoBaseSize.z / boundsOfFilteredObjectGroup.size.z;
					}
					// Depth is only ever shrunk to the base size, never enlarged.
					if (scale.z > 1f)
					{
						scale.z = 1f;
					}
					Vector3 markerCenter = 0.5f * (rightBottom.position + leftTop.position);
					// This shifts CTRL so the scaled marker center, at the group's z center, lands
					// on this object's origin.
					ctrl.localPosition = -1f * Vector3.Scale(base.transform.InverseTransformPoint(new Vector3(markerCenter.x, markerCenter.y, boundsOfFilteredObjectGroup.center.z)), scale);
					ctrl.localScale = scale;
					CPIconRemoteSettings.ParseAnalyticsKey();
					bool analyticsByVisualBounds = CPIconRemoteSettings.enableVisibilityAnalytics && CPIconRemoteSettings.visibilityBoundsType == CPIconRemoteSettings.BoundsType.Visual;
					bool animationByVisibility = CPAnimRemoteSettings.tieIconAnimToVisibility && AppSettings.instance.promo.iconAnimationControlType == IconAnimationControlType.Auto;
					Bounds bounds;
					if (analyticsByVisualBounds || animationByVisibility)
					{
						bounds = CrossUtils.GetBoundsOfFilteredObjectGroup(_prefabRealRootObj);
						if (analyticsByVisualBounds)
						{
							// Analytics bounds take proportion p and 1 - p; animation bounds take
							// their own proportion and 1.
							boundsForAnalytics = new PromoIconBounds(bounds, _prefabRealRootObj, CPIconRemoteSettings.visibilityProportion, 1f - CPIconRemoteSettings.visibilityProportion);
						}
						if (animationByVisibility)
						{
							boundsForAnimation = new PromoIconBounds(bounds, _prefabRealRootObj, CPAnimRemoteSettings.visibilityProportion, 1f);
						}
					}
					Transform serverMarker = _prefabRealRootObj.transform.Find("TOUCH_CTRL/(tech)serverMarker");
					if (!(serverMarker == null))
					{
						// The server marker is moved to the top-right corner of the marker
						// rectangle and shown.
						serverMarker.position = new Vector3(rightBottom.position.x, leftTop.position.y, serverMarker.position.z);
						serverMarker.gameObject.SetActive(true);
					}
				}
			}
		}

		protected override void AddTouchComponents()
		{
			Transform touchCtrl = _prefabRealRootObj.transform.Find("TOUCH_CTRL");
			if (touchCtrl == null)
			{
				return;
			}
			BoxCollider boxCollider = touchCtrl.gameObject.AddComponent<BoxCollider>();
			boxCollider.center = Vector3.zero;
			// The collider matches the base icon size in x and y, with depth 1, centered on
			// TOUCH_CTRL.
			boxCollider.size = new Vector3(CrossConstants.icoBaseSize.x, CrossConstants.icoBaseSize.y, 1f);
			if (CPIconRemoteSettings.enableVisibilityAnalytics && CPIconRemoteSettings.visibilityBoundsType == CPIconRemoteSettings.BoundsType.Touch)
			{
				boundsForAnalytics = new PromoIconBounds(new Bounds(touchCtrl.position, boxCollider.size), _prefabRealRootObj, CPIconRemoteSettings.visibilityProportion, 1f - CPIconRemoteSettings.visibilityProportion);
			}
			OpenUIViewPromo openUIViewPromo = touchCtrl.gameObject.GetComponent<OpenUIViewPromo>();
			if (openUIViewPromo == null)
			{
				openUIViewPromo = touchCtrl.gameObject.AddComponent<OpenUIViewPromo>();
				openUIViewPromo.widgetSettings = new ButtonWidget.ButtonWidgetSettings();
				openUIViewPromo.enabled = true;
			}
			// Parental gate is turned off even on an OpenUIViewPromo that already existed.
			openUIViewPromo.widgetSettings.parentalGate = false;
		}

		private IEnumerator WaitToUnloadSinceUnused()
		{
			// RequestCopy stops this coroutine by name, so a copy requested during the delay
			// cancels the unload.
			yield return new WaitForSeconds(GlobalSingletonBehaviour<CrossManager>.instance.unloadUnusedPromoDelay);
			Unload();
		}
	}
}
