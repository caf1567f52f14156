using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's texts in every language, read from Resources/Localization.txt
/// </summary>
public static class LocalizationDictionary
{
	public static Language language = Language.English;
	public static string insertNameHere = string.Empty; //the winner's name (a key) for PrepareCheer

	private static string file = Path.Combine(Path.GetDirectoryName(typeof(LocalizationDictionary).Assembly.Location), "Resources/Localization.txt");

	private static Dictionary<string, string>[] tables; //one per language
	private static List<string> cheers = new List<string>();
	private static List<string> jeers = new List<string>();

	/// <summary>
	/// Reads the table: a header "key, languages...", then a key and its texts a line, separated by tabs
	/// </summary>
	public static void PrepareDictionaries()
	{
		tables = new Dictionary<string, string>[System.Enum.GetValues(typeof(Language)).Length];
		for (int i = 0; i < tables.Length; i++)
		{
			tables[i] = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		}
		cheers.Clear();
		jeers.Clear();

		string[] header = null;
		foreach (string line in File.ReadAllLines(file))
		{
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}
			string[] cells = line.Split('\t');
			if (header == null)
			{
				header = cells;
				continue;
			}
			for (int i = 1; i < cells.Length && i < header.Length; i++)
			{
				if (cells[i].Length > 0)
				{
					tables[(int)System.Enum.Parse(typeof(Language), header[i])][cells[0]] = cells[i];
				}
			}
			if (cells[0].StartsWith("cheer "))
			{
				cheers.Add(cells[0]);
			}
			else if (cells[0].StartsWith("jeer "))
			{
				jeers.Add(cells[0]);
			}
		}
	}

	/// <summary>
	/// Sets the language and rewrites every text and image on screen in it
	/// </summary>
	public static void ChangeLanguage(Language lang)
	{
		if (lang <= Language.none || lang > Language.Japanese)
		{
			lang = Language.English;
		}
		language = lang;
		LocalizedText.RewriteAll();
		foreach (LocalizedImage image in Object.FindObjectsOfType<LocalizedImage>())
		{
			image.Load();
		}
	}

	/// <summary>
	/// The text of key in the language (the current one by default), else in English, else the key itself
	/// </summary>
	public static string Translate(string key, Language lang = Language.none)
	{
		if (tables == null)
		{
			PrepareDictionaries();
		}
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		if (lang == Language.none)
		{
			lang = language;
		}
		string text;
		if (lang > Language.none && lang <= Language.Japanese && tables[(int)lang].TryGetValue(key, out text))
		{
			return text;
		}
		if (tables[(int)Language.English].TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	/// <summary>
	/// A cheer for the winner, insertNameHere
	/// </summary>
	public static string PrepareCheer()
	{
		return Pick(cheers).Replace("[name]", Translate(insertNameHere));
	}

	/// <summary>
	/// A jeer for when everybody lost
	/// </summary>
	public static string PrepareJeer()
	{
		return Pick(jeers);
	}

	private static string Pick(List<string> lines)
	{
		if (tables == null)
		{
			PrepareDictionaries();
		}
		return lines.Count == 0 ? string.Empty : Translate(lines[Random.Range(0, lines.Count)]);
	}

	public static bool IsJapanese(string s)
	{
		foreach (char c in s ?? string.Empty)
		{
			if (IsJapanese(c))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Cuts the name at its end (NUL) and drops what the font cannot show: the Latin fonts show Latin letters, the Japanese ones also kana, kanji and full-width forms
	/// </summary>
	public static void RemoveUnknownCharacters(ref string s, bool japanese)
	{
		string name = s ?? string.Empty;
		int end = name.IndexOf('\0');
		if (end >= 0)
		{
			name = name.Substring(0, end);
		}
		StringBuilder kept = new StringBuilder();
		foreach (char c in name)
		{
			if ((c >= ' ' && c < '\u007F') || (c >= '\u00A0' && c < '\u0250') || (japanese && IsJapanese(c)))
			{
				kept.Append(c);
			}
		}
		s = kept.ToString().Trim();
	}

	private static bool IsJapanese(char c)
	{
		return (c >= '\u3040' && c <= '\u30FF') || (c >= '\u4E00' && c <= '\u9FFF') || (c >= '\uFF00' && c <= '\uFFEF');
	}
}
