// Stand-in for Unity's PlayerPrefs: kept in the file PlayerPrefs.txt in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> sValues;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// Each line: type letter (i, f, s), tab, key, tab, value; backslash, tab and newline escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (sValues != null)
					return sValues;
				sValues = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3)
							continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i")
							sValues[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f")
							sValues[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else
							sValues[key] = v;
					}
				return sValues;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					b.Append(s[i]);
			}
			return b.ToString();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			File.WriteAllLines(FilePath, lines);
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each change rewrites the whole file at once, where Unity keeps changes in memory and
			// writes them on Save or when the application quits.
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		// Forgets the values read, so that the next use reads the file again (for tests).
		internal static void ResetAll()
		{
			sValues = null;
		}
	}
}
