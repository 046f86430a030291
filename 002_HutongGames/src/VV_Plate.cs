/*
 * Wraps an optional TextMeshPro label. When none is assigned, SetText does nothing and GetText
 * returns an empty string.
 */
using TMPro;
using UnityEngine;

public class VV_Plate : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro PlateText;

    // Use this for initialization
    private void Start()
    {
    }

    public void SetText(string text)
    {
        if (PlateText != null)
        {
            PlateText.SetText(text);
        }
        
    }

    public string GetText()
    {
        if (PlateText != null)
        {
            return PlateText.text;
        }
        return string.Empty;
    }
}
