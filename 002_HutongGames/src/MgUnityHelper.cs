// The maker's Unity helper: loads settings assets from Resources and names the platform the app runs on.
using UnityEngine;

public static class MgUnityHelper
{
	/// <summary>
	/// The platform the app runs on; editors and desktop players count as unityeditor.
	/// </summary>
	public static CyreDorPlatform platform
	{
		get
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android: return CyreDorPlatform.android;
				case RuntimePlatform.IPhonePlayer: return CyreDorPlatform.ios;
				case RuntimePlatform.tvOS: return CyreDorPlatform.tvos;
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerARM: return CyreDorPlatform.wsa;
				default: return CyreDorPlatform.unityeditor;
			}
		}
	}

	/// <summary>
	/// Loads the asset Resources/subPath+name (the file name+ext); null, with an error logged, when it is missing.
	/// </summary>
	public static T CreateFromResources<T>(string subPath, string name, string ext = ".asset") where T : Object
	{
		T asset = Resources.Load<T>(subPath + name);
		if (asset == null)
		{
			Debug.LogError("MgUnityHelper: no " + typeof(T).Name + " at Resources/" + subPath + name + ext);
		}
		return asset;
	}
}
