/*
 * Decides from the serialized _google country list whether an app tag is offered in a country. On
 * the first IsAvailableInCountry call, the list is turned into a mode and a parsed country set.
 * That result is reused on every later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{

    [Serializable]
    public class AppCountriesInfo
    {
        private enum CountryListUsageMode
        {
            None = 0,
            LimitToList = 1,
            ExcludeList = 2,
            All = 3
        }

        [SerializeField]
        private string _tag;
        [SerializeField]
        private string[] _google;
        [SerializeField]
        private string[] _amazon;
        [SerializeField]
        private string[] _apple;
        private bool _init;
        private CountryListUsageMode _countryListUsageMode;
        private List<CyreDorCountryCode> _countries = new List<CyreDorCountryCode>();

        public string tag
        {
            get
            {
                return _tag;
            }
        }

        public bool IsAvailableInCountry(CyreDorCountryCode countryCode)
        {
            if (!_init)
            {
                _init = true;
                Init();
            }
            switch (_countryListUsageMode)
            {
                case CountryListUsageMode.All:
                    return true;
                case CountryListUsageMode.LimitToList:
                    // UN is allowed in both list modes, whatever the set holds.
                    return countryCode == CyreDorCountryCode.UN || _countries.Any((CyreDorCountryCode x) => x == countryCode);
                case CountryListUsageMode.ExcludeList:
                    return countryCode == CyreDorCountryCode.UN || !_countries.Any((CyreDorCountryCode x) => x == countryCode);
            }
            // None comes from a list whose only valid code is UN, and it ends here: every country,
            // UN included, gets false.
            return false;
        }

        private void Init()
        {
            string[] codes = null;
            codes = _google;
            if (codes == null || codes.Length == 0)
            {
                _countryListUsageMode = CountryListUsageMode.All;
                return;
            }
            _countries = new List<CyreDorCountryCode>();
            // Duplicates are dropped and codes that CPRemoteSettings.TryParseEnum rejects are
            // skipped. A list of only invalid codes ends as LimitToList with an empty set, so only
            // UN passes.
            foreach (string aCode in codes.Distinct())
            {
                CyreDorCountryCode validatedCountryCode = CyreDorCountryCode.UN;
                if (CPRemoteSettings.TryParseEnum(aCode, ref validatedCountryCode))
                {
                    _countries.Add(validatedCountryCode);
                }
            }
            // UN in the list turns it into an exclusion list: [UN, X] excludes X, while [X, Y]
            // without UN allows only X and Y.
            if (_countries.Any((CyreDorCountryCode x) => x == CyreDorCountryCode.UN))
            {
                _countries.Remove(CyreDorCountryCode.UN);
                _countryListUsageMode = ((_countries.Count != 0) ? CountryListUsageMode.ExcludeList : CountryListUsageMode.None);
            }
            else
            {
                _countryListUsageMode = CountryListUsageMode.LimitToList;
            }
        }
    }
}
