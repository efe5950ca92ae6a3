// Stand-in for the Unity engine (not Unity's code): PlayerPrefs kept in a text file (WITCH_PREFS_FILE, default prefs.txt), one key<TAB>value a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Loads the file into a dictionary on first use or whenever the path changes, and escapes each
	/// entry so it stays on one line.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("WITCH_PREFS_FILE");
				if (string.IsNullOrEmpty(path))
				{
					path = "prefs.txt";
				}
				if (path != file)
				{
					file = path;
					values = new Dictionary<string, string>();
					if (File.Exists(path))
					{
						foreach (var line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab >= 0)
							{
								values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
							}
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			// Rewrites the file on every set, unlike Unity, which holds changes until Save or
			// quit.
			Save();
		}

		public static void Save()
		{
			var all = Values;
			File.WriteAllLines(file, all.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
