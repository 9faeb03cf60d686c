// Replaces the localization package's LanguageCode (plug-in not available here): the languages the
// game names. Each has a string table Resources/Languages/<code>.txt (see Language.cs).
public enum LanguageCode
{
	EN,
	JA,
	KO
}
