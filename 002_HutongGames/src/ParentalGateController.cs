/*
 * Parental gate that is passed by a two-finger swipe down, where success needs the swipe to travel
 * farther than _magnitudeMoving pixels. Any single-finger tap, on the close button or elsewhere,
 * rejects the gate. Both recognizers are registered with TouchKit one frame after Awake. OnDestroy
 * removes them, restores the saved multi-touch setting and turns TouchKit recognizers back on.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class ParentalGateController : BaseParentalGateController {
	#region Variables

	public Camera workCamera;
	public BoxCollider closeBtnBound;

	private bool _isMoving;
	private float _startPosY;
	private int _magnitudeMoving;

	private TKPanRecognizer _recognizer;
	private TKTapRecognizer _recognizerTap;
	private bool __multiTouchState;

	#endregion

	#region MonoBehaviour

	private void Awake() {
		// The threshold scales with screen height and is clamped to 16..32 pixels: a height of 600
		// gives 20, 1080 gives 36 and becomes 32, and 320 gives 10 and becomes 16.
		_magnitudeMoving = Screen.height / 30;
		if (_magnitudeMoving < 16) {
			_magnitudeMoving = 16;
		}
		else if (_magnitudeMoving > 32) {
			_magnitudeMoving = 32;
		}

		GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.ParentalGateView;

		if (workCamera == null) {
			workCamera = Camera.main;
		}
		if (closeBtnBound == null) {
			closeBtnBound = GetComponent<BoxCollider>();
		}

		StartCoroutine(AsyncInit());

	}

	private IEnumerator AsyncInit() {
		yield return null;  // wait for Kit initialization

		// Setup slide gesture recognizer

		__multiTouchState = Input.multiTouchEnabled;
		// The previous value is saved above and put back in OnDestroy, because two-finger pans
		// need multi-touch turned on.
		Input.multiTouchEnabled = true;

		_recognizer = new TKPanRecognizer(0.5f);
		_recognizer.minimumNumberOfTouches = 2;

		_recognizer.gestureRecognizedEvent += (r) => {
			if (_isMoving) {
				return;
			}

			_isMoving = true;
			_startPosY = Input.mousePosition.y;
		};

		_recognizer.gestureCompleteEvent += (r) => {
			if (_isDestroying) {
				return;
			}

			if (_isMoving) {
				_isMoving = false;
				// Screen y grows upward, so a positive difference means the pointer moved down
				// from where the pan was first recognized.
				if (_startPosY - Input.mousePosition.y > _magnitudeMoving) {
					DoAction(true);
					return;
				}
			}

			_startPosY = 0.0f;
		};

		// TKTapRecognizer

		_recognizerTap = new TKTapRecognizer(0.7f, 6.0f);
		_recognizerTap.boundaryFrame = new TKRect(0, 0, Screen.width, Screen.height);
		_recognizerTap.gestureRecognizedEvent += (r) => {
			if (_isDestroying) {
				return;
			}

			Vector2 touchPoint = r.touchLocation();

			if (closeBtnBound.bounds.IntersectRay(workCamera.ScreenPointToRay(new Vector3(touchPoint.x, touchPoint.y)))) {
				if (r.state == TKGestureRecognizerState.Recognized) {
					DoAction(false);
				}
				return;
			}

			// Taps outside the close button count only with exactly one finger down; otherwise the
			// tap is marked failed instead of rejecting.
			if (Input.touchCount != 1) {
				r.state = TKGestureRecognizerState.FailedOrEnded;
				return;
			}

			if (r.state == TKGestureRecognizerState.Recognized) {
				DoAction(false);
			}
		};

		TouchKit.enabledGestureRecognizers(false);
		TouchKit.addGestureRecognizer(_recognizer);
		TouchKit.addGestureRecognizer(_recognizerTap);

		_recognizer.enabled = true;
		_recognizerTap.enabled = true;
	}


	private void OnDestroy() {
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;

		if (_recognizerTap != null) {
			TouchKit.removeGestureRecognizer(_recognizerTap);
			_recognizerTap = null;
		}
		if (_recognizer != null) {
			TouchKit.removeGestureRecognizer(_recognizer);
			_recognizer = null;
		}

		Input.multiTouchEnabled = __multiTouchState;
		TouchKit.enabledGestureRecognizers(true);
	}
	#endregion
}
