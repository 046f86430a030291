// The maker's base for data kept as JSON with Unity's JsonUtility rules: an instance is made from a string or a file
// (null when that fails) and saved to a file.
using System;
using System.IO;
using UnityEngine;

public abstract class MgBaseJSONData<T> where T : MgBaseJSONData<T>
{
	public static T CreateFromString(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			return JsonUtility.FromJson<T>(json);
		}
		catch (Exception ex)
		{
			Debug.LogError(typeof(T).Name + ": can not parse JSON: " + ex.Message);
			return null;
		}
	}

	public static T CreateFromFile(string path)
	{
		try
		{
			return File.Exists(path) ? CreateFromString(File.ReadAllText(path)) : null;
		}
		catch (Exception ex)
		{
			Debug.LogError(typeof(T).Name + ": can not read " + path + ": " + ex.Message);
			return null;
		}
	}

	public bool SaveToFile(string path, bool prettyPrint)
	{
		try
		{
			File.WriteAllText(path, JsonUtility.ToJson(this, prettyPrint));
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(typeof(T).Name + ": can not save " + path + ": " + ex.Message);
			return false;
		}
	}
}
