// Replaces the localization package's Language class (plug-in not available here): Get(key),
// Get(key, sheet), currentLanguage and SwitchLanguage, as the game calls them. The strings of a
// language come from the text table Resources/Languages/<code> (e.g. Resources/Languages/EN.txt),
// read through Resources.Load: one "key=value" line per string for Get(key), "sheet/key=value"
// for Get(key, sheet); empty lines and lines starting with '#' are skipped.
// A key the table lacks answers the key itself.
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
	private static LanguageCode _currentLanguage = LanguageCode.EN;
	// The current language's table, read on first use after a switch.
	private static Dictionary<string, string> _strings;

	public static LanguageCode currentLanguage
	{
		get { return _currentLanguage; }
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		_currentLanguage = code;
		_strings = null;
	}

	public static string Get(string key)
	{
		return lookUp(key, key);
	}

	public static string Get(string key, string sheet)
	{
		return lookUp(sheet + "/" + key, key);
	}

	private static string lookUp(string entry, string key)
	{
		if (_strings == null)
		{
			_strings = load(_currentLanguage);
		}
		string value;
		return _strings.TryGetValue(entry, out value) ? value : key;
	}

	private static Dictionary<string, string> load(LanguageCode code)
	{
		Dictionary<string, string> strings = new Dictionary<string, string>();
		TextAsset table = Resources.Load("Languages/" + code) as TextAsset;
		if (table == null)
		{
			Debug.LogWarning("No string table for language " + code);
			return strings;
		}
		foreach (string line in table.text.Split('\n'))
		{
			string l = line.TrimEnd('\r');
			int eq = l.IndexOf('=');
			if (l.Length == 0 || l[0] == '#' || eq < 0)
			{
				continue;
			}
			strings[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
		}
		return strings;
	}
}
