// Stand-in for the localisation package's Language class: the current language and its strings, read from the
// plain-text sheets shipped in Resources: <resource folder>/Languages/<SHEET>/<CODE>.txt, one `KEY=Text` a line
// (`\n` in the text is a newline; blank lines and lines starting with # are skipped).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Language
{
	static LanguageCode current = LanguageCode.EN;
	// (language, sheet) -> the sheet's strings; null when no resource folder has that file.
	static readonly Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

	// The host's EngineHost.Reset puts back the default language and has the strings read afresh.
	static Language()
	{
		EngineHost.OnReset += ResetForHost;
	}

	public static LanguageCode CurrentLanguage()
	{
		return current;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		current = code;
		sheets.Clear();
	}

	/// <summary>The text for the key in the current language, from the first of the comma-separated sheets that
	/// has it; else the English text; else the key itself.</summary>
	public static string Get(string key, string sheetTitles)
	{
		string[] titles = sheetTitles.Split(',');
		string text;
		if (Find(current, key, titles, out text) || (current != LanguageCode.EN && Find(LanguageCode.EN, key, titles, out text)))
			return text;
		return key;
	}

	static void ResetForHost()
	{
		current = LanguageCode.EN;
		sheets.Clear();
	}

	static bool Find(LanguageCode code, string key, string[] titles, out string text)
	{
		foreach (string title in titles)
		{
			Dictionary<string, string> sheet = Sheet(code, title.Trim());
			if (sheet != null && sheet.TryGetValue(key, out text))
				return true;
		}
		text = null;
		return false;
	}

	static Dictionary<string, string> Sheet(LanguageCode code, string title)
	{
		string id = code + "/" + title;
		Dictionary<string, string> sheet;
		if (sheets.TryGetValue(id, out sheet))
			return sheet;
		foreach (string folder in EngineHost.ResourcePaths)
		{
			string path = Path.Combine(folder, "Languages", title, code + ".txt");
			if (!File.Exists(path))
				continue;
			sheet = new Dictionary<string, string>();
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || eq < 0)
					continue;
				sheet[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			break;
		}
		sheets[id] = sheet;
		return sheet;
	}
}
