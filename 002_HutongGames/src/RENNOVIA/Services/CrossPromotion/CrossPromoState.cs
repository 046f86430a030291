/*
 * Holds the cross-promotion config loaded from JSON: per-language priority lists of app tags for
 * promo and in-app placements, plus the AppBundleInfo entries those tags name.
 * CreateInstanceFromSavedData tries the copy under persistentDataPath first, then a Resources text
 * asset, and otherwise returns an empty instance. SaveToFile writes back to the same persistent
 * path. File names come from the detected store and _revision and are cached in static fields on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNOVIA.FileStorage;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion {
  public class CrossPromoState : MgBaseJSONData<CrossPromoState>{
    /// <summary>
    /// Part of every file name, so changing it points both loading and saving at different files.
    /// </summary>
    private const int _revision = 1;

    [Serializable]
    public class PriorityListEntry {
      [SerializeField]
      private CyreDorUILang _lang;
      public CyreDorUILang lang { get { return _lang; }}

      [SerializeField] 
      private string[] _tags;
      public string[] tags { get { return _tags; }}
    }

    [SerializeField]
    private int _codeVersion;
    public int codeVersion { get { return _codeVersion; } }

    [SerializeField]
    private string _schemaVersion = "20170725";

    [SerializeField]
    private PriorityListEntry[] _priorities;

    [SerializeField]
    private PriorityListEntry[] _inappPriorities;

    [SerializeField]
    private AppBundleInfo[] _bundles;

    private const string _nestedFolder = "svc-cross-promotion";

    private static string __localUri;
    private static string __assetName;
    private static string __assetNameWithExtension;

    /// <summary>
    /// Gives "&lt;store&gt;-crosspromostate-1"; the extension-free form is what Resources.Load
    /// needs.
    /// </summary>
    private static string _assetName
    {
      get
      {
        if (__assetName == null)
        {
          __assetName = CyreDorStore.std.AutoDetect().ConvertToString() + "-crosspromostate-" + _revision;
        }
        return __assetName;
      }
    }

    private static string _assetNameWithExtension
    {
      get
      {
        if (__assetNameWithExtension == null)
        {
          __assetNameWithExtension = _assetName + ".json";
        }
        return __assetNameWithExtension;
      }
    }


    public static string localUri
    {
      get
      {
        if (__localUri == null)
        {
          __localUri = Application.persistentDataPath + "/" + _nestedFolder + "/" + _assetNameWithExtension;
        }
        return __localUri;
      }
    }

    /// <summary>
    /// Without appTag the URI is AppConfigContainer + "/release/" + the .json name; with an appTag,
    /// the tag is inserted as a folder before the file name.
    /// </summary>
    public static string BuildRemoteUri(string appTag = "")
    {
      var s3Path = Client.AppConfigContainer + "/release/";

      if (!string.IsNullOrEmpty(appTag))
      {
        return s3Path + appTag + "/" + _assetNameWithExtension;
      }
      else
      {
        return s3Path + _assetNameWithExtension;
      }
    }

    public static CrossPromoState CreateInstanceFromSavedData()
    {
      CrossPromoState result = null;
      var filePath = localUri;
      if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
      {
        result = CreateFromFile(filePath);
      }

      if (result == null)
      {
        // filePath is reassigned here so that the log below names the Resources path when that
        // source is the one used.
        filePath = _nestedFolder + "/" + _assetName;
        var tf = Resources.Load<TextAsset>(filePath);
        if (tf != null && !String.IsNullOrEmpty(tf.text))
        {
          result = CreateFromString(tf.text);
        }
      }

      if (result == null)
      {
        CrossLogger.LogErrorMsg("CrossPromoState", "can not find source file; init empty instance, v 0");
        return new CrossPromoState();
      }
      else
      {
        CrossPromoStateController.Log("init v ", result.codeVersion, " from ", filePath);
        return result;
      }
    }

    public List<AppBundleInfo> GetPromoTagsListForLanguage(CyreDorUILang lang)
    {
      return GetTagsListForLanguage(lang, _priorities);
    }

    public List<AppBundleInfo> GetInappTagsListForLanguage(CyreDorUILang lang)
    {
      return GetTagsListForLanguage(lang, _inappPriorities);
    }

    public string GetBannerBundleName(string appTag, CyreDorUILang lang)
    {
      // Takes the first entry with the tag without checking itemIsValid; an unknown tag gives an
      // empty string.
      var item = _bundles.FirstOrDefault(app => app.appTag == appTag);
      return item != null ? item.GetBannerAssetBundleName(lang) : string.Empty;
    }

    public bool SaveToFile()
    {
      string folder = Application.persistentDataPath + "/" + _nestedFolder;
      if( !System.IO.Directory.Exists(folder) ) {
        System.IO.Directory.CreateDirectory(folder);
      }

      return SaveToFile(localUri, true);
    }

    private List<AppBundleInfo> GetTagsListForLanguage(CyreDorUILang lang, PriorityListEntry[] inputArray)
    {
      var result = new List<AppBundleInfo>();
      if (inputArray == null || inputArray.Length == 0)
      {
        return result;
      }

      // An entry for the exact language wins; otherwise the entry for CyreDorUILang.none is used.
      // Bundles are still filtered by the requested language, so a fallback tag whose app lacks
      // that language is dropped.
      var item = inputArray.FirstOrDefault(item1 => item1.lang == lang) ?? inputArray.FirstOrDefault(item1 => item1.lang == CyreDorUILang.none);
      if (item == null || item.tags == null || item.tags.Length == 0)
      {
        return result;
      }

      // Duplicate tags are dropped. Tags with no matching bundle, with a bundle that fails
      // validation, or with no support for the language are skipped.
      var tagsList = item.tags.Distinct().ToList();
      foreach (var elem in tagsList)
      {
        var tagElem = _bundles.FirstOrDefault(app => app.appTag == elem);
        if (tagElem != null && tagElem.itemIsValid && tagElem.IsLanguageAvailable(lang))
        {
          result.Add(tagElem);
        }
      }

      return result;
    }
  }
}
