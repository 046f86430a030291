/*
 * Drives a language picker whose children are named after language codes. Start shows or
 * repositions the zh and zh_tw buttons according to the store country code. It then marks the
 * current language's label yellow, disables its collider, and sets the I2 localization code.
 * SetLang switches to the chosen child: it updates AppState and the localization code, and
 * highlights the new label. It then returns the previous label to white with its collider enabled,
 * saves the choice to PlayerPrefs, and writes two global FSM strings.
 */
using UnityEngine;

public class Total_SetLanguage : MonoBehaviour
{
    public GameObject selectionGO;
    private TMPro.TextMeshPro textComponent;
    private GameObject textGO;

    public void Start()
    {
        // CN shows only zh and TW shows only zh_tw. Backup hides zh_tw and leaves zh as it is. Any
        // other code moves zh_tw to a fixed anchored position and shows it.
        if (InAppProducts.instance.CountryCode == CyreDorCountryCode.CN)
        {
            gameObject.FindChild("zh_tw").gameObject.SetActive(false);
            gameObject.FindChild("zh").gameObject.SetActive(true);
        }
        else if (InAppProducts.instance.CountryCode == CyreDorCountryCode.TW)
        {
            gameObject.FindChild("zh_tw").gameObject.SetActive(true);
            gameObject.FindChild("zh").gameObject.SetActive(false);
        }
        else if (InAppProducts.instance.CountryCode == CyreDorCountryCode.Backup)
        { gameObject.FindChild("zh_tw").gameObject.SetActive(false); }
        else
        {
            gameObject.FindChild("zh_tw").GetComponent<RectTransform>().anchoredPosition = new Vector3(110, 77, -1);
            gameObject.FindChild("zh_tw").gameObject.SetActive(true);
        }

        textGO = (gameObject.transform).gameObject.FindChild(AppState.instance.currentLangStr);

        // A disabled collider marks the selected language as the one that cannot be clicked.
        textGO.GetComponent<BoxCollider>().enabled = false;
        textComponent = textGO.FindChild("Text").GetComponent<TMPro.TextMeshPro>();
        textComponent.color = Color.yellow;
        // The msMY and id entries have a second label, "Text (1)", which is highlighted too.
        if (textGO.name == "msMY" || textGO.name == "id")
        {
            textComponent = textGO.FindChild("Text (1)").GetComponent<TMPro.TextMeshPro>();
            textComponent.color = Color.yellow;
        }

        // Child names are used as codes as they stand, except "zh_tw", which maps to "zh-TW", and
        // "msMY", which maps to "ms-MY".
        I2.Loc.LocalizationManager.CurrentLanguageCode = (AppState.instance.currentLangStr != "zh_tw") ? AppState.instance.currentLangStr : "zh-TW";
        if (AppState.instance.currentLangStr == "msMY")
            I2.Loc.LocalizationManager.CurrentLanguageCode = "ms-MY";
    }

    public void SetLang(GameObject go)
    {
        // The previous name is kept so its button can be reset after the new one is set up.
        var currentLangBeforeSetup = AppState.instance.currentLangStr;

        //setup current lang and textcomponent of changed lang object
        AppState.instance.currentLangStr = go.name;
        I2.Loc.LocalizationManager.CurrentLanguageCode = (go.name != "zh_tw") ? go.name : "zh-TW";
        if (go.name == "msMY")
            I2.Loc.LocalizationManager.CurrentLanguageCode = "ms-MY";
        textComponent = go.FindChild("Text").GetComponent<TMPro.TextMeshPro>();
        textComponent.color = Color.yellow;
        if (go.name == "msMY" || go.name == "id")
        {
            textComponent = go.FindChild("Text (1)").GetComponent<TMPro.TextMeshPro>();
            textComponent.color = Color.yellow;
        }

        // The chosen button's collider is disabled the same way Start disables the current one.
        gameObject.FindChild(AppState.instance.currentLangStr).GetComponent<BoxCollider>().enabled = false;

        // If the chosen language is already the current one, these lines act on the same child.
        // Its label turns white again and its collider, just disabled above, is re-enabled.
        gameObject.FindChild(currentLangBeforeSetup).FindChild("Text").GetComponent<TMPro.TextMeshPro>().color = Color.white;
        if (currentLangBeforeSetup == "msMY" || currentLangBeforeSetup == "id")
        {
            gameObject.FindChild(currentLangBeforeSetup).FindChild("Text (1)").GetComponent<TMPro.TextMeshPro>().color = Color.white;
        }
        gameObject.FindChild(currentLangBeforeSetup).GetComponent<BoxCollider>().enabled = true;

        // Saved under "FF2/GameLang".
        PlayerPrefs.SetString("FF2/GameLang", go.name);

        string[] allNotesStr = System.Enum.GetNames(typeof(ReadyLanguages));
        var sr = HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmString("FF2/AppLangForTextOnly");
        // Names not in ReadyLanguages fall back to "en" for the text-only variable. The
        // "FunnyFoods/AppLang" variable below always gets the raw name.
        sr.Value = (allNotesStr.Contains(go.name)) ? go.name : "en";

        var srr = HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmString("FunnyFoods/AppLang");
        srr.Value = go.name;
    }
}
