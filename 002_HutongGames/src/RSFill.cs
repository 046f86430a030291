/*
 * Reads the bundled _RSData.xml from StreamingAssets. For each enabled key, it stores in
 * PlayerPrefs either the value Unity RemoteSettings already holds or the file's default. Fill then
 * builds RemoteVariable entries from those prefs and can pass them to LoadRemoteSettings to create
 * global FSM variables. Finally it marks the first load done and raises OnRemotesProcessed with
 * the parsed data. Start runs Fill once with the inspector's addToGlobals.
 */
using UnityEngine;
using RSLoader;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

public class RSFill : MonoBehaviour {

    public bool addToGlobals;

    bool isRelease;

    // Release данные текст файл путь
    const string releasePath = "/StreamingAssets/_RSData_Release.xml";
    // Dev
    const string developmentPath = "/StreamingAssets/_RSData.xml";

    const string releaseKeyPrefs = "Total/ReleaseKeys";

    const string defaultValuesPrefs = "Total/UseDefaultValues";

    const string fileName = "_RSData.xml";
    // RSProcessed
    public static event Action<RSData> OnRemotesProcessed;

    [ContextMenu("CreateGlobals")]
    void Start () {
        Fill(addToGlobals);
    }

    public void Fill(bool addToGlobals)
    {
        RSData data = LoadRSConfig();

        LoadRemoteSettings lrs = new LoadRemoteSettings();

        List<LoadRemoteSettings.RemoteVariable> RemoteVar = new List<LoadRemoteSettings.RemoteVariable>();

        foreach (RSKey rsKey in data.RSKeys)
        {
            bool exist = RemoteSettings.HasKey(rsKey.Key);

            // After the first completed Fill sets RemoteSettingsLoaded, keys flagged
            // DonwloadOnlyFirstLounch are skipped, keeping the prefs written on that first run.
            if (PlayerPrefs.GetInt("RemoteSettingsLoaded", 0) == 1 && rsKey.DonwloadOnlyFirstLounch)
            {
                continue;
            }
            // Only the exact lowercase text "false" disables a key.
            if (rsKey.Enable.Equals("false"))
            {
                continue;
            }
            if (rsKey.Key.Contains("_app_"))
            {
                continue;
            }
            VariableTypeRS varType;
            // The returned pref name is the trimmed name, while the RemoteVariable keeps the
            // untrimmed rsKey.Name, which SetGlobalValue trims again by itself.
            string prefsName = SetRsIntoPlayerPrefs(rsKey, exist, out varType);
            // DefaultValue is read back from the pref just written, as text. Bool, int and unknown
            // types go through GetInt, so a true bool becomes "1".
            LoadRemoteSettings.RemoteVariable variable = new LoadRemoteSettings.RemoteVariable()
            {
                RemoteVariableName = rsKey.Name,
                VarType = varType,
                DefaultValue = varType == VariableTypeRS.StringType ? PlayerPrefs.GetString(prefsName) : varType == VariableTypeRS.FloatType ? PlayerPrefs.GetFloat(prefsName).ToString() : PlayerPrefs.GetInt(prefsName).ToString(),
                LoadOnce = true,
                IsCrossPlatform = false
            };

            RemoteVar.Add(variable);
        }

        if (addToGlobals)
        {
            lrs.SetGlobalValue(RemoteVar);
        }
        // The flag is set only after the loop, so every key, including first-launch-only ones, is
        // handled on the first run.
        if (PlayerPrefs.GetInt("RemoteSettingsLoaded", 0) == 0)
        {
            PlayerPrefs.SetInt("RemoteSettingsLoaded", 1);
        }

        // Subscribers receive the whole parsed RSData, including keys skipped above.
        if (OnRemotesProcessed != null)
        {
            OnRemotesProcessed(data);
        }
    }

    /// <summary>
    /// Writes one key into PlayerPrefs and reports the RemoteVariable type it maps to. Values come
    /// from RemoteSettings when the key exists there and are otherwise parsed from rsKey.Value. A
    /// bool is stored as int 1 or 0.
    /// </summary>
    string SetRsIntoPlayerPrefs(RSKey rskey, bool isLoadedFromServer, out VariableTypeRS typeRs)
    {
        string name = null;
        if (rskey.Name != null)
        {
            // Names containing "_app_" or "_goo_" lose their first 8 characters, so
            // "abc_app_volume" is stored as "volume". A null name passes through as null.
            if (rskey.Name.Contains("_app_") || rskey.Name.Contains("_goo_"))
            {
                name = rskey.Name.Remove(0, 8);
            }
            else
            {
                name = rskey.Name;
            }
        }
        else
        {
            name = rskey.Name;
        }

        // Parsing rsKey.Value uses bool.Parse and int.Parse, which throw on malformed text. Floats
        // use the invariant culture, so "0.5" parses the same in every locale.
        switch (rskey.Type)
        {
            case "bool":
                {
                    if (isLoadedFromServer)
                    {
                        string remoteKey = name;
                        PlayerPrefs.SetInt(remoteKey, RemoteSettings.GetBool(rskey.Key) ? 1 : 0);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(name, bool.Parse(rskey.Value) ? 1 : 0);
                    }
                }
                typeRs = VariableTypeRS.IntType;
                break;
            case "string":
            {
                    if (isLoadedFromServer)
                    {
                        PlayerPrefs.SetString(name, RemoteSettings.GetString(rskey.Key));
                    }
                    else
                    {
                        PlayerPrefs.SetString(name, rskey.Value);
                    }
            }
                typeRs = VariableTypeRS.StringType;
                break;
            case "float":
            {
                    if (isLoadedFromServer)
                    {
                        PlayerPrefs.SetFloat(name, RemoteSettings.GetFloat(rskey.Key));
                    }
                    else
                    {
                        PlayerPrefs.SetFloat(name, float.Parse(rskey.Value, System.Globalization.CultureInfo.InvariantCulture));
                    }
            }
                typeRs = VariableTypeRS.FloatType;
                break;
            case "int":
            {
                    if (isLoadedFromServer)
                    {
                        Debug.Log(name);
                        PlayerPrefs.SetInt(name, RemoteSettings.GetInt(rskey.Key));
                    }
                    else
                    {
                        PlayerPrefs.SetInt(name, int.Parse(rskey.Value));
                    }
            }
                typeRs = VariableTypeRS.IntType;
                break;
            // An unknown Type writes nothing yet still reports IntType, so Fill reads the pref
            // with GetInt, giving 0 when it was never set.
            default:
                typeRs = VariableTypeRS.IntType;
                break;
        }
        return name;
    }

    /// <summary>
    /// When reading or parsing fails, returns a fresh RSData whose RSKeys was never assigned, and
    /// logs a fixed message instead of the exception.
    /// </summary>
    private RSData LoadRSConfig()
    {
        RSData data = new RSData();

        

        try
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            if (!path.Contains("://"))
            {
                path = "file://" + path;
            }
            WWW www = new WWW(path);

            // Spins on the calling thread until the request completes, so Fill continues only
            // after the file is read.
            while (!www.isDone) { }

            data = RSData.LoadFromText(www.text);
        }
        catch (System.Exception e)
        {
            Debug.Log("Error: _RSData not exist!!!");
        }

        return data;
    }

}
