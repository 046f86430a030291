/*
 * Runs the end of a parental gate view. Each of the three result actions clears the
 * ParentalGateView flag from the app's UI mode, reports one outcome (success, reject or close)
 * through the C# event, the Messenger and PlayMaker, then destroys the view's GameObject.
 * _isDestroying makes the first result final, so later calls do nothing.
 */
using System;
using UnityEngine;

public class BaseParentalGateController : MonoBehaviour {

	#region Events

	public event Action<MonoBehaviour> parentalGateSuccessEvent;
	public event Action<MonoBehaviour> parentalGateRejectEvent;
	public event Action<MonoBehaviour> parentalGateCloseEvent;

	#endregion

	protected CloseUIView _closeUIView;
	protected bool _isDestroying;

	#region Properties

	public bool IsDestroying { get { return _isDestroying; } }

	#endregion

	#region Actions

	/// <summary>
	/// Reject plays the click here, while success stays silent. ParentalGateController calls this
	/// from its gesture handlers.
	/// </summary>
	public void DoAction(bool passParentalGate) {
		if (_isDestroying) {
			return;
		}
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;
		if (passParentalGate) {
			OnParentalGateSuccess(this);
		}
		else {
			MgAudioHelper.Click();
			OnParentalGateReject(this);
		}
		// Object.Destroy only takes effect at the end of the frame, so this flag is what stops
		// Escape or another gesture from raising a second result in the same frame.
		_isDestroying = true;
		UnityEngine.Object.Destroy(gameObject);
	}

	public void RejectParentalGate() {
		if (_isDestroying) {
			return;
		}
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;
		OnParentalGateReject(this);
		_isDestroying = true;

		MgAudioHelper.Click();
		UnityEngine.Object.Destroy(gameObject);
	}

	public void CloseParentalGate() {
		if (_isDestroying) {
			return;
		}
		GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.ParentalGateView;
		OnParentalGateClose(this);
		_isDestroying = true;

		MgAudioHelper.Click();
		UnityEngine.Object.Destroy(gameObject);
	}

	#endregion

	#region Parental Gate Events

	protected void OnParentalGateSuccess(MonoBehaviour sender) {
		if (parentalGateSuccessEvent != null) {
			parentalGateSuccessEvent(sender);
		}
		// The Messenger broadcast is sent only when an entry for the name exists in its event
		// table.
		if (Messenger.eventTable.ContainsKey("mg_pgSuccess")) {
			Messenger.Broadcast("mg_pgSuccess");
		}
		PlayMakerFSM.BroadcastEvent("MG_PG_SUCCESS");
	}

	protected void OnParentalGateClose(MonoBehaviour sender) {
		if (parentalGateCloseEvent != null) {
			parentalGateCloseEvent(this);
		}
		if (Messenger.eventTable.ContainsKey("mg_pgClose")) {
			Messenger.Broadcast("mg_pgClose");
		}
		PlayMakerFSM.BroadcastEvent("MG_PG_CLOSE");
	}

	protected void OnParentalGateReject(MonoBehaviour sender) {
		if (parentalGateRejectEvent != null) {
			parentalGateRejectEvent(this);
		}
		if (Messenger.eventTable.ContainsKey("mg_pgReject")) {
			Messenger.Broadcast("mg_pgReject");
		}
		PlayMakerFSM.BroadcastEvent("MG_PG_REJECT");
	}

	#endregion

	private void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			// Resetting input stops other scripts from reacting to this same Escape press in this
			// frame.
			Input.ResetInputAxes();
			CloseParentalGate();
		}
	}
}
