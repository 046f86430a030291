/*
 * Holds a letter, its transliterated form and its food name in the native language as public
 * fields that the constructor sets together.
 */
using UnityEngine;

public class FoodLangManager : MonoBehaviour {

    public string OriginalLetter;
    public string TranslitLetter;
    public string FoodLangName;

    public FoodLangManager(string letterName,string translit,string foodLangName)
    {
        OriginalLetter = letterName;
        TranslitLetter = translit;
        FoodLangName = foodLangName;
    }
}
