/*
 * Static extension helpers for GameObject hierarchies. They set world scale, check and rewind
 * Animation playback, set material alpha, send PlayMaker events, find a child by name, and load an
 * AudioClip from a bundle held in a PlayMaker global variable. The recursive helpers differ in
 * depth: some visit every descendant, others stop at direct children.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public static class RZExtensions
{
	public static bool Contains<T>(this T[] array, T element)
	{
		for (int i = 0; i < array.Length; i++)
		{
			// Equals is called on each array element, so a null element throws.
			if (array[i].Equals(element))
			{
				return true;
			}
		}
		return false;
	}

	public static void SetGlobalScale(this GameObject go, float x, float y, float z)
	{
		if (go != null)
		{
			if (go.transform.parent != null)
			{
				// Divides the wanted world scale by the parent's world scale: wanting 2 under a
				// parent at 4 gives a local scale of 0.5. A parent axis of 0 gives infinity or
				// NaN.
				Vector3 lossyScale = go.transform.parent.lossyScale;
				go.transform.localScale = new Vector3(x / lossyScale.x, y / lossyScale.y, z / lossyScale.z);
				return;
			}
			go.transform.localScale = new Vector3(x, y, z);
		}
	}

	/// <summary>
	/// Same as the float overload, but with no null check, so go must not be null.
	/// </summary>
	public static void SetGlobalScale(this GameObject go, Vector3 scale)
	{
		if (go.transform.parent != null)
		{
			Vector3 lossyScale = go.transform.parent.lossyScale;
			go.transform.localScale = new Vector3(scale.x / lossyScale.x, scale.y / lossyScale.y, scale.z / lossyScale.z);
			return;
		}
		go.transform.localScale = new Vector3(scale.x, scale.y, scale.z);
	}

	/// <summary>
	/// Checks go first, then returns on the first playing object found depth-first; an empty name
	/// means any clip counts.
	/// </summary>
	public static bool IsAnimationPlaying(this GameObject go, string name = "", bool isRecursive = false)
	{
		bool isPlaying = RZExtensions.IsAnimationPlay(go, name);
		if (isPlaying)
		{
			return isPlaying;
		}
		if (isRecursive)
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				isPlaying = go.transform.GetChild(i).gameObject.IsAnimationPlaying(name, true);
				if (isPlaying)
				{
					return isPlaying;
				}
			}
		}
		return false;
	}

	private static bool IsAnimationPlay(GameObject go, string name = "")
	{
		Animation component;
		if ((component = go.GetComponent<Animation>()) != null)
		{
			if (!string.IsNullOrEmpty(name))
			{
				return component.IsPlaying(name);
			}
			return component.isPlaying;
		}
		return false;
	}

	public static void SetAlpha(this GameObject go, float alpha)
	{
		if (go)
		{
			MeshRenderer component = go.GetComponent<MeshRenderer>();
			if (component != null)
			{
				if (!component.material.HasProperty("_Color"))
				{
					component.material.shader = Shader.Find("Unlit/AlphaSelfIllumWithFade");
				}
				Color color = component.material.color;
				color.a = alpha;
				component.material.color = color;
			}
		}
	}

	public static void RecursiveSetAlpha(this GameObject go, float alpha)
	{
		if (go)
		{
			go.SetAlpha(alpha);
			for (int i = 0; i < go.transform.childCount; i++)
			{
				go.transform.GetChild(i).gameObject.SetAlpha(alpha);
				go.transform.GetChild(i).gameObject.RecursiveSetAlpha(alpha);
			}
		}
	}

	public static void ResetAnimation(this GameObject go)
	{
		if (go != null)
		{
			Animation component;
			if ((component = go.GetComponent<Animation>()) != null)
			{
				foreach (AnimationState animationState in component)
				{
					string name = animationState.name;
					if (component.IsPlaying(name))
					{
						// Rewinds to frame 0, samples the pose with the state enabled, then
						// disables the state so the clip stops at that pose.
						component[name].time = 0f;
						component[name].enabled = true;
						component.Sample();
						component[name].enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Covers the object and its direct children only; grandchildren are not reset.
	/// </summary>
	public static void RecursiveResetAnimation(this GameObject go)
	{
		if (go)
		{
			go.ResetAnimation();
			for (int i = 0; i < go.transform.childCount; i++)
			{
				go.transform.GetChild(i).gameObject.ResetAnimation();
			}
		}
	}

	public static void SendEventToGameObject(this GameObject go, string eventName)
	{
		if (go && !string.IsNullOrEmpty(eventName))
		{
			PlayMakerFSM component;
			// Only the first PlayMakerFSM on the object receives the event.
			if ((component = go.GetComponent<PlayMakerFSM>()) != null)
			{
				component.SendEvent(eventName);
			}
		}
	}

	/// <summary>
	/// Like the reset helper, this reaches only the object and its direct children.
	/// </summary>
	public static void RecursiveSendEventToGameObject(this GameObject go, string eventName)
	{
		if (go && !string.IsNullOrEmpty(eventName))
		{
			go.SendEventToGameObject(eventName);
			for (int i = 0; i < go.transform.childCount; i++)
			{
				go.transform.GetChild(i).gameObject.SendEventToGameObject(eventName);
			}
		}
	}

	public static GameObject GetChildByName(this GameObject go, string name)
	{
		if (go == null)
		{
			return null;
		}
		// Searches depth-first and returns the first match found. An empty name matches nothing,
		// so the whole tree is scanned and null is returned.
		foreach (Transform child in go.transform)
		{
			if (!string.IsNullOrEmpty(name) && child.name == name)
			{
				return child.gameObject;
			}
			GameObject childByName = child.gameObject.GetChildByName(name);
			if (childByName != null)
			{
				return childByName;
			}
		}
		return null;
	}

	public static AudioClip GetSoundFromAssetBundle(string fileName)
	{
		AudioClip audioClip = null;
		// The bundle comes from the PlayMaker global 'Total/AssetBandleSound'; if its value is not
		// an AssetBundle, null is returned.
		AssetBundle assetBundle = FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value as AssetBundle;
		if (assetBundle == null)
		{
			return null;
		}
		string[] allAssetNames = assetBundle.GetAllAssetNames();
		if (allAssetNames == null || allAssetNames.Length == 0)
		{
			Debug.LogError("Bandle is empty");
			return null;
		}
		foreach (string assetName in allAssetNames)
		{
			// Asset names in a bundle are lower-case paths; the leading "/" and trailing "." make
			// the match the whole file name, so "cat" matches neither "cat2.wav" nor "bigcat.wav".
			if (("/" + assetName).Contains("/" + fileName.ToLower() + "."))
			{
				// If a matching asset does not load as an AudioClip, the search goes on to later
				// names.
				audioClip = assetBundle.LoadAsset<AudioClip>(assetName);
				if (audioClip)
				{
					return audioClip;
				}
			}
		}
		return null;
	}
}
