// The maker's coroutine helper: coroutines that call back after some seconds or frames, and a hidden runner object for
// code that has no MonoBehaviour of its own to start them on.
using System;
using System.Collections;
using UnityEngine;

public static class MgCoroutineHelper
{
	private sealed class CoroutineRunner : MonoBehaviour { }

	private static CoroutineRunner _runner;

	/// <summary>
	/// Waits the given scaled seconds, then calls back.
	/// </summary>
	public static IEnumerator WaitThenCallback(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}

	/// <summary>
	/// Waits the given number of frames, then calls back.
	/// </summary>
	public static IEnumerator WaitThenCallback(int frames, Action callback)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// Runs the coroutine on a persistent runner object, created on first use.
	/// </summary>
	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		if (_runner == null)
		{
			GameObject go = new GameObject("_MgCoroutineHelper");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<CoroutineRunner>();
		}
		return _runner.StartCoroutine(routine);
	}
}
