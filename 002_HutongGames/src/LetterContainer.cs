/*
 * Stores an array of letter records and moves the whole array to and from JSON text through
 * Unity's JsonUtility. Save writes the serialized text to a file. Load reads a file back.
 * LoadFromText parses text that is already in memory.
 */
using System;
using UnityEngine;
using System.IO;

/// <summary>
/// The attribute lets JsonUtility write and read Letter objects as elements of the Letters array.
/// </summary>
[System.Serializable]
public class Letter
{
    public string LetterName;
    public string LetterTranslit;
    public string FoodName;
    public string FoodLangName;


    // Конструктор по умолчанию, не обязателен  
    public Letter() { }

    public void SetValue(string letterName, string translit, string foodName, string foodLangName)
    {
        LetterName = letterName;
        LetterTranslit = translit;
        FoodName = foodName;
        FoodLangName = foodLangName;
    }
}

[System.Serializable]
public class LetterContainer
{
    public Letter[] Letters;

    public LetterContainer() { }

    public void Save(string path)
    {
        // JsonUtility writes public fields only, so the text is one object with a Letters key that
        // holds an array of four-field objects.
        string jData = JsonUtility.ToJson(this);
        Debug.Log(jData);
        File.WriteAllText(path, jData);
    }

    public static LetterContainer Load(string path)
    {
        string jData = File.ReadAllText(path);
        Debug.Log(jData);
        Debug.Log(path);
        return JsonUtility.FromJson<LetterContainer>(jData);
    }

    public static LetterContainer LoadFromText(string text)
    {
        return JsonUtility.FromJson<LetterContainer>(text);
    }
}
