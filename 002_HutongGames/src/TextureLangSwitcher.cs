/*
 * Swaps the main texture of this object's renderer when the UI language changes, loading
 * "{prefix}{language}" from Resources with fallbacks. DoInitAwake builds the prefix from
 * rootLocation and the object name, optionally under platform and app-store folders. It runs
 * before the base class applies the first language. When the shader has an alpha-texture property,
 * the matching "_Alpha" texture is loaded alongside.
 */
using UnityEngine;
using System;

/// <summary>
/// 언어별 다른텍스처 사용을 관리 합니다. 텍스처 파일 readWrite Enable
///
/// how to -:
/// 1. project window Resources폴더에 다룰 텍스처를 준비. 
///   이름을 {GameObject이름}_{각언어string}으로 함. CyreDorUITextLang 참조 (e.g. menuTitle_ko.png)
/// 2. 언어변경에 대응하는 텍스처로 바꿔줄 gameObject에 TextureLangSwitcher를 붙임			
/// </summary>
[DisallowMultipleComponent]
public class TextureLangSwitcher : BaseLangSwitcher
{
    #region Public variables

    public bool splitPlatform;
    public string rootLocation = "UI/Textures";
    /// <summary>
    /// Setting this replaces the prefix built in DoInitAwake, so later language changes load from
    /// the new location.
    /// </summary>
    public string suffixTextureUri
    {
        get { return _suffixTextureUri; }
        set { _suffixTextureUri=value; }
    }
    #endregion

    #region Private variables

    Renderer _renderer;
    string _suffixTextureUri = string.Empty;

    #endregion

    #region Public Methods and Operators

    #endregion

    #region Methods

    protected override void DoInitAwake()
    {
        _renderer=GetComponent<Renderer>();
        // Example: an object named menuTitle with rootLocation "UI/Textures" and no platform split
        // gets the prefix "UI/Textures/menuTitle_".
        if (splitPlatform)
            _suffixTextureUri = MgUnityHelper.platform.ConvertToString() + "/" + PrjSettings.instance.activePlatformSettings.appStore.ConvertToString() + "/" + rootLocation + "/" + name + "_";
        else
            _suffixTextureUri = !splitPlatform ? rootLocation + "/" + name + "_" : rootLocation + "/" + name + "_";
    }

    protected override void OnChangeLangUI(CyreDorUILang newLang)
    {
        if(string.IsNullOrEmpty(rootLocation)) return;


        // Global_common uses the name "uni"; other languages use their enum member name.
        string langName = newLang != CyreDorUILang.Global_common ? Enum.GetName(newLang.GetType(), newLang) : "uni";
        string path = _suffixTextureUri + langName;

        #region 불러오기 시도
        var newTexture = Resources.Load<Texture2D>(path);
        // Falls back from the requested language to "uni", then to the AppSettings default
        // language string. When all three fail, the material is left untouched.
        if (newTexture == null)
        {
            if (langName != "uni")
            {
                langName = "uni";
                path = _suffixTextureUri + langName;
                newTexture = Resources.Load<Texture2D>(path);
            }

            if (newTexture == null)
            {
                langName = AppSettings.instance.ui.defaultLangStr;
                path = _suffixTextureUri + langName;
                newTexture = Resources.Load<Texture2D>(path);
            }
        }
        #endregion

        if (newTexture != null)
        {
            if(_renderer==null) _renderer=GetComponent<Renderer>();
            if (_renderer != null)
            {
                Material mat=_renderer.material;
                mat.mainTexture = newTexture;
                #region Alpha texture
                string alphaProp=string.Empty;
                // Takes the first property name in AppConfig.propAlphaTextureInShader that the
                // material has.
                for (int i = 0; i < AppConfig.propAlphaTextureInShader.Length; i++)
                {
                    if (mat.HasProperty(AppConfig.propAlphaTextureInShader[i]))
                    {
                        alphaProp = AppConfig.propAlphaTextureInShader[i];
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(alphaProp))
                {
                    // Uses the language name that actually loaded, so a fallback main texture gets
                    // the matching fallback alpha. If no alpha texture exists, null is assigned.
                    path=_suffixTextureUri+langName+"_Alpha";
                    newTexture = Resources.Load<Texture2D>(path);
                    mat.SetTexture(alphaProp, newTexture);
                }
                #endregion
            }
        }
    }

    #endregion
}
