/*
 * Static helpers for screen-aspect classification, orthographic UI sizing and positioning,
 * PlayerPrefs-counted URL opening, store link building and version-to-integer codes. The two base
 * values are derived lazily from the screen orientation and cached until ResetAspect, and the
 * sizing and positioning methods measure against baseOrtographicSizeToUI. Camera parameters fall
 * back to Camera.main when null, except in GetAspectRatio.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Mage;

public static class MgCommonUtils 
{
	public const int CountTypeAspect = 4;

	/// <summary>
	/// A negative sentinel means not yet computed; the getters treat any value at or below zero as
	/// unset, so ResetAspect makes them re-read Screen.
	/// </summary>
	private static float _baseAspect = -1;
	private static float _baseOrtographicSizeToUI = -1;

	public static void ResetAspect()
	{
		_baseAspect = -1;
		_baseOrtographicSizeToUI = -1;
	}

	public static float baseAspect
	{
		get
		{
			if (_baseAspect <= 0)
			{
				// Chosen from the screen, not from a camera: 960/720 ≈ 1.333 when the screen is
				// wider than tall, and its inverse 0.75 otherwise, square screens included.
				if ((float)Screen.width / (float)Screen.height > 1)
					_baseAspect = 960f / 720f;
				else
					_baseAspect = 720f / 960f;
			}

			return _baseAspect;
		}
	}

	public static float baseOrtographicSizeToUI
	{
		get
		{
			if (_baseOrtographicSizeToUI <= 0)
			{
				if ((float)Screen.width / (float)Screen.height > 1)
					_baseOrtographicSizeToUI = 768;
				else
					_baseOrtographicSizeToUI = 1024;
			}
			
			return _baseOrtographicSizeToUI;
		}
	}
	
	public static CyreDorAspectRatio GetAspectRatio(Camera camera = null)
	{
		// A null camera falls back to the raw Screen ratio rather than to Camera.main.
		float aspect = camera != null ? camera.aspect : ((float)Screen.width / (float)Screen.height);
		
		// The thresholds descend, so the first match wins: 1920x1080 gives 1.778 and Aspect16by9,
		// 1024x768 gives 1.333 and Aspect4by3, and anything below 1.2 falls through to
		// AspectOthers.
		if (aspect > 1)
		{
			     if (aspect >= 1.7f)  return CyreDorAspectRatio.Aspect16by9;
			else if (aspect >= 1.59f) return CyreDorAspectRatio.Aspect16by10;
			else if (aspect >= 1.49f) return CyreDorAspectRatio.Aspect3by2;
			else if (aspect >= 1.28f) return CyreDorAspectRatio.Aspect4by3;
			else if (aspect >= 1.2f)  return CyreDorAspectRatio.Aspect5by4;
		}
		else
		{
			     // An aspect of exactly 1 lands in this branch as Aspect5by4; anything below 0.545
			     // falls through to AspectOthers.
			     if (aspect >= 0.79f)  return CyreDorAspectRatio.Aspect5by4;
		    else if (aspect >= 0.74f)  return CyreDorAspectRatio.Aspect4by3;
		    else if (aspect >= 0.65f)  return CyreDorAspectRatio.Aspect3by2;
		    else if (aspect >= 0.61f)  return CyreDorAspectRatio.Aspect16by10;
		    else if (aspect >= 0.545f) return CyreDorAspectRatio.Aspect16by9;
		}

		return CyreDorAspectRatio.AspectOthers;
	}

	public static int GetAspectRatioToIndex(Camera camera = null)
	{
		int index = (int)GetAspectRatio(camera);
		
		// Any ratio whose enum integer is outside 0..CountTypeAspect-1 maps to index 0, with a log
		// only in debug builds.
		if (index < 0 || index >= CountTypeAspect)
		{
			if (Debug.isDebugBuild)
				Debug.LogError("Not supported MgCommonUtils.GetAspectRatioIndex:index: " + index);
			index = 0;
		}
		
		return index;
	}

	public static bool IsSupportLocalization(CyreDorUILang lang)
	{
		// The key is checked first, so a language with no entry returns false rather than
		// throwing.
		return AppSettings.instance.ui.supportedLang.ContainsKey(lang) && AppSettings.instance.ui.supportedLang[lang];
	}

	public static float CalcCamSizeToUIView(Camera camera = null)
	{
		if (camera == null)
			camera = Camera.main;
		
		float fromCamSize = baseOrtographicSizeToUI;

		CyreDorAspectRatio aspectRatio = GetAspectRatio(camera);

		// Aspect4by3 has no case and keeps the base size unchanged.
		switch (aspectRatio)
		{
			case CyreDorAspectRatio.Aspect5by4:
				// Scales the base by a reference ratio over the actual one: landscape 1.25 with
				// base 768 gives 1.33333/1.25*768 ≈ 819.2, and portrait 0.8 with base 1024 gives
				// 0.75/0.8*1024 = 960.
				float ar = (camera.aspect < 1) ? 0.75f : 1.33333f;
				fromCamSize = ar / camera.aspect * fromCamSize;
				break;
		
			case CyreDorAspectRatio.Aspect3by2:
			case CyreDorAspectRatio.Aspect16by10:
			case CyreDorAspectRatio.Aspect16by9:			
				// Fixed sizes that ignore the base: 1152 for portrait, 682 for landscape.
				fromCamSize = (camera.aspect < 1) ? 1152f : 682f;
				break;
			
			case CyreDorAspectRatio.AspectOthers:
				// Portrait 0.5 with base 1024 gives 0.5625/0.5*1024 = 1152; landscape 1.1 with
				// base 768 gives 1.33333/1.1*768 ≈ 930.9.
				if (camera.aspect < 0.55f)
				{
					fromCamSize = (9f/16f) / camera.aspect * fromCamSize;
				}
				else if (camera.aspect < 1.25f)
				{
					fromCamSize = 1.33333f / camera.aspect * fromCamSize;
				}
				break;
		}

		return fromCamSize;
	}
	
    public static void SetObjectPlane(GameObject plane, bool beforeCamera = true, Camera camera = null, float planeZ = 0.5f)
    {
		if (camera == null)
			camera = Camera.main;
		
        Vector3 position = plane.transform.position;

		if (beforeCamera)
		{
			position.z = camera.transform.position.z + planeZ;
		}
		else
		{
			// The plane's current z is pushed back by twice the far clip distance, measured from
			// its own position and not from the camera's.
			float maxCameraZ = camera.farClipPlane;

			position.z += 2 * maxCameraZ;
		}

        plane.transform.position = position;
    }

	public static float ScaleUnitToPoint(Camera camera = null)
	{
		if (camera == null)
			camera = Camera.main;
		
		return camera.orthographicSize / baseOrtographicSizeToUI;
	}

	public static float ScaleUnitToPoint34(Camera camera = null)
	{
		if (camera == null)
			camera = Camera.main;
		
		float scaleUnitToPoint = camera.orthographicSize / baseOrtographicSizeToUI;
		
		// In landscape, an aspect enum value above zero adds a factor of 9/8.
		if (camera.aspect > 1)
			if ( GetAspectRatio(camera) > 0)
				scaleUnitToPoint *= 9f/8f;
		
		return scaleUnitToPoint;
	}

	public static Vector3 CalcPositionToUIView(Camera camera = null, float planeZ = 10f)
	{
		if (camera == null)
			camera = Camera.main;
		
		Vector3 basePosition = camera.transform.position;

		// Moves y down by how much smaller the camera is than the base: base 768 and size 682
		// lower y by 86.
		basePosition.y -= baseOrtographicSizeToUI - camera.orthographicSize;

		basePosition.z += planeZ;

		return basePosition;
	}

	public static Vector3 CalcPositionToUIView(Vector3 basePosition, Camera camera = null, float planeZ = 10f)
	{		
		if (camera == null)
			camera = Camera.main;
		
		float fromCamSize = baseOrtographicSizeToUI - camera.orthographicSize;

		return new Vector3(basePosition.x, basePosition.y - fromCamSize, basePosition.z + planeZ);
	}
	
	public static GameObject LoadCustomizePrefab(string customizePath)
	{
		// The custom folder wins, and null is returned when neither folder holds the prefab.
		GameObject prefab = Resources.Load<GameObject>("custom/" + customizePath);

		if (prefab == null)
			prefab = Resources.Load<GameObject>("default/" + customizePath);

		return prefab;
	}

	public static string appVersion
	{
		get { return Application.version; }
	}
	
	public static string GetTypeForPlayerPrefs<T>()
	{
		// The key is a fixed prefix plus the short type name, so types with the same name in
		// different namespaces share one counter.
		return "rennovia_" + typeof(T).Name;
	}

	public static string GetObjectTypeForPlayerPrefs(UnityEngine.Object obj)
	{
		return "rennovia_" + obj.GetType().Name;
	}

	public static void OpenUriWithAudit(string keyPlayerPrefs, string uri)
	{
		// Counts each open per key and saves the count before handing the URL to the OS.
		int count = PlayerPrefs.GetInt(keyPlayerPrefs, 0) + 1;
		PlayerPrefs.SetInt(keyPlayerPrefs, count);
		PlayerPrefs.Save();
		
		Application.OpenURL(uri);
	}
	
	public static void OpenUriWithAudit<T>(string uri)
	{
		OpenUriWithAudit(GetTypeForPlayerPrefs<T>(), uri);
	}
	
	public static void OpenUriWithAudit(UnityEngine.Object sender, string uri)
	{
		// A null sender neither counts nor opens the URL.
		if (sender != null)
			OpenUriWithAudit(GetObjectTypeForPlayerPrefs(sender), uri);
	}

	public static string GetAppLocalUri(string appId)
	{
		return appId;
	}
	
	public static string GetAppsDevUri()
	{
		return "https://play.google.com/store/apps/dev?id=DEVELOPER_ID";
	}
	
	public static string GetAppStoreUri(string appId, CyreDorReferalsSource referalsSource)
	{
		return GetAppStoreUriWithoutRef(appId) + GetCampaignLinkSuffix(appId, referalsSource);
	}
	
	public static string GetAppStoreUriWithoutRef(string appId)
	{
		return "market://details?id=" + appId;
	}
	
	public static void GetAppInStore(string appId, CyreDorReferalsSource referalsSource)
	{
		Application.OpenURL(GetAppStoreUri(appId, referalsSource));
	}
	
	public static bool IsAppInstalled(string appId)
	{
		// Null or empty ids return false without asking SysUtilsProxy.
		if (string.IsNullOrEmpty(appId))
			return false;
		
		return SysUtilsProxy.AppIsInstalled(GetAppLocalUri(appId));
	}
	
	#region Версия

	public static Version GetAppVersion(string configVersion)
	{
		Version version = new Version(1, 0, 0, 1);
		
		Match m = Regex.Match(configVersion, @"^([\d\.]+)$");
		if (!m.Success)
			return version;
		
		try 
		{
			version = new Version(m.Groups[0].Value);
		}
		catch
		{
			Debug.Log("MgCommonUtils: GetAppVersion: version parsing error!");
			return version;
		}
		
		int maj = Mathf.Clamp(version.Major, 1, version.Major);
		int min = Mathf.Clamp(version.Minor, 0, version.Minor);
		int b = Mathf.Clamp(version.Build, 0, version.Build);
		int rev = Mathf.Clamp(version.Revision, 1, version.Revision);
		
		if (rev > 999)
		{
			rev = 0;
			b++;
		}
		if (b > 99)
		{
			b = 0;
			min++;
		}
		if (min > 9)
		{
			min = 0;
			maj++;
		}
		
		return new Version(maj, min, b, rev);
	}
	
	public static int GetAppBundleCode(Version version)
	{
		return 1000 * (1000 * version.Major + 100 * version.Minor + version.Build) + version.Revision;
	}
	
	public static int GetAppBundleCode(string configVersion)
	{
		return GetAppBundleCode(GetAppVersion(configVersion));
	}

	public static int GetAssetBundleCode(Version version)
	{
		return 1000 * version.Major + 100 * version.Minor + version.Build;
	}
	
	public static int GetAssetBundleCode(string configVersion)
	{
		// Returned when the part count is not three or four, or on any parse failure.
		int resultVersion = 1000;
		
		try 
		{
			string[] values = configVersion.Split('.');
			
			if (values.Length == 3 || values.Length == 4)
			{
				// Signs are dropped rather than rejected, and unlike GetAppVersion no minimum of 1
				// applies to the major part, so "0.5.7" gives 507.
				int build = Mathf.Abs(System.Convert.ToInt32(values[2]));
				int min   = Mathf.Abs(System.Convert.ToInt32(values[1]));
				int maj   = Mathf.Abs(System.Convert.ToInt32(values[0]));

				if (build > 99)
				{
					build = 0;
					min++;
				}
				if (min > 9)
				{
					min = 0;
					maj++;
				}
				
				resultVersion = 1000 * maj + 100 * min + build;
			}
		}
		catch{}
		
		return resultVersion;
	}
	#endregion

	private static string GetCampaignLinkSuffix(string appId, CyreDorReferalsSource referalsSource)
	{
		// The whole referrer value is escaped as one unit, so its inner & and = do not split the
		// outer query string.
		return "&referrer=" + Uri.EscapeDataString(
				"utm_source=" + referalsSource + "&utm_medium=APP" + "&utm_campaign=" + AppSettings.instance.appInfo.appTag);
	}
}
