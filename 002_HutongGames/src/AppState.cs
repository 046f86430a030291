// The maker's application state: the global singleton that keeps the UI language, the open UI views (one bit each),
// the widget lock, the parental gate service and the UI container, and tells everyone when the language changes.
using System;
using RENNOVIA.Services.Monetisation;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppState : GlobalSingletonBehaviour<AppState>
{
	const string langUIEventType = "CyreDorUIViewEvent.LangUI";
	// Written by the language picker (Total_SetLanguage).
	const string savedLangKey = "FF2/GameLang";
	const string uiContainerName = "UIContainer";

	/// <summary>
	/// Raised once, on the first frame after AppState was created: language and services are set by then.
	/// </summary>
	public static event Action OnInited;

	/// <summary>
	/// Raised on every change of the UI language; the first assignment carries PreviousLanguage NONE.
	/// </summary>
	public event LanguageChangedEventHandler AppLanguageChanged;

	/// <summary>
	/// While true, widgets that honour the lock ignore touches.
	/// </summary>
	public bool lockWidgets;

	public bool breakScroll;

	/// <summary>
	/// One bit per UI view that is open (or opening).
	/// </summary>
	public CyreDorUIViewMode uiViewMode = CyreDorUIViewMode.None;

	public IParentalGateService parentalGateSvc { get; private set; }

	public bool isShowParentalGate {
		get { return (uiViewMode & CyreDorUIViewMode.ParentalGateView) != CyreDorUIViewMode.None; }
	}

	public bool isShowUIView {
		get { return uiViewMode != CyreDorUIViewMode.None; }
	}

	GameObject _uiContainer;

	/// <summary>
	/// The scene's "UIContainer" object that UI views are placed under; looked up again after a scene change.
	/// </summary>
	public GameObject uiContainer {
		get {
			if (_uiContainer == null) {
				_uiContainer = GameObject.Find(uiContainerName);
			}
			return _uiContainer;
		}
	}

	CyreDorUILang _currentLang = CyreDorUILang.NONE;
	string _currentLangStr = string.Empty;

	public CyreDorUILang currentLang {
		get { return _currentLang; }
	}

	/// <summary>
	/// The language code as the game spells it ("en", "ru", "zh_tw", "msMY"...); setting it also sets currentLang.
	/// </summary>
	public string currentLangStr {
		get { return _currentLangStr; }
		set { SetLanguage(value); }
	}

	protected override void DoAwake() {
		parentalGateSvc = new ParentalGateService();
		SetLanguage(DetectLanguage());
		// The boot: the touch relay for every scene, and the services that wait for OnInited and the store.
		InputMT.Run();
		CountryAnalyzer.Init();
		MonetisationService.Init();
	}

	void Start() {
		if (OnInited != null) {
			OnInited();
		}
	}

	/// <summary>
	/// Closes the books on views and locks: no view open, widgets free.
	/// </summary>
	public void ResetState() {
		lockWidgets = false;
		breakScroll = false;
		uiViewMode = CyreDorUIViewMode.None;
	}

	public void LoadScene(int sceneBuildIndex) {
		ResetState();
		SceneManager.LoadScene(sceneBuildIndex);
	}

	void SetLanguage(string langStr) {
		_currentLangStr = langStr ?? string.Empty;
		CyreDorUILang lang = ParseLang(_currentLangStr);
		if (lang == _currentLang) {
			return;
		}

		CyreDorUILang previous = _currentLang;
		_currentLang = lang;
		if (AppLanguageChanged != null) {
			AppLanguageChanged(new LanguageChangedEventArgs(previous));
		}
		Messenger.Broadcast<CyreDorUILang>(langUIEventType, lang);
	}

	/// <summary>
	/// The language chosen in the picker, else the device language when the app supports it, else the default one.
	/// </summary>
	static string DetectLanguage() {
		string saved = PlayerPrefs.GetString(savedLangKey, string.Empty);
		if (!string.IsNullOrEmpty(saved)) {
			return saved;
		}

		// Settings without UI settings have their defaults, as Unity's serializer would give them.
		AppSettings.UISettings ui = AppSettings.instance.ui ?? new AppSettings.UISettings();
		if (ui.isMultiLang) {
			string system = SystemLangStr(Application.systemLanguage);
			bool supported;
			if (system != null && ui.supportedLang.TryGetValue(ParseLang(system), out supported) && supported) {
				return system;
			}
		}
		return ui.defaultLangStr;
	}

	static string SystemLangStr(SystemLanguage language) {
		switch (language) {
			case SystemLanguage.English: return "en";
			case SystemLanguage.Russian: return "ru";
			case SystemLanguage.Japanese: return "ja";
			case SystemLanguage.French: return "fr";
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.Italian: return "it";
			case SystemLanguage.Portuguese: return "pt";
			case SystemLanguage.German: return "de";
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified: return "zh";
			case SystemLanguage.ChineseTraditional: return "zh_tw";
			case SystemLanguage.Korean: return "ko";
			case SystemLanguage.Turkish: return "tr";
			case SystemLanguage.Ukrainian: return "uk";
			case SystemLanguage.Indonesian: return "id";
			default: return null;
		}
	}

	/// <summary>
	/// "zh_tw" is zhTW, "msmy" and "msMY" are msMY; a code the enum does not know is unknown.
	/// </summary>
	static CyreDorUILang ParseLang(string langStr) {
		if (string.IsNullOrEmpty(langStr)) {
			return CyreDorUILang.unknown;
		}
		string name = langStr.Replace("_", string.Empty).Replace("-", string.Empty);
		string[] names = Enum.GetNames(typeof(CyreDorUILang));
		foreach (string n in names) {
			if (string.Equals(n, name, StringComparison.Ordinal)) {
				return (CyreDorUILang)Enum.Parse(typeof(CyreDorUILang), n);
			}
		}
		foreach (string n in names) {
			if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) {
				return (CyreDorUILang)Enum.Parse(typeof(CyreDorUILang), n);
			}
		}
		return CyreDorUILang.unknown;
	}
}
