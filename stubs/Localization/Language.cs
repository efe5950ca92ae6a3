// Stand-in for the localization library (not its code): Language.Get reads KEY=value lines from Languages/strings.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;

public enum LanguageCode
{
	EN,
	ZH
}

public static class Language
{
	static readonly Lazy<Dictionary<string, string>> strings = new Lazy<Dictionary<string, string>>(Load);

	public static LanguageCode CurrentLanguage()
	{
		return LanguageCode.ZH;
	}

	public static string Get(string key)
	{
		string value;
		if (key != null && strings.Value.TryGetValue(key, out value))
		{
			return value;
		}
		return key ?? "";
	}

	static Dictionary<string, string> Load()
	{
		var table = new Dictionary<string, string>();
		string path = Path.Combine(AppContext.BaseDirectory, "Languages", "strings.txt");
		if (!File.Exists(path))
		{
			return table;
		}
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0 || line[0] == '#' || eq < 1)
			{
				continue;
			}
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return table;
	}
}
