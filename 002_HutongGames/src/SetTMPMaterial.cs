/*
 * Sets a TextMeshPro or TextMeshProUGUI component's font material to the first entry in materials
 * whose name contains the current font's name. It does this on Start and again on each
 * "ChangeSettingsLang" message, so a font change from a language switch picks up the matching
 * material.
 */
using UnityEngine;
using TMPro;

public class SetTMPMaterial : MonoBehaviour
{

    public Material[] materials;
    private TextMeshPro tmp;
    private TextMeshProUGUI tmpGui;
    private TextMeshPro tmptemp;
    private TextMeshProUGUI tmpGuitemp;

    public SetTMPMaterial() { }

    private void Start()
    {
        Messenger.AddListener("ChangeSettingsLang", ChangeLangViaMsg);

        tmp = GetComponent<TextMeshPro>();
        if (tmp != null)
        {
            // The 3D text path assigns the result even when no material matched.
            tmp.fontMaterial = GetMaterial(tmp.font.name);
        }
        else
        {
            tmpGui = GetComponent<TextMeshProUGUI>();
            if (tmpGui != null)
            {
                Material mat = GetMaterial(tmpGui.font.name);
                if (mat != null)
                {
                    tmpGui.fontMaterial = mat;
                }
                // The UI branch keeps its current material when there is no match, and returns
                // early so the exception below is skipped.
                return;
            }
            // Reached only when the object has neither text component.
            throw new System.Exception("No TMP or TMP_Ugui component");
        }
    }

    void ChangeLangViaMsg()
    {
        if (tmp != null)
        {
            tmp.fontMaterial = GetMaterial(tmp.font.name);
        }
        else if (tmpGui != null)
        {
            tmpGui.fontMaterial = GetMaterial(tmpGui.font.name);
        }
    }

    public Material GetMaterial(string fontName)
    {
        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] != null)
            {
                // This is a substring match in array order, so font "Foo" matches material "Foo
                // Outline". An earlier entry whose name also contains "Foo" wins.
                if (materials[i].name.Contains(fontName))
                {
                    return materials[i];
                }
            }
        }
        return null;
    }
}
