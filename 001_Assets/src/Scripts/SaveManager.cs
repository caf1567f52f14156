/*
 * Holds every saved value in one string-keyed dictionary, filled from a tab-separated text file
 * the first time any Load or Save touches Data. Loads hand out copies of arrays and stats, and
 * saves store copies, so callers never share an array with the store. Saves only change memory:
 * the file is rewritten whole by SaveData, which tags each line with the value's type so ReadLine
 * can parse it back. ClearData empties both memory and file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Keeps the save data in memory and writes it to the save file when asked to
/// </summary>
public static class SaveManager
{
	//set when something is waiting to be written, cleared once it is
	public static bool saveWhenAble;
	/// <summary>
	/// Either this flag or saveWhenAble lets SaveData(false) write; both are cleared together after
	/// a write or a clear.
	/// </summary>
	public static bool prioritySave;

	//the save file: one key a line, "type <tab> key <tab> value(s)"
	public static string path = Path.Combine(Path.GetDirectoryName(typeof(SaveManager).Assembly.Location), "Runbow.sav");

	/// <summary>
	/// Stat arrays live under this one key and are tagged "stats" in the file instead of a .NET
	/// type name.
	/// </summary>
	private const string statsKey = "Stats";
	private static Dictionary<string, object> data; //null until the save file is read (at a new start)

	/// <summary>
	/// A missing key, or a value stored as another type, gives the default: LoadInt on a key saved
	/// as a float returns 0, not a converted number.
	/// </summary>
	public static bool LoadBool(string key) { return Load<bool>(key, false); }
	public static int LoadInt(string key) { return Load<int>(key, 0); }
	public static float LoadFloat(string key) { return Load<float>(key, 0f); }
	/// <summary>
	/// The clone is shallow, which is enough for bools, floats and strings; editing the returned
	/// array leaves the stored one unchanged.
	/// </summary>
	public static bool[] LoadBoolArray(string key) { return (bool[])Load(key, new bool[0]).Clone(); }
	public static float[] LoadFloatArray(string key) { return (float[])Load(key, new float[0]).Clone(); }
	public static string[] LoadStringArray(string key) { return (string[])Load(key, new string[0]).Clone(); }
	public static StatTracker.Stat[] LoadStatArray() { return Copy(Load(statsKey, new StatTracker.Stat[0])); }

	/// <summary>
	/// Saving doesn't set saveWhenAble; the file only changes on the next SaveData.
	/// </summary>
	public static void SaveBool(string key, bool value) { Data[key] = value; }
	public static void SaveInt(string key, int value) { Data[key] = value; }
	public static void SaveFloat(string key, float value) { Data[key] = value; }
	public static void SaveBoolArray(string key, bool[] values) { Data[key] = values.Clone(); }
	public static void SaveFloatArray(string key, float[] values) { Data[key] = values.Clone(); }
	public static void SaveStringArray(string key, string[] values) { Data[key] = values.Clone(); }
	public static void SaveStatArray(StatTracker.Stat[] stats) { Data[statsKey] = Copy(stats); }

	/// <summary>
	/// Writes the save file; SaveData(false) writes only if something asked to be saved
	/// </summary>
	public static void SaveData(bool always = true)
	{
		if (!always && !saveWhenAble && !prioritySave)
		{
			return;
		}
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, object> pair in Data)
		{
			List<string> cells = new List<string>();
			// The first cell is the tag ReadLine switches on: GetType().Name gives "Boolean",
			// "Int32", "Single", "Boolean[]", "Single[]" or "String[]". A value of any other type
			// is still written, but ReadLine ignores its line.
			cells.Add(pair.Value is StatTracker.Stat[] ? "stats" : pair.Value.GetType().Name);
			cells.Add(pair.Key);
			if (pair.Value is StatTracker.Stat[])
			{
				foreach (StatTracker.Stat stat in (StatTracker.Stat[])pair.Value)
				{
					cells.Add(stat.key);
					// Each stat takes three cells, key, value and text, which ReadLine regroups by
					// threes.
					cells.Add(stat.value.ToString(CultureInfo.InvariantCulture));
					cells.Add(stat.toString);
				}
			}
			else if (pair.Value is System.Array)
			{
				foreach (object item in (System.Array)pair.Value)
				{
					cells.Add(ToText(item));
				}
			}
			else
			{
				cells.Add(ToText(pair.Value));
			}
			// Escaping every cell, the tag and key included, keeps tabs and line breaks inside
			// values from splitting cells or lines.
			lines.Add(string.Join("\t", cells.ConvertAll(Escape).ToArray()));
		}
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		File.WriteAllLines(path, lines.ToArray());
		saveWhenAble = false;
		prioritySave = false;
	}

	/// <summary>
	/// Deletes every saved value, in memory and in the save file
	/// </summary>
	public static void ClearData()
	{
		data = new Dictionary<string, object>();
		// Setting data to an empty dictionary rather than null stops Data from reading the file
		// again. File.Delete does nothing if the file is absent.
		File.Delete(path);
		saveWhenAble = false;
		prioritySave = false;
	}

	private static T Load<T>(string key, T missing)
	{
		object value;
		// The is T test returns the default instead of throwing on a value of the wrong type.
		if (Data.TryGetValue(key, out value) && value is T)
		{
			return (T)value;
		}
		return missing;
	}

	private static StatTracker.Stat[] Copy(StatTracker.Stat[] from)
	{
		StatTracker.Stat[] copy = new StatTracker.Stat[from.Length];
		for (int i = 0; i < from.Length; i++)
		{
			copy[i] = new StatTracker.Stat(from[i]);
		}
		return copy;
	}

	//the values in memory, read from the save file on first use
	private static Dictionary<string, object> Data
	{
		get
		{
			if (data == null)
			{
				data = new Dictionary<string, object>();
				// With no file the store starts empty, and every Load returns its default.
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						ReadLine(line);
					}
				}
			}
			return data;
		}
	}

	private static void ReadLine(string line)
	{
		// Splitting before unescaping keeps an escaped tab inside its cell.
		string[] cells = line.Split('\t');
		if (cells.Length < 2)
		{
			return;
		}
		for (int i = 0; i < cells.Length; i++)
		{
			cells[i] = Unescape(cells[i]);
		}
		string key = cells[1];
		// Counts the value cells after the tag and key: "Single[]", "vol", "0.5", "1" gives count
		// 2.
		int count = cells.Length - 2;
		switch (cells[0])
		{
		case "Boolean":
			data[key] = bool.Parse(cells[2]);
			break;
		case "Int32":
			data[key] = int.Parse(cells[2], CultureInfo.InvariantCulture);
			break;
		case "Single":
			data[key] = float.Parse(cells[2], CultureInfo.InvariantCulture);
			break;
		case "Boolean[]":
			data[key] = System.Array.ConvertAll(Cells(cells, count), bool.Parse);
			break;
		case "Single[]":
			data[key] = System.Array.ConvertAll(Cells(cells, count), s => float.Parse(s, CultureInfo.InvariantCulture));
			break;
		case "String[]":
			data[key] = Cells(cells, count);
			break;
		case "stats":
			// A trailing incomplete group is dropped: 7 value cells give 2 stats.
			StatTracker.Stat[] stats = new StatTracker.Stat[count / 3];
			for (int i = 0; i < stats.Length; i++)
			{
				stats[i] = new StatTracker.Stat(cells[2 + i * 3], int.Parse(cells[3 + i * 3], CultureInfo.InvariantCulture), cells[4 + i * 3]);
			}
			data[key] = stats;
			break;
		}
	}

	private static string[] Cells(string[] cells, int count)
	{
		string[] values = new string[count];
		System.Array.Copy(cells, 2, values, 0, count);
		return values;
	}

	private static string ToText(object value)
	{
		if (value is float)
		{
			// "R" round-trips the float exactly, and the invariant culture writes a dot as the
			// decimal separator, matching the parse in ReadLine.
			return ((float)value).ToString("R", CultureInfo.InvariantCulture);
		}
		if (value is int)
		{
			return ((int)value).ToString(CultureInfo.InvariantCulture);
		}
		// Bools come out as "True" or "False", which bool.Parse reads back; null becomes an empty
		// cell.
		return value == null ? string.Empty : value.ToString();
	}

	//tabs, line breaks and backslashes inside values are written as \t, \n, \r and \\
	private static string Escape(string cell)
	{
		// Backslashes are doubled first so the backslashes added for tabs and breaks aren't
		// doubled again.
		return (cell ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	/// <summary>
	/// A backslash followed by any other character yields that character, and a lone trailing
	/// backslash is kept. Example: the text C:\t is escaped to C:\\t, and reading \\ gives \ and
	/// then a plain t, which restores C:\t.
	/// </summary>
	private static string Unescape(string cell)
	{
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		for (int i = 0; i < cell.Length; i++)
		{
			char c = cell[i];
			if (c == '\\' && i + 1 < cell.Length)
			{
				c = cell[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			text.Append(c);
		}
		return text.ToString();
	}
}
