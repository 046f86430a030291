/*
 * Builds a mailto URI for support, with a subject naming the product and a body listing device and
 * build details in English or Russian, chosen by the current language. Subject and body are cached
 * as escaped strings. A "CyreDorUIViewEvent.LangUI" message clears only the body, so the next
 * GetUri rebuilds it in the new language. The listener is added in DoAwake after the base setup
 * and removed in DoDestroy before the base sends its destroy event.
 */
using System;
using System.Text;
using UnityEngine;
using FullInspector;

[DisallowMultipleComponent]
public class SupportButton : BaseOpenUrlButton
{
    #region Action Private
    /// <summary>
    /// Both hold text that is already escaped; an empty value means the text is built on the next
    /// GetUri.
    /// </summary>
    private string _subject = string.Empty;
    private string _body = string.Empty;

    public override string GetUri()
    {
        if (string.IsNullOrEmpty(_subject))
        {
            // Uri.EscapeDataString percent-encodes spaces and reserved characters, so "Support
            // for: X" becomes "Support%20for%3A%20X" and can sit inside the query string.
            _subject = Uri.EscapeDataString("Support for: " + BundleInfoBindings.bundleProductName);
        }

        if (string.IsNullOrEmpty(_body))
        {
            string lineDivider = "--------------------------------------";
            bool isLangRU = (GlobalSingletonBehaviour<AppState>.instance.currentLang == CyreDorUILang.ru);

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(lineDivider);
            stringBuilder.AppendLine(!isLangRU
                ? "TECHNICAL INFORMATION FOR SUPPORT:"
                : "ТЕХНИЧЕСКАЯ ИНФОРМАЦИЯ ДЛЯ СЛУЖБЫ ПОДДЕРЖКИ:"
              );

            AddLine(stringBuilder, "BUNDLE: ", BundleInfoBindings.bundleIdentifier);
            AddLine(stringBuilder, "INTERNAL_NAME: ", AppSettings.instance.appInfo.bundleIdentifier, " (", MgCommonUtils.appVersion, ")");
            AddLine(stringBuilder, "OS: ", SystemInfo.operatingSystem, "; ", SystemInfo.deviceModel);
            AddLine(stringBuilder, "CPU: ", SystemInfo.processorType);
            AddLine(stringBuilder, "GPU: ", SystemInfo.graphicsDeviceName, "; GPU_VER: ", SystemInfo.graphicsDeviceVersion);
            // The memory sizes are ints; Append writes them in their text form.
            AddLine(stringBuilder, "RAM: ", SystemInfo.systemMemorySize, "; GPU_RAM: ", SystemInfo.graphicsMemorySize);
            AddLine(stringBuilder, "UNITY_VER: ", Application.unityVersion);
            AddLine(stringBuilder, "TOOLKIT_VER: ", "1.3.1");

            stringBuilder.AppendLine(lineDivider);
            stringBuilder.AppendLine(!isLangRU
                ? "ENTER YOUR MESSAGE:"
                : "ТЕКСТ СООБЩЕНИЯ:"
              );

            stringBuilder.AppendLine();

            // The whole body is escaped at once, so the line breaks from AppendLine also become
            // percent-encoded.
            _body = Uri.EscapeDataString(stringBuilder.ToString());
        }

        return "mailto:support@appstudio.example?subject=" + _subject + "&body=" + _body;
    }

    /// <summary>
    /// The subject is not cleared, because its text does not depend on the language.
    /// </summary>
    protected void OnChangeLangUI(CyreDorUILang newLang)
    {
        /// Необходима перегенерация тела сообщения при изменении языка
        _body = string.Empty;
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        Messenger.AddListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
    }

    protected override void DoDestroy()
    {
        // Removes the listener only when the message is still in the event table.
        if (Messenger.eventTable.ContainsKey("CyreDorUIViewEvent.LangUI"))
        {
            Messenger.RemoveListener<CyreDorUILang>("CyreDorUIViewEvent.LangUI", OnChangeLangUI);
        }

        base.DoDestroy();
    }

    /// <summary>
    /// Writes " - ", then the text of each argument with no separator, then ";" and a line break;
    /// for example, ("CPU: ", "x") gives " - CPU: x;".
    /// </summary>
    private void AddLine(StringBuilder stringBuilder, params object[] text)
    {
        stringBuilder.Append(" - ");
        foreach (object proto in text)
        {
            stringBuilder.Append(proto);
        }
        stringBuilder.AppendLine(";");
    }
    #endregion
}
