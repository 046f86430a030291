using UnityEngine;
using Beldero;
using TMPro;

/// <summary>
/// Brings a group of TextMeshPro texts to the same maximum size, taken from the smallest current
/// font size.
/// </summary>
public class UniversalTMPAdaptiveSize : MonoBehaviour 
{
	public GameObject[] TMP_GameObjects_Array; //массив объектов текста, размер шрифта которых синхронизируется по минимальной в этом массиве

	// Use this for initialization
	void Start()
	{
		// The array must hold at least one entry with a TextMeshPro, or Start throws.
		float _fontSizeMax = TMP_GameObjects_Array[0].GetComponent<TextMeshPro> ().fontSize;
		for (int i = 0; i < TMP_GameObjects_Array.Length; i++) 
		{
			_fontSizeMax = TMP_GameObjects_Array [i].GetComponent<TextMeshPro> ().fontSize < _fontSizeMax ? TMP_GameObjects_Array [i].GetComponent<TextMeshPro> ().fontSize : _fontSizeMax;
		}
		for (int j = 0; j < TMP_GameObjects_Array.Length; j++) 
		{
			// Only the auto-size ceiling is set, so larger texts shrink to match the smallest
			// while smaller ones are left as they are.
			TMP_GameObjects_Array [j].GetComponent<TextMeshPro> ().fontSizeMax = _fontSizeMax;
		}
	}
}
