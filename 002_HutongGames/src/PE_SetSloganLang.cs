/*
 * Shows only the child whose name matches the current app language and hides the others. Update
 * compares prevLang with AppState's language every frame and calls Set_Lang again when the two
 * differ.
 */
using UnityEngine;

public class PE_SetSloganLang : MonoBehaviour {
    public string strNameUniversal;
    public bool ToUpper;
    string _strLang;
    string prevLang;

    void Start() {
        Set_Lang();
    }

    void Update(){
        if (prevLang != GlobalSingletonBehaviour<AppState>.instance.currentLangStr) {
            Set_Lang();
        }
    }

    void Set_Lang() {
        if (transform.childCount != 0) {
            int count = transform.childCount;
            if (!string.IsNullOrEmpty(GlobalSingletonBehaviour<AppState>.instance.currentLangStr)) {
                _strLang =  GlobalSingletonBehaviour<AppState>.instance.currentLangStr;
            } else {
                _strLang = "en";
            }
            // prevLang keeps the language before casing and prefix are applied. When AppState's
            // language is empty it becomes "en", which never equals the empty value, so Set_Lang
            // then runs every frame.
            prevLang = _strLang;

            if (ToUpper) {
                _strLang = _strLang.ToUpper();
            } else {
                _strLang = _strLang.ToLower();	
            }
            if (!string.IsNullOrEmpty(strNameUniversal)) {
                // For example, prefix "Slogan_" with language "en" and ToUpper set gives the child
                // name "Slogan_EN".
                _strLang = strNameUniversal + _strLang;
            }
            for (int i = 0; i < count; i++) {
                if (transform.GetChild(i).name == _strLang) {
                    transform.GetChild(i).gameObject.SetActive(true);
                } else {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        } else {
            Debug.Log(" transform.childCount = 0 ");
        }
    }
}
