/*
 * Pulls an app tag, a language, a revision and loader or prefab object names out of
 * cross-promotion bundle names. It does this by finding markers: the prefab- prefix, the first ico
 * or banner, the last dash and the .unity3d extension, all matched case-insensitively. Marker
 * searches go through LastLetterInWordIndex or IndexOf. A missing marker usually falls back to the
 * string's start or end rather than throwing. The name builders join the parts with dashes and the
 * lower-cased language text.
 */
using System;

namespace RENNOVIA.Services.CrossPromotion
{
    public static class StringUtils
    {
        private static string _prefabBundlePrefix
        {
            get
            {
                return "prefab-";
            }
        }

        /// <summary>
        /// Example: prefab-game-ico-2-en gives start 7 and ico at 12, so end is 11 and the result
        /// is game. The -1 drops the separator before ico, and with neither ico nor banner the tag
        /// runs to the end of the string.
        /// </summary>
        public static string GetAppTag(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName))
            {
                return string.Empty;
            }
            int index = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            int start = ((index != -1) ? index : 0);
            index = fullBundleName.IndexOf("ico", StringComparison.OrdinalIgnoreCase) - 1;
            if (index <= -1)
            {
                index = fullBundleName.IndexOf("banner", StringComparison.OrdinalIgnoreCase) - 1;
            }
            int end = ((index > -1) ? index : fullBundleName.Length);
            return fullBundleName.Substring(start, end - start);
        }

        public static string GetBundleLoaderGObjName(string fullBundleName)
        {
            return GetBundleLoaderGObjName(GetAppTagAndBundleType(fullBundleName), GetLangFromBundleName(fullBundleName));
        }

        public static string GetInappBundleLoaderGObjName(string fullBundleName)
        {
            return GetBundleLoaderGObjName(fullBundleName) + "_inapp";
        }

        public static string GetIconObjName(string appTag, CyreDorUILang lang)
        {
            return GetPrefabObjName(appTag, lang, "ico");
        }

        public static string GetBannerObjName(string appTag, CyreDorUILang lang)
        {
            return GetPrefabObjName(appTag, lang, "banner");
        }

        public static string GetInappBannerObjName(string appTag, CyreDorUILang lang)
        {
            return GetBannerObjName(appTag, lang) + "_inapp";
        }

        public static CyreDorUILang GetLangFromBundleName(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                return CyreDorUILang.none;
            }
            // Example: prefab-game-ico-2-en.unity3d takes en, the text between the last dash and
            // the extension. No dash, or text that Enum.Parse rejects, gives none.
            int end = bundleName.IndexOf(".unity3d", StringComparison.OrdinalIgnoreCase);
            if (end == -1)
            {
                end = bundleName.Length;
            }
            int lastDash = bundleName.LastIndexOf("-", StringComparison.OrdinalIgnoreCase);
            if (lastDash == -1)
            {
                return CyreDorUILang.none;
            }
            string value = bundleName.Substring(lastDash + 1, end - lastDash - 1);
            try
            {
                return (CyreDorUILang)Enum.Parse(typeof(CyreDorUILang), value, true);
            }
            catch
            {
                return CyreDorUILang.none;
            }
        }

        /// <summary>
        /// Keeps everything after prefab-, including type, revision and language. Without the
        /// prefix, the whole name is returned.
        /// </summary>
        public static string GetAnalyticsBundleName(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName))
            {
                return string.Empty;
            }
            int index = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            int start = ((index != -1) ? index : 0);
            return fullBundleName.Substring(start, fullBundleName.Length - start);
        }

        /// <summary>
        /// Returns the index just past the first match of word, where the text after it starts, or
        /// -1 on no match or empty input. Example: sentence prefab-game and word prefab- give
        /// 0+7=7.
        /// </summary>
        public static int LastLetterInWordIndex(string sentence, string word)
        {
            if (string.IsNullOrEmpty(sentence) || string.IsNullOrEmpty(word))
            {
                return -1;
            }
            int wordIndex = sentence.IndexOf(word, StringComparison.OrdinalIgnoreCase);
            return (wordIndex != -1) ? (wordIndex + word.Length) : (-1);
        }

        public static int GetBundleRevisionFromBundleName(string fullBundleName)
        {
            return GetBundleRevisionFromBundleCode(GetBundleVersion(fullBundleName));
        }

        public static int GetBundleRevisionFromBundleCode(string bundleCode)
        {
            // Empty fields are dropped and the second field is taken, so 2-7 gives 7. Fewer than
            // two fields gives -1, and a non-numeric second field gives 0 because TryParse writes
            // 0 on failure.
            string[] fields = bundleCode.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 2)
            {
                return -1;
            }
            int result = -1;
            int.TryParse(fields[1], out result);
            return result;
        }

        private static string GetBundleVersion(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName))
            {
                return string.Empty;
            }
            int index = LastLetterInWordIndex(fullBundleName, "ico");
            if (index == -1)
            {
                index = LastLetterInWordIndex(fullBundleName, "banner");
            }
            if (index == -1)
            {
                return string.Empty;
            }
            // The code runs from one character past the end of ico/banner up to the last dash.
            // Example: prefab-game-ico-2-7-en gives start 16 and last dash 19, so 2-7. Missing
            // markers give an empty string, which the revision parser turns into -1.
            int startIndex = index + 1;
            index = fullBundleName.LastIndexOf("-", StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                return string.Empty;
            }
            return fullBundleName.Substring(startIndex, index - startIndex);
        }

        private static string GetAppTagAndBundleType(string fullBundleName)
        {
            if (string.IsNullOrEmpty(fullBundleName))
            {
                return string.Empty;
            }
            int index = LastLetterInWordIndex(fullBundleName, _prefabBundlePrefix);
            int start = ((index != -1) ? index : 0);
            // Unlike GetAppTag, this ends just after ico/banner and keeps the type:
            // prefab-game-ico-2-en gives game-ico.
            index = LastLetterInWordIndex(fullBundleName, "ico");
            if (index == -1)
            {
                index = LastLetterInWordIndex(fullBundleName, "banner");
            }
            int end = ((index != -1) ? index : fullBundleName.Length);
            return fullBundleName.Substring(start, end - start);
        }

        /// <summary>
        /// Example: game-ico with a language that converts to EN gives cp_loader_game-ico-en.
        /// </summary>
        private static string GetBundleLoaderGObjName(string bundleAppAndType, CyreDorUILang lang)
        {
            return "cp_loader_" + bundleAppAndType + "-" + lang.ConvertToString().ToLowerInvariant();
        }

        private static string GetPrefabObjName(string appTag, CyreDorUILang lang, string bundleType)
        {
            // The order is tag, type, language, so game, ico and a language that converts to EN
            // give game-ico-en.
            return string.Format("{0}-{1}-{2}", appTag, bundleType, lang.ConvertToString().ToLowerInvariant());
        }
    }
}
