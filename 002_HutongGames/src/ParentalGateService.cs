/*
 * Opens the parental gate view from a Resources prefab chosen by language and orientation, and
 * reports results back through callbacks. Every CreateUIView overload refuses while a gate is
 * already shown. Otherwise it loads the prefab with a fallback path, instantiates and places it,
 * subscribes the callbacks on its BaseParentalGateController, then broadcasts mg_pgShowUIView with
 * whether it worked. _uiView keeps the last instance so CloseUIView can reject it from outside.
 */
using System;
using UnityEngine;

public class ParentalGateService : IParentalGateService {

	#region Constants

	private const string UriParentalPrefab = "UI/ParentalGateUIView";

	#endregion

	#region Variables

	private GameObject _uiView;
	#endregion

	#region Properties

	/// <summary>
	/// This path has no language suffix and is used when the language-specific prefab does not
	/// load. Landscape screens use the base name; portrait or square screens add _P.
	/// </summary>
	private string safeUri {
		get {
			string baseUri = ParentalGateService.UriParentalPrefab;
			if (Screen.width > Screen.height) {
				return baseUri;
			} else {
				return baseUri + "_P";
			}
		}
	}

	private string uri {
		get {
			CyreDorUILang lang = GlobalSingletonBehaviour<AppState>.instance.currentLang;
			string baseUri = ParentalGateService.UriParentalPrefab;
			// Languages other than en and ru use the _uni prefab. For example, another language on
			// a 720x1280 screen loads UI/ParentalGateUIView_uni_P and falls back to
			// UI/ParentalGateUIView_P.
			if (lang != CyreDorUILang.en && lang != CyreDorUILang.ru) {
				baseUri += "_uni";
			}

			if (Screen.width > Screen.height) {
				return baseUri;
			} else {
				return baseUri + "_P";
			}
		}
	}

	#endregion

	#region IParentalGateService implementation

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess) {
		// Returning here skips the mg_pgShowUIView broadcast, so listeners only hear about
		// attempts that actually tried to load a view.
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		Camera camera = Camera.main;

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			// The view is placed one world unit along Vector3.forward from the main camera's
			// position.
			_uiView.transform.position = camera.transform.position + Vector3.forward;
			// Only x and y are multiplied by the factor from ScaleUnitToPoint, and z keeps the
			// prefab's value: a factor of 2 on a prefab scale of (1,1,1) gives (2,2,1).
			_uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(camera) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
			// GetComponent on the base type finds either controller subclass. The prefab must
			// carry one, otherwise this line throws.
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}

		bool result = _uiView != null;
		// The bool is broadcast on failure too, while the PlayMaker open event is sent only when a
		// view was created.
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			// The caller's position is used as given, and the prefab keeps its own scale.
			_uiView.transform.position = positionUIView;
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			_uiView.transform.position = positionUIView;
			// This scale replaces the prefab's scale rather than multiplying it.
			_uiView.transform.localScale = localScaleUIView;
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		Camera camera = Camera.main;

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		// The prefab is logged before the fallback check, so a null here shows that the
		// language-specific path did not load.
		Debug.Log(_uiView);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			_uiView.transform.position = camera.transform.position + Vector3.forward;
			_uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(camera) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			// The optional callbacks are attached only when given, while success is subscribed
			// whenever a view exists.
			if (parentalGateReject != null) {
				_uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Action<MonoBehaviour> parentalGateClose) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		Camera camera = Camera.main;

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		Debug.Log(_uiView);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			_uiView.transform.position = camera.transform.position + Vector3.forward;
			_uiView.transform.localScale = Vector3.Scale(MgCommonUtils.ScaleUnitToPoint(camera) * (Vector3.right + Vector3.up) + Vector3.forward, _uiView.transform.localScale);
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			if (parentalGateReject != null) {
				_uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
			if (parentalGateClose != null) {
				_uiView.GetComponent<BaseParentalGateController>().parentalGateCloseEvent += parentalGateClose;
			}
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			_uiView.transform.position = positionUIView;
			_uiView.transform.localScale = localScaleUIView;
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			if (parentalGateReject != null) {
				_uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null) {
		if (GlobalSingletonBehaviour<AppState>.instance.isShowParentalGate) {
			return false;
		}

		if (parentUIView == null) {
			// Without a parent, this falls back to the camera-relative placement of the
			// two-callback overload.
			return CreateUIView(parentalGateSuccess, parentalGateReject);
		}

		// prefab was split to ParentalGateController and ParentalGateControllerUni
		// use uri for multilang controller
		_uiView = Resources.Load<GameObject>(uri);
		if (_uiView == null) {
			_uiView = Resources.Load<GameObject>(safeUri);
		}

		if (_uiView != null) {
			_uiView = GameObject.Instantiate(_uiView);
			_uiView.transform.parent = parentUIView.transform;
			// transform.position is in world space, so the view sits at world (0,0,-1) whatever
			// the parent's position. The scale of one below is relative to the parent.
			_uiView.transform.position = Vector3.back;
			_uiView.transform.localScale = Vector3.one;
			_uiView.GetComponent<BaseParentalGateController>().parentalGateSuccessEvent += parentalGateSuccess;
			if (parentalGateReject != null) {
				_uiView.GetComponent<BaseParentalGateController>().parentalGateRejectEvent += parentalGateReject;
			}
		}

		bool result = _uiView != null;
		Messenger.Broadcast<bool>("mg_pgShowUIView", result);
		if (result) {
			PlayMakerFSM.BroadcastEvent("MG_PG_OPEN_UIVIEW");
		}
		return result;
	}

	public bool CloseUIView() {
		// A destroyed instance also compares equal to null in Unity, so this returns false once
		// the view is gone.
		if (_uiView == null) {
			return false;
		}

		BaseParentalGateController controller = _uiView.GetComponent<BaseParentalGateController>();
		if (controller == null) {
			return false;
		}

		// Closing from outside counts as a reject: reject listeners fire and the view is
		// destroyed. If the view is already being destroyed nothing happens, but true is still
		// returned.
		controller.RejectParentalGate();
		return true;
	}

	#endregion
}
