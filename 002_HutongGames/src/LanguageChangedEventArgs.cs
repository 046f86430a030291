// The maker's language-change event data: AppState raises AppLanguageChanged with the language it had before.
using System;

public class LanguageChangedEventArgs : EventArgs
{
	/// <summary>
	/// CyreDorUILang.NONE on the first assignment, when no language was set yet.
	/// </summary>
	public CyreDorUILang PreviousLanguage { get; private set; }

	public LanguageChangedEventArgs(CyreDorUILang previousLanguage)
	{
		PreviousLanguage = previousLanguage;
	}
}
