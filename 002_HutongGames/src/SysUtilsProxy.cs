// The maker's proxy to the device's system utilities: installed apps and opening them, free disk space, Android API
// level, TV devices, screen density and size. There is no native SysUtils plug-in here: the installed apps are those of
// the device stand-in (Device), which records the apps opened on it.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class SysUtilsProxy
{
	public static bool AppIsInstalled(string appId)
	{
		return !string.IsNullOrEmpty(appId) && Device.installedApps.Contains(appId);
	}

	/// <summary>
	/// Starts the installed app; with closeCurrent this app quits as the other one comes up. False when it is not
	/// installed.
	/// </summary>
	public static bool OpenApp(string appId, bool closeCurrent = true)
	{
		if (!AppIsInstalled(appId))
		{
			Debug.LogWarning("SysUtilsProxy: app " + appId + " is not installed.");
			return false;
		}

		Device.openedApps.Add(appId);
		Debug.Log("SysUtilsProxy: open app " + appId);
		if (closeCurrent)
		{
			Application.Quit();
		}
		return true;
	}

	/// <summary>
	/// Free space, in megabytes, on the drive that holds the app's data.
	/// </summary>
	public static long freeDiskSpace
	{
		get
		{
			DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath)));
			return drive.AvailableFreeSpace / (1024 * 1024);
		}
	}

	/// <summary>
	/// The Android API level read from the OS description ("... API-26 ..."); other platforms have no such limit and
	/// answer int.MaxValue.
	/// </summary>
	public static int apiLevel
	{
		get
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return int.MaxValue;
			}
			Match m = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"API-(\d+)");
			return m.Success ? int.Parse(m.Groups[1].Value) : 0;
		}
	}

	public static bool isTV
	{
		get { return Application.platform == RuntimePlatform.tvOS; }
	}

	public static float dpi
	{
		get { return Screen.dpi; }
	}

	/// <summary>
	/// The screen diagonal in inches; 0 when the density is unknown.
	/// </summary>
	public static float screenSize
	{
		get
		{
			float d = dpi;
			if (d <= 0f)
			{
				return 0f;
			}
			return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / d;
		}
	}
}
