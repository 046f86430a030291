/*
 * Drives one on-screen copy of a promo icon. It forwards placement calls to CrossUtils and, in
 * every LateUpdate, tests the icon's bounds against the camera view and the registered overlapping
 * objects. Two visibility states are kept apart. Analytics visibility is committed only after a
 * debounce coroutine waits visibilityMinTime, while animation visibility switches at once and
 * plays or stops the animation sequence. OnDestroy stores the analytics state and time in
 * CPMgLocalPrefs, keyed by app tag and language, and Start reads and deletes those keys to decide
 * whether a recent visible state carries over. Start and appTag read _original, so Init has to run
 * first.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

namespace RENNOVIA.Services.CrossPromotion
{
	public class PromoIconCopy : MonoBehaviour
	{
		/// <summary>
		/// Source prefab set by Init; it supplies the tag, language, banner and the bounds
		/// templates cloned in Start.
		/// </summary>
		private PromoIconOriginal _original;

		private PromoIconBounds _boundsForAnalytics;

		/// <summary>
		/// Committed analytics state: it changes only when a debounce wait finishes, and it is what
		/// OnDestroy saves.
		/// </summary>
		private bool _isVisibleForAnalytics;

		/// <summary>
		/// Latest requested analytics state, still waiting for the debounce; LateUpdate compares
		/// fresh tests against it, so a flicker restarts the wait.
		/// </summary>
		private bool _newAnalyticsVisibState;

		/// <summary>
		/// True while the debounce coroutine runs; it is read only to pick the debug draw colour.
		/// </summary>
		private bool _waitingForAnalyticsVisibStateUpdate;

		private string _destroyedTimePrefsKey;

		private string _destroyedVisibilityStatePrefsKey;

		/// <summary>
		/// Read from AppSettings when the component is created; Static turns off all visibility
		/// calculations.
		/// </summary>
		private IconMovementType _movementType = AppSettings.instance.promo.iconMovementType;

		private PromoIconBounds _boundsForAnimation;

		private bool _isVisibleForAnimation;

		private PromoAnimationBehaviour _animationController;

		private Camera __renderCamera;

		private PromoCameraBounds __cameraBounds;

		private List<PromoObjectBounds> _overlappingObjects = new List<PromoObjectBounds>();

		/// <summary>
		/// Stays -1 until OnDisable records a time with analytics on, so OnEnable restores state
		/// only after a real disable.
		/// </summary>
		private float _disabledTime = -1f;

		public string appTag
		{
			get
			{
				return _original.appTag;
			}
		}

		public PromoAnimationBehaviour animationController
		{
			get
			{
				if (_animationController == null)
				{
					_animationController = base.gameObject.GetComponentInChildren<PromoAnimationBehaviour>();
				}
				return _animationController;
			}
		}

		public PromoBannerOriginal banner
		{
			get
			{
				return _original.banner;
			}
		}

		private CyreDorUILang _language
		{
			get
			{
				return _original.language;
			}
		}

		private AppSettings.PromoSettings.PromoUsageAnalyticsLog _analyticsLog
		{
			get
			{
				return AppSettings.instance.promo.promoUsageLog.analytics;
			}
		}

		private AppSettings.PromoSettings.PromoUsageAnalyticsLog _animationLog
		{
			get
			{
				return AppSettings.instance.promo.promoUsageLog.animation;
			}
		}

		private bool _enableVisibilityAnalytics
		{
			get
			{
				return CPIconRemoteSettings.enableVisibilityAnalytics;
			}
		}

		private bool _enableAnimationByVisibility
		{
			get
			{
				return CPAnimRemoteSettings.tieIconAnimToVisibility && AppSettings.instance.promo.iconAnimationControlType == IconAnimationControlType.Auto;
			}
		}

		/// <summary>
		/// When this is true, margin and overlap registration calls are ignored and LateUpdate does
		/// nothing.
		/// </summary>
		private bool _disableVisibilityCalculations
		{
			get
			{
				return (!_enableVisibilityAnalytics && !_enableAnimationByVisibility) || _movementType == IconMovementType.Static;
			}
		}

		private Camera _renderCamera
		{
			get
			{
				if (__renderCamera == null)
				{
					__renderCamera = Camera.main;
				}
				return __renderCamera;
			}
		}

		/// <summary>
		/// Built lazily for the current render camera; SetCamera replaces it, and margins applied
		/// to the old instance are not reapplied here.
		/// </summary>
		private PromoCameraBounds _cameraBounds
		{
			get
			{
				if (__cameraBounds == null)
				{
					__cameraBounds = new PromoCameraBounds(_renderCamera);
				}
				return __cameraBounds;
			}
		}

		public void Init(PromoIconOriginal comp)
		{
			_original = comp;
			if (animationController != null)
			{
				animationController.RefreshSettings();
			}
		}

		public void DestroyThisCopy()
		{
			if (_original != null)
			{
				_original.RemoveCopy();
			}
		}

		public void SetScale(Vector3 targetScale, bool scaleIsLocal = true)
		{
			CrossUtils.SetScale(base.transform, targetScale, scaleIsLocal);
		}

		public void SetSize(Vector3 targetSize)
		{
			CrossUtils.SetSize(base.transform, CrossConstants.icoBaseSize, targetSize);
		}

		public void SetPosition(Vector3 targetPosition, bool positionIsLocal = false)
		{
			CrossUtils.SetPosition(base.transform, targetPosition, positionIsLocal);
		}

		public void SetParent(Transform parentTr, bool resetToParent = false)
		{
			CrossUtils.SetParent(base.transform, parentTr, resetToParent);
		}

		public void SetParent(Transform parentTr, Vector3 localPosition, Vector3 localScale)
		{
			CrossUtils.SetParent(base.transform, parentTr, localPosition, localScale);
		}

		public void SetMovementType(IconMovementType newType)
		{
			_movementType = newType;
		}

		public void SetCamera(Camera renderCamera)
		{
			// A null camera falls back to Camera.main.
			__renderCamera = ((!(renderCamera != null)) ? Camera.main : renderCamera);
			__cameraBounds = new PromoCameraBounds(_renderCamera);
			if (_boundsForAnalytics != null)
			{
				_boundsForAnalytics.SetCamera(_renderCamera);
			}
			if (_boundsForAnimation != null)
			{
				_boundsForAnimation.SetCamera(_renderCamera);
			}
		}

		public void SetCameraMargins(float leftMargin, float rightMargin, float bottomMargin, float topMargin, float zMinMargin = 0f, float zMaxMargin = 0f)
		{
			if (!_disableVisibilityCalculations)
			{
				_cameraBounds.SetMargins(leftMargin, rightMargin, bottomMargin, topMargin, zMinMargin, zMaxMargin);
			}
		}

		/// <summary>
		/// The overlap lists are only appended to and never cleared in this class; each entry is
		/// refreshed and tested every LateUpdate.
		/// </summary>
		public void AddStaticOverlappingArea(Bounds bounds, Camera targetCamera = null)
		{
			if (!_disableVisibilityCalculations)
			{
				PromoObjectBounds promoObjectBounds = new PromoObjectBounds(bounds);
				promoObjectBounds.SetCamera(targetCamera);
				_overlappingObjects.Add(promoObjectBounds);
			}
		}

		public void AddStaticOverlappingObject(GameObject gObj, bool includeChildren = false, Camera targetCamera = null)
		{
			if (!_disableVisibilityCalculations && !(gObj == null))
			{
				PromoObjectBounds promoObjectBounds = new PromoObjectBounds(gObj, true, includeChildren);
				promoObjectBounds.SetCamera(targetCamera);
				_overlappingObjects.Add(promoObjectBounds);
			}
		}

		/// <summary>
		/// This needs a non-null gObj, unlike AddStaticOverlappingArea, which takes bounds alone.
		/// </summary>
		public void AddDynamicOverlappingBounds(Bounds bounds, GameObject gObj, Camera targetCamera = null)
		{
			if (!_disableVisibilityCalculations && !(gObj == null))
			{
				PromoObjectBounds promoObjectBounds = new PromoObjectBounds(bounds, gObj);
				promoObjectBounds.SetCamera(targetCamera);
				_overlappingObjects.Add(promoObjectBounds);
			}
		}

		public void AddDynamicOverlappingObject(GameObject gObj, bool includeChildren = false, Camera targetCamera = null)
		{
			if (!_disableVisibilityCalculations && !(gObj == null))
			{
				PromoObjectBounds promoObjectBounds = new PromoObjectBounds(gObj, false, includeChildren);
				promoObjectBounds.SetCamera(targetCamera);
				_overlappingObjects.Add(promoObjectBounds);
			}
		}

		public void SendVisibilityAnalytics()
		{
			if (_enableVisibilityAnalytics)
			{
				SendAnalytics("visible");
			}
		}

		/// <summary>
		/// Every icon event carries the action and the app tag; when the analytics log is enabled
		/// it is also logged in its colour.
		/// </summary>
		public void SendAnalytics(string action)
		{
			string iconEvent = CPAnalytics.iconEvent;
			Dictionary<string, object> args = new Dictionary<string, object>
			{
				{
					"action",
					action
				},
				{
					"tag",
					appTag
				}
			};
			if (_analyticsLog.enabled)
			{
				CPAnalytics.SendEventAndLog(iconEvent, args, _analyticsLog.messageColor);
			}
			else
			{
				CPAnalytics.SendEvent(iconEvent, args);
			}
		}

		/// <summary>
		/// Restarting the coroutine by name discards any pending wait, so only the latest request
		/// can be committed.
		/// </summary>
		private void ChangeAnalyticsVisibStateAsync(bool isVisible)
		{
			_newAnalyticsVisibState = isVisible;
			StopCoroutine("WaitToChangeAnalyticsVisibState");
			StartCoroutine("WaitToChangeAnalyticsVisibState");
		}

		/// <summary>
		/// The state is committed only if it still differs after the wait, and only a
		/// hidden-to-visible change sends "visible". With a 2 s minimum, a visible/hidden/visible
		/// flicker within 2 s leaves the state unchanged.
		/// </summary>
		private IEnumerator WaitToChangeAnalyticsVisibState()
		{
			_waitingForAnalyticsVisibStateUpdate = true;
			yield return new WaitForSeconds(CPIconRemoteSettings.visibilityMinTime);
			_waitingForAnalyticsVisibStateUpdate = false;
			if (_isVisibleForAnalytics != _newAnalyticsVisibState)
			{
				_isVisibleForAnalytics = _newAnalyticsVisibState;
				if (_isVisibleForAnalytics)
				{
					SendVisibilityAnalytics();
				}
			}
		}

		/// <summary>
		/// With a 2 s minimum, a saved visible state and a 1 s gap resume as visible with no new
		/// event. A 5 s gap starts hidden and sends "visible" after 2 s, unless LateUpdate finds
		/// the icon hidden and cancels the request.
		/// </summary>
		private void SetAnalyticsVisibOnStartOrEnable(bool savedStateIsVisible, float timeDifference)
		{
			if (savedStateIsVisible && timeDifference < CPIconRemoteSettings.visibilityMinTime)
			{
				_isVisibleForAnalytics = true;
				return;
			}
			_isVisibleForAnalytics = false;
			ChangeAnalyticsVisibStateAsync(true);
		}

		/// <summary>
		/// The thresholds come from the state opposite to the current one, giving hysteresis. The
		/// icon is visible only if it is inside the camera with enough visible area and no
		/// overlapping object covers too much; a failed camera test returns false.
		/// </summary>
		private bool TestBoundsVisibility(PromoIconBounds bounds, bool currentState)
		{
			bounds.Refresh();
			float toArea = -1f;
			bool result = false;
			if (_cameraBounds.Contains(bounds, ref toArea))
			{
				// toArea is filled by Contains and must not fall below minVisibleArea minus 1.
				result = !(toArea < bounds.GetAreaForNewState(!currentState).minVisibleArea - 1f);
				if (result)
				{
					// Objects that do not overlap leave the result unchanged; the first one that
					// covers too much ends the loop.
					foreach (PromoObjectBounds current in _overlappingObjects)
					{
						current.Refresh();
						toArea = -1f;
						if (current.Overlaps(bounds, ref toArea))
						{
							result = toArea < bounds.GetAreaForNewState(!currentState).maxOverlappedArea - 1f;
							if (!result)
							{
								break;
							}
						}
					}
				}
			}
			return result;
		}

		private void DrawOtherObjectsBounds(Color cameraColor, Color overlappingObjectsColor)
		{
			_cameraBounds.DrawBoundingBox(cameraColor);
			foreach (PromoObjectBounds overlappingObject in _overlappingObjects)
			{
				overlappingObject.DrawBoundingBox(overlappingObjectsColor);
			}
		}

		private void SetAnimationState(bool newState)
		{
			_isVisibleForAnimation = newState;
			if (!(animationController == null))
			{
				if (_isVisibleForAnimation)
				{
					animationController.PlayAnimationSequence();
				}
				else
				{
					animationController.StopAnimationSequence();
				}
			}
		}

		private void OnEnable()
		{
			if (_enableVisibilityAnalytics && _disabledTime > 0f)
			{
				// The gap is measured in real seconds since the last disable.
				SetAnalyticsVisibOnStartOrEnable(_isVisibleForAnalytics, Time.realtimeSinceStartup - _disabledTime);
			}
			// Animation restarts on enable only for static icons; for moving ones the LateUpdate
			// visibility test decides.
			if (_enableAnimationByVisibility && !_isVisibleForAnimation && _movementType == IconMovementType.Static)
			{
				SetAnimationState(true);
			}
		}

		private void Start()
		{
			if (CPIconRemoteSettings.enableShowAnalytics)
			{
				// "show" is sent once per started copy, independent of visibility.
				SendAnalytics("show");
			}
			if (_enableVisibilityAnalytics)
			{
				_boundsForAnalytics = new PromoIconBounds(_original.boundsForAnalytics, base.gameObject);
				_boundsForAnalytics.SetCamera(_renderCamera);
				// Keys without the language suffix are deleted; the file is saved, and the state
				// key removed, only when the time key existed.
				string key = CPMgLocalPrefs.CreateKey("icon.destroyTime." + appTag);
				if (CPMgLocalPrefs.HasKey(key))
				{
					CPMgLocalPrefs.DeleteKey(key);
					key = CPMgLocalPrefs.CreateKey("icon.destroyState." + appTag);
					if (CPMgLocalPrefs.HasKey(key))
					{
						CPMgLocalPrefs.DeleteKey(key);
					}
					CPMgLocalPrefs.TriggerSaveToFile();
				}
				// Saved state is kept per tag and language, so icons in different languages do not
				// share it.
				_destroyedTimePrefsKey = CPMgLocalPrefs.CreateKey("icon.destroyTime." + appTag + "_" + _language);
				_destroyedVisibilityStatePrefsKey = CPMgLocalPrefs.CreateKey("icon.destroyState." + appTag + "_" + _language);
				if (CPMgLocalPrefs.HasKey(_destroyedTimePrefsKey))
				{
					// The fallback lies visibilityMinTime + 10 seconds in the past, so if it is
					// used the gap exceeds the minimum and the icon starts hidden.
					DateTimeOffset fallbackTime = DateTimeOffset.Now.AddSeconds(-1.0 * ((double)CPIconRemoteSettings.visibilityMinTime + 10.0));
					DateTimeOffset destroyedTime = CPMgLocalPrefs.GetTimeOffset(_destroyedTimePrefsKey, fallbackTime);
					// DateTimeOffset subtraction compares absolute instants, so mixing Now and
					// UtcNow gives the real elapsed time.
					double totalSeconds = DateTimeOffset.UtcNow.Subtract(destroyedTime).TotalSeconds;
					bool savedStateIsVisible = CPMgLocalPrefs.GetBool(_destroyedVisibilityStatePrefsKey);
					SetAnalyticsVisibOnStartOrEnable(savedStateIsVisible, (float)totalSeconds);
					// The keys are consumed, so a saved state applies to only one later start.
					CPMgLocalPrefs.DeleteKey(_destroyedTimePrefsKey);
					CPMgLocalPrefs.DeleteKey(_destroyedVisibilityStatePrefsKey);
					CPMgLocalPrefs.TriggerSaveToFile();
				}
				else
				{
					_isVisibleForAnalytics = false;
					ChangeAnalyticsVisibStateAsync(true);
				}
			}
			if (_enableAnimationByVisibility)
			{
				_boundsForAnimation = new PromoIconBounds(_original.boundsForAnimation, base.gameObject);
				_boundsForAnimation.SetCamera(_renderCamera);
			}
			else
			{
				// Without visibility control, the animation starts here and is never stopped by
				// LateUpdate.
				SetAnimationState(true);
			}
		}

		private void LateUpdate()
		{
			if (!_disableVisibilityCalculations)
			{
				// The camera bounds are refreshed once per frame, before both tests use them.
				_cameraBounds.Refresh();
				if (_enableVisibilityAnalytics)
				{
					bool visible = TestBoundsVisibility(_boundsForAnalytics, _newAnalyticsVisibState);
					if (_newAnalyticsVisibState != visible)
					{
						ChangeAnalyticsVisibStateAsync(visible);
					}
					if (_analyticsLog.drawIconBoundingBox || CPIconRemoteSettings.enableTestDrawBounds)
					{
						if (_waitingForAnalyticsVisibStateUpdate)
						{
							_boundsForAnalytics.DrawBoundingBox(_analyticsLog.iconIsChangingStateColor);
						}
						else
						{
							_boundsForAnalytics.DrawBoundingBox((!_isVisibleForAnalytics) ? _analyticsLog.iconIsHiddenColor : _analyticsLog.iconIsVisibleColor);
						}
						DrawOtherObjectsBounds(_analyticsLog.cameraColor, _analyticsLog.iconOverlappingObjectsColor);
					}
				}
				if (_enableAnimationByVisibility)
				{
					bool visible = TestBoundsVisibility(_boundsForAnimation, _isVisibleForAnimation);
					if (_isVisibleForAnimation != visible)
					{
						SetAnimationState(visible);
					}
					if (_animationLog.drawIconBoundingBox)
					{
						_boundsForAnimation.DrawBoundingBox((!_isVisibleForAnimation) ? _animationLog.iconIsHiddenColor : _animationLog.iconIsVisibleColor);
						// Other objects are drawn with the animation colours only when the
						// analytics pass has not already drawn them.
						if (!_enableVisibilityAnalytics || (!_analyticsLog.drawIconBoundingBox && !CPIconRemoteSettings.enableTestDrawBounds))
						{
							DrawOtherObjectsBounds(_animationLog.cameraColor, _animationLog.iconOverlappingObjectsColor);
						}
					}
				}
			}
		}

		private void OnDisable()
		{
			if (_enableVisibilityAnalytics)
			{
				// This feeds the gap calculation in OnEnable.
				_disabledTime = Time.realtimeSinceStartup;
			}
			if (_enableAnimationByVisibility && _isVisibleForAnimation)
			{
				SetAnimationState(false);
			}
		}

		private void OnDestroy()
		{
			if (_enableVisibilityAnalytics)
			{
				// Time and committed visibility are saved so the next copy with the same tag and
				// language can resume.
				CPMgLocalPrefs.SetCurrentTimeOffset(_destroyedTimePrefsKey);
				CPMgLocalPrefs.SetBool(_destroyedVisibilityStatePrefsKey, _isVisibleForAnalytics);
				CPMgLocalPrefs.TriggerSaveToFile();
			}
		}
	}
}
