// Stand-in for NGUI (Tasharen) Localization: the key -> text table of the current language. The game never loads
// it itself; like NGUI, it is read on first use from the text asset "Localization" in Resources (a CSV file:
// a header row "KEY,<language>,<language>..." then one row per key), or given by Set/LoadCSV. A key that is not
// in the table answers itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate void OnLocalizeNotification();

	/// <summary>Called after the language changes or a table is loaded.</summary>
	public static OnLocalizeNotification onLocalize;

	/// <summary>A language found in the loaded table.</summary>
	public class KnownLanguage
	{
		/// <summary>The language's name as written in the table's header (what the game shows and sets).</summary>
		public string language;
		/// <summary>Its column in the table (0 = first language).</summary>
		public int index;

		public KnownLanguage(string language, int index)
		{
			this.language = language;
			this.index = index;
		}
	}

	static bool mLoaded;
	static string mLanguage;
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static Dictionary<string, string> mOldDictionary = new Dictionary<string, string>();
	static Dictionary<string, KnownLanguage> mKnown = new Dictionary<string, KnownLanguage>();
	static int mLanguageIndex = -1;

	/// <summary>Whether any table has been loaded or set.</summary>
	public static bool localizationHasBeenSet
	{
		get { EnsureLoaded(); return mDictionary.Count > 0 || mOldDictionary.Count > 0; }
	}

	/// <summary>Every key with its text in each language of the loaded CSV table.</summary>
	public static Dictionary<string, string[]> dictionary
	{
		get { EnsureLoaded(); return mDictionary; }
		set
		{
			mLoaded = true;
			mDictionary = value ?? new Dictionary<string, string[]>();
		}
	}

	/// <summary>The languages of the loaded table, by name.</summary>
	public static Dictionary<string, KnownLanguage> knownLanguages
	{
		get { EnsureLoaded(); return mKnown; }
	}

	/// <summary>The current language. Setting one that the table has switches the texts and calls onLocalize.</summary>
	public static string language
	{
		get
		{
			EnsureLoaded();
			return mLanguage;
		}
		set
		{
			EnsureLoaded();
			if (mLanguage == value) return;
			mLanguage = value;
			KnownLanguage known;
			mLanguageIndex = (value != null && mKnown.TryGetValue(value, out known)) ? known.index : -1;
			mOldDictionary.Clear();
			Notify();
		}
	}

	/// <summary>Text of the key in the current language, or the key itself when the table lacks it.</summary>
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		EnsureLoaded();
		string text;
		if (mOldDictionary.TryGetValue(key, out text)) return text;
		string[] vals;
		if (mDictionary.TryGetValue(key, out vals) && mLanguageIndex >= 0 && mLanguageIndex < vals.Length
			&& !string.IsNullOrEmpty(vals[mLanguageIndex]))
			return vals[mLanguageIndex];
		return key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}

	public static bool Exists(string key)
	{
		EnsureLoaded();
		return mOldDictionary.ContainsKey(key) || mDictionary.ContainsKey(key);
	}

	/// <summary>Sets a ready key -> text table for one language (it wins over the CSV table).</summary>
	public static void Set(string languageName, Dictionary<string, string> table)
	{
		mLoaded = true;
		mLanguage = languageName;
		KnownLanguage known;
		mLanguageIndex = (languageName != null && mKnown.TryGetValue(languageName, out known)) ? known.index : -1;
		mOldDictionary = table != null ? new Dictionary<string, string>(table) : new Dictionary<string, string>();
		Notify();
	}

	public static bool LoadCSV(TextAsset asset)
	{
		return asset != null && LoadCSV(asset.text);
	}

	public static bool LoadCSV(byte[] bytes)
	{
		return bytes != null && LoadCSV(Encoding.UTF8.GetString(bytes));
	}

	/// <summary>Reads a CSV table (header "KEY,lang1,lang2...") and keeps the current language if it has one.</summary>
	public static bool LoadCSV(string csv)
	{
		mLoaded = true;
		if (string.IsNullOrEmpty(csv)) return false;
		List<List<string>> rows = ParseCsv(csv);
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		mLanguages = new string[header.Count - 1];
		mKnown = new Dictionary<string, KnownLanguage>();
		for (int i = 1; i < header.Count; ++i)
		{
			string name = header[i].Trim();
			mLanguages[i - 1] = name;
			if (name.Length > 0 && !mKnown.ContainsKey(name)) mKnown.Add(name, new KnownLanguage(name, i - 1));
		}

		mDictionary = new Dictionary<string, string[]>();
		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0) continue;
			string key = row[0].Trim();
			if (key.Length == 0) continue;
			string[] vals = new string[mLanguages.Length];
			for (int i = 0; i < vals.Length; ++i)
				vals[i] = i + 1 < row.Count ? row[i + 1].Replace("\\n", "\n") : string.Empty;
			mDictionary[key] = vals;
		}

		mOldDictionary.Clear();
		KnownLanguage known;
		if (mLanguage == null || !mKnown.TryGetValue(mLanguage, out known))
		{
			string saved = PlayerPrefs.GetString("Language", string.Empty);
			mLanguage = mKnown.ContainsKey(saved) ? saved : (mLanguages.Length > 0 ? mLanguages[0] : null);
		}
		mLanguageIndex = (mLanguage != null && mKnown.TryGetValue(mLanguage, out known)) ? known.index : -1;
		Notify();
		return true;
	}

	static void EnsureLoaded()
	{
		if (mLoaded) return;
		mLoaded = true;
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset != null) LoadCSV(asset.text);
	}

	static void Notify()
	{
		if (onLocalize != null) onLocalize();
	}

	/// <summary>Splits CSV text into rows of fields; quoted fields may hold commas, quotes ("") and line breaks.</summary>
	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		int i = 0;
		if (text.Length > 0 && text[0] == '\uFEFF') i = 1;
		for (; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
					else quoted = false;
				}
				else field.Append(c);
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Length = 0; }
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				row.Add(field.ToString());
				field.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}
		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
