// The maker's local preferences: string values by key, kept apart from PlayerPrefs in the file MgLocalPrefs.txt in
// the app's persistent data folder; changes reach the file on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class MgLocalPrefs
{
	private const string fileName = "MgLocalPrefs.txt";

	private static MgLocalPrefs _instance;

	/// <summary>
	/// The prefs of the current persistent data folder, read from its file on first use.
	/// </summary>
	public static MgLocalPrefs instance
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath, fileName);
			if (_instance == null || _instance._path != path)
			{
				_instance = new MgLocalPrefs(path);
			}
			return _instance;
		}
	}

	private readonly string _path;
	private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
	private bool _dirty;

	private MgLocalPrefs(string path)
	{
		_path = path;
		if (!File.Exists(path))
		{
			return;
		}

		// One "key=value" line per entry, both escaped.
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
			{
				_values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
			}
		}
	}

	/// <summary>
	/// The stored text, or null when the key is missing; setting null deletes the key.
	/// </summary>
	public string this[string key]
	{
		get
		{
			string value;
			return _values.TryGetValue(key, out value) ? value : null;
		}
		set
		{
			if (value == null)
			{
				DeleteKey(key);
			}
			else
			{
				_values[key] = value;
				_dirty = true;
			}
		}
	}

	public bool HasKey(string key)
	{
		return _values.ContainsKey(key);
	}

	public void DeleteKey(string key)
	{
		if (_values.Remove(key))
		{
			_dirty = true;
		}
	}

	/// <summary>
	/// Reads the key into value; false, with value untouched, when the key is missing or does not hold a T.
	/// </summary>
	public bool GetValue<T>(string key, ref T value)
	{
		string text;
		if (!_values.TryGetValue(key, out text))
		{
			return false;
		}

		try
		{
			value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			return true;
		}
		catch (FormatException)
		{
			return false;
		}
	}

	public void SetValue<T>(string key, T value)
	{
		this[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public bool GetInt(string key, ref int value)
	{
		return GetValue<int>(key, ref value);
	}

	public void SetInt(string key, int value)
	{
		SetValue<int>(key, value);
	}

	/// <summary>
	/// Writes the prefs to their file when something changed since the last save, or always when forced.
	/// </summary>
	public void Save(bool force)
	{
		if (!_dirty && !force)
		{
			return;
		}

		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in _values)
		{
			text.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value)).Append('\n');
		}
		File.WriteAllText(_path, text.ToString(), Encoding.UTF8);
		_dirty = false;
	}
}
