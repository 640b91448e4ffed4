/// <summary>
/// Takes no arguments, so handlers must read the current language themselves.
/// </summary>
public delegate void LanguageChangeDelegate();
