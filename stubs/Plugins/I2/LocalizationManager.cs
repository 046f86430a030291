// Stand-in for I2 Localization's manager: the current language code and the translations of terms, read from the language source asset "I2Languages" in Resources.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string _code;
        private static LanguageSourceAsset _source;

        static LocalizationManager()
        {
            EngineHost.Resetting += () => { _code = null; _source = null; };
        }

        /// <summary>The language the game shows; at first the source's language named like the system language, else its first one.
        /// A new code re-localizes every active Localize component.</summary>
        public static string CurrentLanguageCode
        {
            get
            {
                if (_code == null)
                {
                    var languages = Source().mLanguages;
                    var system = languages.Find(l => l.Name != null && l.Name.StartsWith(Application.systemLanguage.ToString(), StringComparison.OrdinalIgnoreCase));
                    _code = system != null ? system.Code : languages.Count > 0 ? languages[0].Code : string.Empty;
                }
                return _code;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == CurrentLanguageCode) return;
                _code = value;
                foreach (var localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
            }
        }

        // The terms and languages of Resources/I2Languages (empty when the asset is missing).
        internal static LanguageSourceData Source()
        {
            if (_source == null) _source = Resources.Load<LanguageSourceAsset>("I2Languages");
            return _source != null && _source.mSource != null ? _source.mSource : new LanguageSourceData();
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>The term's text in the current language (by its code, else the language with the same base code, "ms" for "ms-MY"); null when missing.</summary>
        public static string Get(string Term)
        {
            var source = LocalizationManager.Source();
            var term = source.mTerms.Find(t => t.Term == Term);
            if (term == null || term.Languages == null) return null;
            var code = LocalizationManager.CurrentLanguageCode;
            var index = source.mLanguages.FindIndex(l => string.Equals(l.Code, code, StringComparison.OrdinalIgnoreCase));
            if (index < 0) index = source.mLanguages.FindIndex(l => l.Code != null && string.Equals(l.Code.Split('-')[0], code.Split('-')[0], StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index < term.Languages.Length && !string.IsNullOrEmpty(term.Languages[index]) ? term.Languages[index] : null;
        }
    }

    /// <summary>The asset that holds the translations (Resources/I2Languages.asset.json).</summary>
    public class LanguageSourceAsset : ScriptableObject
    {
        public LanguageSourceData mSource = new LanguageSourceData();
    }

    [Serializable]
    public class LanguageSourceData
    {
        public List<TermData> mTerms = new List<TermData>();
        public List<LanguageData> mLanguages = new List<LanguageData>();
    }

    /// <summary>A term and its text in each language of the source, in the order of mLanguages.</summary>
    [Serializable]
    public class TermData
    {
        public string Term;
        public string[] Languages;
    }

    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }
}
