using System.Collections.Generic;

/// <summary>
/// Text layout for TextMeshes: lines of at most charsPerLine characters.
/// </summary>
public static class LocalizedTextUtils
{
	/// <summary>
	/// Breaks at spaces; keeps the text's own line breaks; a word longer than a line (or text
	/// written without spaces) is cut at the line length. No text (a note line never set) stays none.
	/// </summary>
	public static string WordWrap(string text, int charsPerLine)
	{
		if (text == null)
		{
			return null;
		}
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n'))
		{
			string line = string.Empty;
			foreach (string word in paragraph.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length <= charsPerLine)
				{
					line += " " + word;
					continue;
				}
				if (line.Length > 0)
				{
					lines.Add(line);
				}
				string rest = word;
				while (rest.Length > charsPerLine)
				{
					lines.Add(rest.Substring(0, charsPerLine));
					rest = rest.Substring(charsPerLine);
				}
				line = rest;
			}
			lines.Add(line);
		}
		return string.Join("\n", lines.ToArray());
	}

	// Characters per unit of box width (ToastController: width = text length / spacing).
	public static float GetWordWrapSpacing()
	{
		return 1f;
	}

	// Number of lines WordWrap gives (ToastController: box height).
	public static int GetWordWrapLine(string text, int charsPerLine)
	{
		return WordWrap(text, charsPerLine).Split('\n').Length;
	}
}
