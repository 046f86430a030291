using UnityEngine;

/// <summary>
/// Fixed font sizes replace auto-sizing for the listed languages; all others keep the prefab
/// settings.
/// </summary>
public class BannerTextMeshProLangAdaptator : MonoBehaviour {

	// Use this for initialization
	void Start () {
		TMPro.TextMeshPro tm = gameObject.GetComponent<TMPro.TextMeshPro>();
		// Установка для текущего языка особенных параметров отображения
		switch (GlobalSingletonBehaviour<AppState>.instance.currentLang)
		{
		case CyreDorUILang.ja:
			tm.enableAutoSizing = false;
			tm.fontSize = 502;
			break;
		case CyreDorUILang.ko:
			tm.enableAutoSizing = false;
			tm.fontSize = 826;
			break;
		case CyreDorUILang.zh:
			tm.enableAutoSizing = false;
			tm.fontSize = 669;
			break;
		case CyreDorUILang.zhTW:
			tm.enableAutoSizing = false;
			tm.fontSize = 576;
			break;
		case CyreDorUILang.hi:
			tm.enableAutoSizing = false;
			tm.fontSize = 715;
			break;
		default:
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
