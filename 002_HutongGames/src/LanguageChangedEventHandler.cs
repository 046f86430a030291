/// <summary>
/// Signature for language-change callbacks, taking one LanguageChangedEventArgs.
/// </summary>
public delegate void LanguageChangedEventHandler(LanguageChangedEventArgs args);
