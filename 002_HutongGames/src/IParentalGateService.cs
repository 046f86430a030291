/*
 * Declares the parental gate view contract. Every CreateUIView overload takes a success callback
 * that receives a MonoBehaviour, optionally with reject or close callbacks, a position and a
 * scale, and returns a bool. CreateUIView2 takes an optional parent GameObject instead, with null
 * defaults. CloseUIView is the matching close call.
 */
using System;
using UnityEngine;

public interface IParentalGateService
{
	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess);

	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView);

	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Vector3 positionUIView, Vector3 localScaleUIView);

	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject);

	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Vector3 positionUIView, Vector3 localScaleUIView);

	bool CreateUIView2(Action<MonoBehaviour> parentalGateSuccess, GameObject parentUIView = null, Action<MonoBehaviour> parentalGateReject = null);

	bool CloseUIView();

	bool CreateUIView(Action<MonoBehaviour> parentalGateSuccess, Action<MonoBehaviour> parentalGateReject, Action<MonoBehaviour> parentalGateClose);
}
